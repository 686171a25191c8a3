/// <summary>
/// Values run 0 to 12 in declaration order, and reordering members renumbers them.
/// </summary>
public enum EditablePartTypeEnum : int {
    body,
    chassis,
    motor,
    gearset,
    wheel,
    tire,
    frontstay,
    midstay,
    rearstay,
    frontroller,
    midroller,
    rearroller,
    battery
}
