/// <summary>
/// Base of the sign-up screens (name, avatar, car, confirmation), the panels of the new-player
/// group actions.
/// </summary>
public class NewPlayerPanel : UIPanelView
{
}
