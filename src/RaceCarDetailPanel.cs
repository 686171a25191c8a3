/// <summary>
/// Car detail page of the race flow: the car's figures and the drag/tap input of CarDetailPanel,
/// with two buttons in buttonList: select the car for the race, or paint (edit) it.
/// </summary>
public class RaceCarDetailPanel : CarDetailPanel
{
    public enum ButtonID
    {
        Select,
        Paint
    }

    public enum AnimStateIndex
    {
        Idle,
        Enter
    }
}
