/*
 * Exposes the serialized selectable draw package cells and their animations through read-only
 * properties.
 */
using System.Collections.Generic;
using UnityEngine;
using Twitchy;
using Twitchy.Animation;

public class DrawPackageCellsSlide : TwitchyObject
{
	[SerializeField]protected List<SelectableCell> drawPackageCells;
	[SerializeField] protected TwitchyAnimation[] anims;	
	public List<SelectableCell> DrawPackageCells
	{
		get {return drawPackageCells;}
	}

	public TwitchyAnimation[] Anims
	{
		get { return anims; }
	}
}
