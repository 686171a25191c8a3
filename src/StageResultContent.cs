/*
 * Shows a stage result. Init sets up the experience bar from the starting level. SetFinalResult
 * stores the final values, reads coin, exp and stamina updates and the reward list from a result
 * dictionary, loads the icons the rewards need, builds the item list and then calls
 * setFinCallback. StartResultAnimation plays stars, counters, experience and items in sequence and
 * shows a level-up popup when the level rose, while SkipAnimation jumps to the end values. The
 * call order is Init, SetFinalResult, then one of the last two.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class StageResultContent : MonoBehaviour {

    [SerializeField]
    private ResultStarBox starBox;
    [SerializeField]
    private FlipCounter time;
    [SerializeField]
    private FlipCounter score;
    [SerializeField]
    private FlipCounter coins;
    [SerializeField]
    private FlipCounter exp;
    [SerializeField]
    private ResultExpBox expBox;

    [SerializeField]
    private ItemListBox itemListBox;
    [SerializeField]
    private RankedItemCell itemPrefab;

    /// <summary>
    /// These values feed the counters and the popup, and they are kept between SetFinalResult and
    /// the animation or skip.
    /// </summary>
    private int starNum;
    private int timeVal;
    private int scoreVal;
    private int coinVal;
    private int expVal;
    private int levelVal;
    private bool levelup;
    private int staminaVal;
    private int staminaMaxVal;    
    private int eventKeyVal;
    private int eventKeyMax;
    private int pvcTicketVal;
    private int pvcTicketMaxVal;    

    public void Init(int level, float exp, Func<int, int> expGetter)
    {
        // levelVal must be set here because SetFinalResult compares against it to detect a level
        // up.
        levelVal = level;
        expBox.Setup(level, exp, expGetter);        
    }

    public void SetFinalResult(int stars, int pTime, int pScore, int level, float exp, System.Collections.Generic.Dictionary<string, object> result, System.Action setFinCallback)
    {
        gameObject.SetActive(true);
        timeVal = pTime;
        scoreVal = pScore;
        expBox.SetupFinalData(level, exp);
        starNum = stars;
        // With Init level 5 and final level 6, levelup is set; equal levels leave it false.
        levelup = levelVal < level;
        levelVal = level;

        System.Collections.Generic.Dictionary<string, int> update;
        // update is expected as a Dictionary<string,int>. A missing key leaves coinVal or expVal
        // at its earlier value, which is 0 on a fresh object.
        if(result.ContainsKey("update"))
        {
            update = (System.Collections.Generic.Dictionary<string, int>)result["update"];

            if (update.ContainsKey("coins"))
                coinVal = update["coins"];
            if (update.ContainsKey("exp"))
                expVal = update["exp"];
        }

        System.Collections.Generic.Dictionary<string, int> stamina;
        if (result.ContainsKey("stamina"))
        {
            stamina = (System.Collections.Generic.Dictionary<string, int>)result["stamina"];

            // Each key that is present needs its Max partner (Stamina needs StaminaMax), or the
            // lookup throws KeyNotFoundException.
            if (stamina.ContainsKey("Stamina"))
            {
                staminaVal = stamina["Stamina"];
                staminaMaxVal = stamina["StaminaMax"];
            }
            if (stamina.ContainsKey("EventKey"))
            {
                eventKeyVal = stamina["EventKey"];
                eventKeyMax = stamina["EventKeyMax"];
            }
            if (stamina.ContainsKey("PVCTicket"))
            {
                pvcTicketVal = stamina["PVCTicket"];
                pvcTicketMaxVal = stamina["PVCTicketMax"];
            }
        }

        if (result.ContainsKey("rewards"))
        {            
            List<System.Object> r_items = (List<System.Object>)result["rewards"]; 
            if(r_items.Count > 0)
            {
                // items, itemKeys and iconLoadList are appended together, so index i in each
                // refers to the same reward.
                List<System.Collections.Generic.Dictionary<string, object>> items = new List<System.Collections.Generic.Dictionary<string, object>>();                
                List<string> itemKeys = new List<string>();
                List<string> iconLoadList = new List<string>();
                foreach (System.Object item in r_items)
                {
                    System.Collections.Generic.Dictionary<string, object> item_data = (System.Collections.Generic.Dictionary<string, object>)item;
                    string type = (string)item_data["type"];
                    // Coins, exp and zero-quantity entries are skipped, and so is any type not
                    // matched below.
                    if (type == "coins" || type == "exp" || System.Convert.ToInt32(item_data["qty"]) == 0)
                    {
                        continue;
                    }
                    else if (type == "mat" || type == "rndmat")
                    {
                        itemKeys.Add("mat");
                        items.Add(item_data);
                        iconLoadList.Add("mat");
                    }
                    else if (type == "rndpart" || type == "part")
                    {
                        // A part reward without a data dictionary is skipped. Otherwise the inner
                        // dictionary is stored, and its partType names the icon set to load.
                        if (!item_data.ContainsKey("data"))
                        {
                            continue;
                        }

                        System.Collections.Generic.Dictionary<string, object> p_data = (System.Collections.Generic.Dictionary<string, object>)item_data["data"];
                        itemKeys.Add("part");
                        items.Add(p_data);
                        iconLoadList.Add((string)p_data["partType"]);
                    }
                    else if (type == "frag")
                    {
                        itemKeys.Add("frag");
                        items.Add(item_data);
                        iconLoadList.Add("body");
                    }
                    else if (type == "rndfrag")
                    {
                        itemKeys.Add("frag");
                        items.Add(item_data);
                        iconLoadList.Add("body");
                    }
                }

                //  Load icons
                LoadIconAssets(iconLoadList, delegate {

                    itemListBox.Setup(items.Count, itemPrefab, (i, cell) =>
                    {
                        if (itemKeys[i] == "gems")
                        {
                            cell.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
                        }
                        else if (itemKeys[i] == "part")
                        {
                            System.Collections.Generic.Dictionary<string, object> itemData = items[i];

                            PartsType type = Util.ParseTo<PartsType>((string)itemData["partType"], true);
                            string partId = (string)itemData["partId"];
                            string modelId = partId;
                            System.Collections.Generic.Dictionary<string, object> partsDict = GameDataManager.PartsDataManager.GetPartsDict(partId);

                            // The part's data can supply a modelId that replaces the part id for
                            // the icon.
                            if (partsDict.ContainsKey("modelId")) { modelId = (string)partsDict["modelId"]; }

                            UIResourceManager.SetPartIcon(modelId, cell.IconImage, type, true);
                        }
                        else if (itemKeys[i] == "mat")
                        {
                            System.Collections.Generic.Dictionary<string, object> itemData = items[i];

                            UIResourceManager.SetMaterialIcon((string)itemData["id"], cell.IconImage, true);
                        }
                        else if (itemKeys[i] == "frag")
                        {
                            System.Collections.Generic.Dictionary<string, object> itemData = items[i];
                            PartsType type = PartsDataManager.GetPartsTypeByPartId((string)itemData["id"]);

                            UIResourceManager.SetPartIcon((string)itemData["id"], cell.IconImage, type, true);
                        }
                    });
                    setFinCallback();
                });
                
            }
            else
            {
                // setFinCallback runs on every path: after the icon load, or immediately when
                // there is no reward list or it is empty.
                setFinCallback();
            }
        }
        else
        {
            setFinCallback();
        }
    }

    private void LoadIconAssets(List<string> iconLoadList, System.Action callback)
    {
        LoadIconList(0, iconLoadList, callback);
    }

    /// <summary>
    /// Loads icon sets in sequence: each load's completion callback starts index i + 1, and past
    /// the end the final callback runs. The success flag is not checked, so a failed load still
    /// moves on. For example, [mat, body] loads material icons, then body icons, then calls back,
    /// and an empty list calls back immediately.
    /// </summary>
    private void LoadIconList(int i, List<string> iconLoadList, System.Action callback)
    {
        if (i >= iconLoadList.Count) { callback(); return; }
        string type = iconLoadList[i];
        if (type == "mat")
        {
            ResourcesManager.LoadMaterialIcon(delegate (bool success) {
                LoadIconList(i + 1, iconLoadList, callback);
            });
        }
        else
        {
            PartsType t = (PartsType)Util.ParseTo<PartsType>(type, true);
            ResourcesManager.LoadPartsIcon(t, delegate (bool success) {
                LoadIconList(i + 1, iconLoadList, callback);
            });

        }
    }

    public void StartResultAnimation(System.Action callback)
    {
        AudioManager.ChangeBGM(AudioManager.BGMEnum.RacingScore);

        // The first delegate plays the star sound, and the second starts the chain after the
        // stars.
        starBox.SetStar(starNum, delegate {
            AudioManager.PlaySFX(AudioManager.SFXEnum.RACE_STARS);
        },
        delegate {
            // Each step starts when the one before it ends: time, score, coins, exp, the
            // experience bar, then the items.
            time.StartFilp(0f, timeVal, delegate {
                score.StartFilp(0f, scoreVal, delegate {
                    coins.StartFilp(0f, coinVal, delegate {
                        exp.StartFilp(0, expVal, delegate {
                            expBox.StartCountExp(delegate {
                                itemListBox.OpenItems(delegate {
                                    // On a level up, callback waits for a response to the popup,
                                    // whose message is formatted with the new level and the
                                    // StaminaMax value read from the result.
                                    if (levelup)
                                    {
                                        AudioManager.PlaySFX(AudioManager.SFXEnum.PLAYER_LEVELUP);
                                        PopupPanel inviteNotice = PopupController.AddMessagePopup(Twitchy.Localization.TwitchyDynamicLocalizer.Get("LEVEL_UP_TITLE"), string.Format(Twitchy.Localization.TwitchyDynamicLocalizer.Get("LEVEL_UP_MSG"),levelVal, staminaMaxVal));

                                        inviteNotice.onResponded = (_respond) =>
                                        {
                                            callback();
                                        };
                                    }
                                    else
                                    {
                                        callback();
                                    }
                                });
                            });
                        });
                    });
                });
            });
        });
    }

    /// <summary>
    /// Sets every element to its end state; it neither runs the callback nor shows the level-up
    /// popup.
    /// </summary>
    public void SkipAnimation()
    {
        starBox.Skip(starNum);
        time.Skip(timeVal);
        score.Skip(scoreVal);
        coins.Skip(coinVal);
        exp.Skip(expVal);
        expBox.Skip();

        itemListBox.Skip();
    }
}
