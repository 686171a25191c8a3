namespace HutongGames.PlayMaker.Actions {
    /// <summary>
    /// Indices into PartSelectAction's groupInternalEvents: open the part to modify, move to
    /// another part type, change to another panel of the group.
    /// </summary>
    public enum SelectPartGroupEvents {
        PART_TO_MODIFY,
        CHANGE_PART_TYPE,
        CHANGE_PANEL
    }
}
