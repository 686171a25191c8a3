/*
 * Fills a scrolling mail list either from a count of localized placeholder mails or from
 * dictionaries keyed by mail id. SetStartingData walks the id list and reads each mail's read
 * state, expiry and payload to set up a MailCell. Reward mails get a nested row of reward icons,
 * and message mails get an avatar and a title. Every cell's button routes through
 * handleOnClickSystemMailBtn to the OnClickSystemMail callback. Cells are also registered with the
 * scroll listener, so RemoveMail can hide and unregister them by index.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using Twitchy;
using Twitchy.UI;
using Twitchy.Localization;

public class MailsPanel : UIPanelView
{
    public System.Action<int, ItemCell> OnClickSystemMail;

    /// <summary>
    /// Keys are completed with the 1-based cell number, e.g. index 0 gives "TEMP_MAIL_TITLE_1".
    /// </summary>
    public const string TempMailTitleKey = "TEMP_MAIL_TITLE_";
    public const string TempMailMsgKey = "TEMP_MAIL_MSG_";

    [SerializeField]
    protected UITabbedFolderSeperate tabbedFolder;
    [SerializeField]
    protected ItemCellSetter systemMailSetter;
    [SerializeField]
    protected ScrollRectItemListener scrollRectItemListener;

    protected override void OnEnable()
    {
        base.OnEnable();
        FlurryTopManager.LogEnterPage("Main", "Mails");
    }

    protected override void OnDisable()
    {   
        base.OnDisable();
        FlurryTopManager.LogEnterPage("Main", "Main");
    }

    public void SetTempMail(int tempMailCount)
    {
        // Fills the same systemMailSetter that SetStartingData uses.
        systemMailSetter.SetItems(tempMailCount, (idx, item) =>
            {
                MailCell mailCell = (MailCell)item;
                mailCell.Title = TwitchyDynamicLocalizer.Get(TempMailTitleKey + (idx + 1));
                mailCell.SetupButtonListener(idx, handleOnClickTempMailBtn);

                return true;
            }
        );
    }

    protected void handleOnClickTempMailBtn(int _idx, ItemCell cell)
    {
        // The popup has an empty title and shows the body text for the same 1-based number as the
        // cell's title.
        PopupController.AddMessagePopup(string.Empty, TwitchyDynamicLocalizer.Get(TempMailMsgKey + (_idx + 1)));
    }

    public void SetStartingData(List<string> systemMail, Dictionary<string, Dictionary<string, object>> mailData)
    {
        systemMailSetter.SetItems(systemMail.Count, (idx, item) =>
            {
                MailCell mailCell = (MailCell)item;
                // mailData needs an entry for every id in systemMail, and each entry needs
                // msgType, flags and payload; a missing key throws KeyNotFoundException and a
                // wrong type throws InvalidCastException.
                Dictionary<string, object> data = mailData[systemMail[idx]];
                string mailId = systemMail[idx];
                string msgType = (string)data["msgType"];
                // Going through ToString accepts both numeric and string values; a non-numeric
                // string throws FormatException.
                int flags = Convert.ToInt32(data["flags"].ToString());

                // Only unread mails get the new marker; for read mails the cell's marker is not
                // touched here.
                if(!GameLocalSaveManager.IsMailRead(mailId))
                    mailCell.SetNew(true);

                if(data.ContainsKey("expires"))
                {
                    // The expiry string is parsed with the current culture. The callback passes
                    // this cell's captured index to RemoveMail.
                    mailCell.SetExpireTime(Convert.ToDateTime((string)data["expires"]), () => RemoveMail(idx));
                }

                Dictionary<string, object> payload = (Dictionary<string, object>)data["payload"];

                if(msgType == "reward")
                {
                    // rewards is a list of dictionaries, each with a type plus a qty or an id
                    // depending on that type.
                    List<object> rewardItems = (List<object>)payload["rewards"];

                    mailCell.SetItems(rewardItems.Count, (itemIdx, rewardItem) =>
                        {
                            Dictionary<string, object> rewardData = (Dictionary<string, object>)rewardItems[itemIdx];
                            PartItemCell itemCell = (PartItemCell)rewardItem;
                            string type = (string)rewardData["type"];

                            // The three currency branches differ only in the currency icon; each
                            // enables the icon and shows the quantity.
                            if(type == "gems")
                            {
                                itemCell.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.gems);
                                itemCell.IconImage.enabled = true;
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "coins")
                            {
                                itemCell.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.coins);
                                itemCell.IconImage.enabled = true;
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "giftpoints")
                            {
                                itemCell.icon = UIResourceManager.GetCurrencyIcon(StoreDataManager.Currency.giftpoints);
                                itemCell.IconImage.enabled = true;
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "Stamina")
                            {
                                // Stamina-type rewards set the icon and quantity but leave
                                // IconImage.enabled as it is.
                                itemCell.icon = UIResourceManager.GetStaminaIcon(StaminaType.Stamina);
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "EventKey")
                            {
                                itemCell.icon = UIResourceManager.GetStaminaIcon(StaminaType.EventKey);
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "PVCTicket")
                            {
                                itemCell.icon = UIResourceManager.GetStaminaIcon(StaminaType.PVCTicket);
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "part")
                            {
                                string partId = (string)rewardData["id"];
                                PartsType partType = PartsDataManager.GetPartsTypeByPartId(partId);
                                // The icon id defaults to the part id and is replaced by modelId
                                // when the part data has one.
                                string partImgId = partId;
                                Dictionary<string, object> partsData = GameDataManager.PartsDataManager.GetPartsDict(partId);

                                if(partsData.ContainsKey("modelId"))
                                {
                                    partImgId = (string)partsData["modelId"];
                                }

                                UIResourceManager.SetPartIcon(partImgId, itemCell.IconImage, partType, true);
                                // Parts show no quantity text.
                                itemCell.Text = string.Empty;

                                // Body parts also get tinted from their stored color integer, and
                                // their sticker is drawn on the cover image.
                                if(partType == PartsType.body)
                                {
                                    Dictionary<string, object> bodyParts = GameDataManager.PartsDataManager.GetPartsDict(partId);
                                    string stickerId = bodyParts["sticker"].ToString();
                                    int color = Convert.ToInt32(bodyParts["color"]);
                                    itemCell.IconImage.color = (Color)Util.IntToColor(color);
                                    UIResourceManager.SetPartIcon(stickerId, itemCell.IconCoverImg, partType, true);
                                }
                            }

                            else if(type == "mat")
                            {
                                string matId = (string)rewardData["id"];
                                UIResourceManager.SetMaterialIcon((string)rewardData["id"], itemCell.IconImage, true);
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            else if(type == "frag")
                            {
                                // Fragments use the part icon but, unlike whole parts, show a
                                // quantity. A reward type matching no branch leaves its cell
                                // untouched.
                                string fragId = (string)rewardData["id"];
                                PartsType partType = PartsDataManager.GetPartsTypeByPartId(fragId);
                                UIResourceManager.SetPartIcon(fragId, itemCell.IconImage, partType, true);
                                itemCell.Text = rewardData["qty"].ToString();
                            }

                            return true;
                    });

                    // A reward mail's title is the localized payload reason.
                    mailCell.Title = TwitchyDynamicLocalizer.Get((string)payload["reason"]);
                }

                else if(msgType == "message")
                {
                    // The avatar is optional; without it the cell's icon is not set here.
                    if(payload.ContainsKey("avatar"))
                    {
                        mailCell.icon = ResourcesManager.GetIcon((string)payload["avatar"]);
                    }

                    if(payload.ContainsKey("title"))
                    {
                        // A list title picks one entry by the localized IMAGE_KEY value modulo the
                        // list length, e.g. 5 with 3 titles picks index 2, used without
                        // localizing. A non-numeric IMAGE_KEY throws FormatException, and an empty
                        // list throws DivideByZeroException.
                        if(payload["title"].IsType<List<object>>())
                        {
                            List<object> titleAry = (List<object>)payload["title"];
                            int j = Convert.ToInt32(TwitchyDynamicLocalizer.Get("IMAGE_KEY")) % titleAry.Count;
                            mailCell.Title = (string)titleAry[j];
                        }

                        else if(payload["title"].IsType<string>())
                        {
                            mailCell.Title = TwitchyDynamicLocalizer.Get((string)payload["title"]);
                        }
                    }

                    else
                    {
                        // A message without a title gets an empty title.
                        mailCell.Title = string.Empty;
                    }
                }

                // Runs for every msgType, including ones matching neither branch.
                mailCell.SetupButtonListener(idx, handleOnClickSystemMailBtn);

                // Registration lets RemoveMail unregister the same cell later.
                scrollRectItemListener.AddItem(mailCell.GetComponent<ScrollRectItem>());

                return true;
            }
                                );
    }

    public void RemoveMail(int idx)
    {
        // The cell is hidden rather than destroyed, and it is also taken out of the scroll
        // listener.
        ItemCell item = systemMailSetter.GetItem(idx);
        item.gameObject.SetActive(false);
        scrollRectItemListener.RemoveItem(item.GetComponent<ScrollRectItem>());
    }

    void handleOnClickSystemMailBtn(int idx, ItemCell cell)
    {
        // With no subscriber, clicks on system mails do nothing.
        if(OnClickSystemMail != null)
            OnClickSystemMail(idx, cell);
    }
}
