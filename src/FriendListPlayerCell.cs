/*
 * Row base class that shows a player's name and level, "LV 12" for level 12. Each setter refreshes
 * its Text.
 */
using UnityEngine;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using VP = TwitchyBind.ValueProvider;
using UI = UnityEngine.UI;

public class FriendListPlayerCell : FriendListCell
{
    [SerializeField]
    protected UI.Text nameText;
    [SerializeField]
    protected UI.Text levelText;

    protected string name=string.Empty;
    protected int level;

    public string Name
    {
        get
        {
            return name;
        }
        set
        {
            name = value;

            nameText.text = name;
        }
    }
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

	/// <summary>
	/// Virtual so that subclasses such as RankCell can add fields after copying the name and level.
	/// </summary>
	public virtual void AcceptSetData(PlayerData _playerData)
	{
		Name = _playerData.Name;
        Level = _playerData.Level;
	}
}
