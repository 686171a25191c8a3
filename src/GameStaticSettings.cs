/// <summary>
/// The game's fixed settings that code reads statically; UIStatics holds the display colours,
/// value formats and ability-graph factors of the screens.
/// </summary>
public static class GameStaticSettings
{
    public static readonly UIStatics UIStatics = new UIStatics();
}
