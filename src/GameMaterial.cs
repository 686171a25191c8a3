/*
 * Holds a name key and thumbnail sprite given at construction and exposes them, with two integer
 * identifiers, through read-only properties.
 */
using UnityEngine;

public class GameMaterial 
{
	protected int id;
	protected int materialID;
	protected string nameKey;
	protected Sprite thumbnail;
	
	public GameMaterial(string _nameKey, Sprite _thumbnail)
	{
		nameKey = _nameKey;
		thumbnail = _thumbnail;
	}
	
	public int ID
	{
		get{return id;}
	}
	
	public int MaterialID
	{
		get{return materialID;}
	}
	
	public string NameKey
	{
		get{return nameKey;}
	}
	
	public Sprite Thumbnail
	{
		get{return thumbnail;}
	}
}
