/*
 * Shows the local player's level as "LV" plus the number, and the league by the name that
 * Util.GetName returns; Start copies both values from PlayerData.MyPlayer.
 */
using UnityEngine;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using VP = TwitchyBind.ValueProvider;
using UI = UnityEngine.UI;

public class FriendListPanel_PlayerRankDataDisplay : MonoBehaviour
{
    [SerializeField]
    protected UI.Text levelText;
    [SerializeField]
    protected UI.Text leagueText;

    protected int level;
    protected PlayerData.LeagueEnum league;

    /// <summary>
    /// Each setter stores the value and rewrites its Text at once, so levelText and leagueText must
    /// be assigned before either property is set.
    /// </summary>
    public int Level
    {
        get
        {
            return level;
        }
        set
        {
            level = value;

            levelText.text = "LV " + level.ToString();
        }
    }
    public PlayerData.LeagueEnum League
    {
        get
        {
            return league;
        }
        set
        {
            league = value;

            leagueText.text = Util.GetName(league);
        }
    }

    void Start()
    {
        Level = PlayerData.MyPlayer.Level;
        League = PlayerData.MyPlayer.League;
    }
}
