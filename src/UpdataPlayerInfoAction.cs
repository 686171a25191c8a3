/*
 * Refreshes the player info bar from PlayerData.MyPlayer and then finishes at once. It sets the
 * name, coin and gem, and the level together with the exp taken from storeExp and the fixed value
 * 1000.
 */
using HutongGames.PlayMaker;

[ActionCategory("GameUI")]
public class UpdataPlayerInfoAction : FsmStateAction
{
    [UIHint(UIHint.Variable)]
    public FsmString storePlayerName;

    [UIHint(UIHint.Variable)]
    public FsmInt storeAvatarId;

    [UIHint(UIHint.Variable)]
    public FsmInt storeCarPackId;

    [UIHint(UIHint.Variable)]
    public FsmInt storeLevel;

    [UIHint(UIHint.Variable)]
    public FsmInt storeExp;

    [UIHint(UIHint.Variable)]
    public FsmInt storeCoin;

    [UIHint(UIHint.Variable)]
    public FsmInt storeGem;

    [UIHint(UIHint.Variable)]
    public FsmInt storeEn;

    public override void OnEnter()
    {
        PlayerInfoBar playerInfoBar = (PlayerInfoBar)
            MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.PlayerInfo);

        // The null check lets the action finish even when no player info bar is found.
        if (playerInfoBar != null)
        {
            playerInfoBar.UpdatePlayerName(PlayerData.MyPlayer.Name);
            playerInfoBar.UpdataPlayerCurrency(PlayerData.MyPlayer.Coin, PlayerData.MyPlayer.Gem);
            // Exp comes from the storeExp FSM variable rather than PlayerData, and 1000 is passed
            // as the third argument.
            playerInfoBar.UpdataPlayerExp(PlayerData.MyPlayer.Level, storeExp.Value, 1000);
        }


        Finish();
    }
}
