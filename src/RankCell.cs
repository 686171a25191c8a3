/*
 * Player row that adds a ranking point to the name and level of FriendListPlayerCell.
 */
using UnityEngine;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using VP = TwitchyBind.ValueProvider;
using UI = UnityEngine.UI;

public class RankCell : FriendListPlayerCell
{
    [SerializeField]
    protected UI.Text rankingPointText;

    protected int rankingPoint;

    public int RankingPoint
    {
        get
        {
            return rankingPoint;
        }
        set
        {
            rankingPoint = value;

            // N0 adds group separators for the current culture and no decimals, so 12345 shows as
            // "12,345" under en-US.
            rankingPointText.text = rankingPoint.ToString("N0");
        }
    }


	public override void AcceptSetData(PlayerData _playerData)
	{
		base.AcceptSetData(_playerData);
		
		RankingPoint = _playerData.RankingPoint;
	}
}
