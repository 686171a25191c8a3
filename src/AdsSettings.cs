/// <summary>The analytics services' keys. None is set here: the analytics stand-ins only record what they are given.</summary>
public static class AdsSettings
{
	public static string AndroidFlurryID = "";
}
