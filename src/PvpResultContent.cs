/*
 * Shows a PvP match result. Init displays the badge and point bar for the starting points, and
 * SetFinalResult stores the final values, the point change and the reward items.
 * StartResultAnimation then plays time, score and points in order before updating the badge,
 * opening the items and calling back, while SkipAnimation jumps to the same end state. Both read
 * fields that SetFinalResult fills, so the order is Init, SetFinalResult, then one of those two.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class PvpResultContent : MonoBehaviour {

    [SerializeField]
    private UnityEngine.UI.Image badgeImg;
    [SerializeField]
    private UnityEngine.UI.Text badgeName;
    [SerializeField]
    private FlipCounter time;
    [SerializeField]
    private FlipCounter score;
    [SerializeField]
    private FlipCounter point;
    [SerializeField]
    private UnityEngine.UI.Slider pointSlider;
    [SerializeField]
    private UnityEngine.UI.Text pointText;

    [SerializeField]
    private Twitchy.TwitchyGeneralInterface generalInterface;
    [SerializeField]
    private ItemListBox itemListBox;
    [SerializeField]
    private RankedItemCell itemPrefab;

    private bool _isWin;
    private int timeVal;
    private int scoreVal;
    private int pointVal;
    private int currentBadgeIdx;
    private int currentPoint;
    private int currentRank;
    private int totalPlayer;
    private bool badgeUp;

    public void Init(int point, int rank, int total)
    {
        // The badge index depends on points, rank and player total together, and it indexes both
        // BadgesSprites and the Badge enum.
        currentBadgeIdx = (int)(GameDataManager.PvpDataManager.GetBadgeIdx(point, rank, total));
        currentPoint = point;
        currentRank = rank;
        totalPlayer = total;        
        badgeImg.sprite = UIResourceManager.BadgesSprites[currentBadgeIdx];

        badgeName.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get(Util.GetName((PvpDataManager.Badge)currentBadgeIdx));
        pointSlider.value = GameDataManager.PvpDataManager.GetPointPercent(point, rank, total);
        pointText.text = GameDataManager.PvpDataManager.GetPointString(point, rank, total);
    }

    public void SetFinalResult(bool isWin, int pTime, int pScore, int point, int rank, int total, System.Collections.Generic.Dictionary<string, object> result)
    {
        TwitchyDebug.UpdateDictionary("pvpResult", result);
        _isWin = isWin;
        timeVal = pTime;
        scoreVal = pScore;
        // pointVal is the change since Init: 1200 then 1250 gives 50, which the point counter
        // flips up to. currentPoint is overwritten only after this subtraction.
        pointVal = point - currentPoint;
        int _badgeIdx = (int)GameDataManager.PvpDataManager.GetBadgeIdx(point, rank, total);
        // Only a higher badge index counts as a change, so a lower one leaves the old badge
        // displayed.
        badgeUp = (_badgeIdx > currentBadgeIdx);
        currentPoint = point;
        currentRank = rank;
        totalPlayer = total;
        currentBadgeIdx = _badgeIdx;
        gameObject.SetActive(true);

        // rewards is a list of dictionaries, each with a type string and a qty that may be any
        // numeric type, hence Convert.ToInt32.
        if(result.ContainsKey("rewards"))
        {
            List<System.Object> r_items = (List<System.Object>)result["rewards"];
            if(r_items.Count > 0)
            {
                List<string> itemKeys = new List<string>();
                List<int> itemQty = new List<int>();

                foreach (System.Object item in r_items)
                {
                    System.Collections.Generic.Dictionary<string, object> item_data = (System.Collections.Generic.Dictionary<string, object>)item;
                    string type = (string)item_data["type"];
                    int qty = Convert.ToInt32(item_data["qty"]);

                    // Coins, exp, giftpoints and zero-quantity entries are skipped here; of the
                    // remaining types only Stamina reaches the list, and others are dropped.
                    if (type == "coins" || type == "exp" || type == "giftpoints" || qty == 0)
                    {
                        continue;
                    }
                    else if (type == "giftpoints")
                    {
                        itemKeys.Add("giftpoints");
                        itemQty.Add(qty);
                    }
                    else if (type == "Stamina")
                    {
                        itemKeys.Add("Stamina");
                        itemQty.Add(qty);
                    }
                }

                // Setup builds one cell per kept key, and the callback fills cell i from itemKeys
                // and itemQty, which stay aligned by index.
                itemListBox.Setup(itemKeys.Count, itemPrefab, (i, cell) =>
                {
                    PartItemCell itemCell = (PartItemCell)cell;
                    if (itemKeys[i] == "giftpoints")
                    {
                        itemCell.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.giftpoints);
                    }
                    else if (itemKeys[i] == "Stamina")
                    {
                        itemCell.icon = UIResourceManager.GetStaminaIcon(StaminaType.Stamina);
                    }                    
                    itemCell.Text = "x" + (itemQty[i]).ToString();
                });
            }
        }
    }

    public void StartResultAnimation(System.Action callback)
    {
        AudioManager.ChangeBGM(AudioManager.BGMEnum.RacingScore);
        // Animation 0 is used for a win and 1 for a loss; requesting state 1 on it starts the
        // chain.
        int idx = 1;
        if (_isWin)
        {
            idx = 0;
        }
        // Each counter starts when the previous one reports done, which fixes the order. The
        // callback runs only after the items have opened.
        generalInterface.Anims[idx].AcceptSetRequestedStateIndex(1, delegate
        {
            time.StartFilp(0f, timeVal, delegate
            {
                score.StartFilp(0f, scoreVal, delegate
                {
                    point.StartFilp(0f, pointVal, delegate
                    {
                        // The bar and text switch to the final values only here, so during the
                        // flips they still show the Init values.
                        pointSlider.value = GameDataManager.PvpDataManager.GetPointPercent(currentPoint, currentRank, totalPlayer);
                        pointText.text = GameDataManager.PvpDataManager.GetPointString(currentPoint, currentRank, totalPlayer);

                            if (badgeUp)
                            {
                                badgeImg.sprite = UIResourceManager.BadgesSprites[currentBadgeIdx];
                                badgeName.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get(Util.GetName((PvpDataManager.Badge)currentBadgeIdx));
                            }

                            itemListBox.OpenItems(delegate
                            {
                                callback();
                            });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Sets every counter, the items, the bar and the badge to their end values at once; it does
    /// not invoke the callback given to StartResultAnimation.
    /// </summary>
    public void SkipAnimation()
    {
        time.Skip(timeVal);
        score.Skip(scoreVal);
        point.Skip(pointVal);

        itemListBox.Skip();
        pointSlider.value = GameDataManager.PvpDataManager.GetPointPercent(currentPoint, currentRank, totalPlayer);
        pointText.text = GameDataManager.PvpDataManager.GetPointString(currentPoint, currentRank, totalPlayer);

        if (badgeUp)
        {
            badgeImg.sprite = UIResourceManager.BadgesSprites[currentBadgeIdx];
            badgeName.text = Twitchy.Localization.TwitchyDynamicLocalizer.Get(Util.GetName((PvpDataManager.Badge)currentBadgeIdx));
        }
    }
}
