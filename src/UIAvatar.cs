/*
 * Holds the display data for an avatar: text keys for its name and description, a standing sprite,
 * an action sprite and a Vertical or Horizontal type for the action model. All values come from
 * the constructor and are read only through getters.
 */
using UnityEngine;

public class UIAvatar 
{
	// ==============================
	// == Constructors
	// ==============================
	public UIAvatar(string _nameKey, string _descKey, Sprite _standingModelSpr, Sprite _actionModelSpr, ActionModelTypeEnum _actionModelType)
	{
		// Arguments are stored as given, with no null checks.
		nameKey = _nameKey;
		descKey = _descKey;
		
		standingModelSpr = _standingModelSpr;
		actionModelSpr = _actionModelSpr;
		actionModelType = _actionModelType;
	}
	
	
	// ==============================
	// == Properties
	// ==============================
	protected string nameKey;
	protected string descKey;

	protected Sprite standingModelSpr;
	protected Sprite actionModelSpr;
	protected ActionModelTypeEnum actionModelType;
	
	public string NameKey
	{
		get{return nameKey;}
	}
	
	public string DescKey
	{
		get{return descKey;}
	}
	
	public Sprite StandingModelSpr
	{
		get{return standingModelSpr;}
	}
	
	public Sprite ActionModelSpr
	{
		get{return actionModelSpr;}
	}
	
	public ActionModelTypeEnum ActionModelType
	{
		get{return actionModelType;}
	}
	
	public enum ActionModelTypeEnum
	{
		Vertical,
		Horizontal
	}
}
