namespace HutongGames.PlayMaker.Actions {
    /// <summary>
    /// Indices into PartModdingAnimAction's groupInternalEvents: back to the part selection once the
    /// mod is confirmed.
    /// </summary>
    public enum PartModdingGroupEvents {
        BACK_TO_SELECT_PART
    }
}
