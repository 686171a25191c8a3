/*
 * Shows a guild's name, members out of capacity and score in a list cell, each property storing
 * its value and rewriting its label when set.
 */
using UnityEngine;
using UnityEngine.UI;

public class TopGuildCell : FriendListCell
{
    protected string name = string.Empty;
    protected int memberNum = 0;
    protected int maxMemberNum = 0;
    protected int score = 0;

    [SerializeField]
    protected Text nameText;
    [SerializeField]
    protected Text memberNumText;
    [SerializeField]
    protected Text scoreText;
    
    public string Name
    {
        get { return name; }
        set
        {
            name = value;
            nameText.text = name; 
        }
    }
    
    public int MemberNum
    {
        get { return memberNum; }
        set
        {
            memberNum = value;
            // Both counts make up the label; 12 members with a cap of 30 shows "12/30".
            memberNumText.text = memberNum.ToString() + "/" + maxMemberNum.ToString();
        }
    }
    
    public int MaxMemberNum
    {
        get { return maxMemberNum; }
        set
        {
            maxMemberNum = value;
            memberNumText.text = memberNum.ToString() + "/" + maxMemberNum.ToString();
        }
    }
    
    public int Score
    {
        get { return score; }
        set
        {
            score = value;
            // "N0" groups digits with no decimals per the current culture, e.g. 1234567 as
            // 1,234,567 in English.
            scoreText.text = score.ToString("N0");
        }
    }

    /* Interface */
    public void AcceptSetData(GuildData _guildData)
    {
        // Setting properties, not fields, refreshes the labels; the member label holds the old cap
        // until the next line rewrites it.
        Name = _guildData.Name;
        MemberNum = _guildData.MemberNum;
        MaxMemberNum = _guildData.MaxMemberNum;
        Score = _guildData.Score;
    }


}
