/// <summary>
/// Values are explicit, so any new member needs its own unused number.
/// </summary>
public enum AnimationID {
    EastEnter = 0,
    SouthEastEnter = 1,
}
