/*
 * Fills a racer's profile card from a record dictionary. It derives the badge, point text and
 * point progress from ranking points, rank and total, then shows name, wins and race count. A
 * missing "rank" or "total" falls back to 100, but "rankingPts", "wins" and "losses" are read
 * directly and must be present.
 */
using UnityEngine;
using System.Collections.Generic;

public class RacerInfoBox : MonoBehaviour 
{
	[SerializeField] private UnityEngine.UI.Image badgeIconImg;
	[SerializeField] private UnityEngine.UI.Text badgeNameText;
	[SerializeField] private UnityEngine.UI.Text nameText;
	[SerializeField] private UnityEngine.UI.Text raceCountText;
	[SerializeField] private UnityEngine.UI.Text winText;
	[SerializeField] private UnityEngine.UI.Text rankingPtsText;
	[SerializeField] private UnityEngine.UI.Slider rankingPtsSlider;
	 
	public void SetupInfo(Dictionary<string, object> record)
	{
		int rank = 100;
		if (record.ContainsKey("rank"))
			rank = System.Convert.ToInt32(record["rank"]);
		int total = 100;
		if (record.ContainsKey("total"))
			total = System.Convert.ToInt32(record["total"]);
		int rankingPts = System.Convert.ToInt32(record["rankingPts"]);
		int badgeIdx = (int)GameDataManager.PvpDataManager.GetBadgeIdx(rankingPts, rank, total);
		badgeIconImg.sprite = UIResourceManager.BadgesSprites[badgeIdx];
		badgeNameText.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get(Util.GetName((PvpDataManager.Badge)badgeIdx));
		// The point text, slider and name are optional on the card and are skipped when not
		// assigned.
		if (rankingPtsText != null)
		rankingPtsText.text = GameDataManager.PvpDataManager.GetPointString(rankingPts, rank, total);
		if (rankingPtsSlider != null)
		rankingPtsSlider.value = Mathf.Max(0f, GameDataManager.PvpDataManager.GetPointPercent(rankingPts, rank, total));
		if (nameText != null)
		{
			// "name" wins over "playerId"; with neither key the previous text stays.
			if (record.ContainsKey("name"))
				nameText.text = (string)record["name"];
			else
			if (record.ContainsKey("playerId"))
				nameText.text = (string)record["playerId"];
		}
		int wins = System.Convert.ToInt32(record["wins"]);
		winText.text = wins.ToString();
		int loses = System.Convert.ToInt32(record["losses"]);
		// Race count is wins plus losses, e.g. 7 and 3 show 10.
		raceCountText.text = (wins + loses).ToString();
	}
} 
