/*
 * Plays a scripted dialog one action at a time. SetDialog stores a list of action dictionaries and
 * resets the avatars and text, and PlayDialog stores the end callback and runs the first action.
 * Each action may place an avatar at "POS", slide it in or out with "ACTION", and show localized
 * "SPEAK" text with the speaker highlighted and the other avatar dimmed. Finished animations call
 * ActionFinished, which lets the next click on button 0 advance. Actions flagged with the
 * skip-click flag chain straight into the next one, and button 1 ends the dialog at any point.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Twitchy;
using Twitchy.Animation;
using Twitchy.UI;
using Twitchy.Localization;

public class DialogPanel : UIPanelView {

	public enum AvatarPosEnum { Left, Right, None}
	public enum ActionEnum { Enter, Leave, None}
	public enum FlagEnum { Skip_Click}

	[SerializeField] protected Image[] avatars;

	protected List<object> actions;
	protected int currentActionIdx;
	protected System.Action onDialogEnd;
	protected bool isNextActionPlayable;

	protected override void Set ()
	{
		// Button 0 advances only after the current action's animation has finished; button 1 calls
		// the end callback immediately, skipping any remaining actions.
		internalButtonAry[0].onClick = (_go) => { HandleClick (); };
		valueAry[0].GetComponent<TwitchyImageColorDynamic>().CurrentStateIndex = 0;
		internalButtonAry[1].onClick = (_go) => 
		{
			if(onDialogEnd != null) onDialogEnd();
		};

		base.Set ();
	}

	public void SetDialog(List<object> _actions)
	{
		actions = _actions;

		for(int j = 0; j < avatars.Length; j++)
		{
			avatars[j].GetComponent<TwitchyCustomLinearAnimation>().CurrentStateIndex = 0;
		}

		valueAry[0].text = string.Empty;
		currentActionIdx = 0;
	}

	public void PlayDialog(System.Action _callback)
	{
		onDialogEnd = _callback;

		PlayNextAction();
	}

	public void PlayNextAction()
	{
		// Running past the last action ends the dialog, so a list with no actions calls the
		// callback on the first PlayNextAction.
		if(currentActionIdx >= actions.Count)
		{
			if(onDialogEnd != null) onDialogEnd();
			return;
		}

		var action = (Dictionary<string, object>)actions[currentActionIdx];

		Dictionary<string, object> flags;
		if(action.ContainsKey("FLAGS"))
		{
			flags = (Dictionary<string, object>)action["FLAGS"];
		}
		else
		{
			flags = new Dictionary<string, object>();
		}

		var avatarPos = AvatarPosEnum.None;
		if(action.ContainsKey("POS") && !string.IsNullOrEmpty((string)action["POS"]))
		{
			// AvatarPosEnum values are used directly as indices into avatars (Left is 0, Right is
			// 1), so avatars must be ordered that way.
			avatarPos = Util.ParseTo<AvatarPosEnum>((string)action["POS"]);
		}
		else
		{
			avatarPos = AvatarPosEnum.None;
		}

		if(avatarPos != AvatarPosEnum.None)
		{
			if(action.ContainsKey("AVATAR_ID"))
			{
				var avatarId = (string)action["AVATAR_ID"];
				if(!string.IsNullOrEmpty(avatarId))
				{
					// The sprite loads through a callback, so the avatar image and name label may
					// update after the rest of this action has started.
					ResourcesManager.GetAvatarSprite(avatarId, (sp) => 
					{
						avatars[(int)avatarPos].enabled = true;
						avatars[(int)avatarPos].sprite = sp;
						if (avatarId == "PLAYER")
						{
							valueAry[1].text = GameDataManager.PlayerDataManager.PlayerName;
						}
						else
						{
							valueAry[1].text = TwitchyDynamicLocalizer.Get(avatarId);
						}
					});
				}
				else
				{
					if (avatarPos == AvatarPosEnum.None)
					{
						avatars[(int)AvatarPosEnum.Left].enabled = false;
						avatars[(int)AvatarPosEnum.Right].enabled = false;
						valueAry[1].text = string.Empty;
					}
					else
					{
						avatars[(int)avatarPos].enabled = false;
					}
					
				}
			}			
		}
		
		if(action.ContainsKey("ACTION"))
		{
			var _action = ActionEnum.None;
			if(!string.IsNullOrEmpty((string)action["ACTION"]))
			{
				_action = Util.ParseTo<ActionEnum>((string)action["ACTION"]);
			}

			if(_action == ActionEnum.Enter)
			{
				// Enter and Leave index avatars by avatarPos, so an action with "ACTION" set to
				// Enter or Leave also needs "POS" set to Left or Right.
				avatars[(int)avatarPos].GetComponent<TwitchyCustomLinearAnimation>().AcceptSetRequestedStateIndex(1, () =>
				{
					ActionFinished(flags);
				});
			}
			else if(_action == ActionEnum.Leave)
			{
				avatars[(int)avatarPos].GetComponent<TwitchyCustomLinearAnimation>().AcceptSetRequestedStateIndex(0, () =>
				{
					ActionFinished(flags);
				});
			}
		}

		if(action.ContainsKey("SPEAK"))
		{
			// The text first fades to state 0, then swaps in the new line and fades to state 1,
			// and only then marks the action finished.
			valueAry[0].GetComponent<TwitchyImageColorDynamic>().AcceptSetRequestedStateIndex(0, () =>
			{
				var text = LocalizeAndAddAvatarName((string)action["SPEAK"]);
				valueAry[0].text = text;
				valueAry[0].GetComponent<TwitchyImageColorDynamic>().AcceptSetRequestedStateIndex(1, () =>
				{
					ActionFinished(flags);
				});
			});

			// Enum values and avatars are matched by index, so the avatar at the speaker's
			// position gets state 1 and every other avatar gets state 2. With no position, all
			// avatars get state 2.
			var avatarPosAry = (AvatarPosEnum[])System.Enum.GetValues(typeof(AvatarPosEnum));
			for(int k = 0; k < avatars.Length; k++)
			{
				if(avatarPosAry[k] == avatarPos)
				{
					avatars[k].GetComponent<TwitchyImageColorDynamic>().RequestedStateIndex = 1;
				}
				else
				{
					avatars[k].GetComponent<TwitchyImageColorDynamic>().RequestedStateIndex = 2;
				}
			}
		}

		// The index advances before any animation callback fires, so a later click or a skip-click
		// chain reads the following action.
		currentActionIdx++;
		if(flags.ContainsKey(Util.GetName(FlagEnum.Skip_Click).ToUpper()))
		{
			PlayNextAction();
		}
	}

	protected void ActionFinished(Dictionary<string, object> _flags)
	{
		if(_flags.ContainsKey(Util.GetName(FlagEnum.Skip_Click).ToUpper()))
		{
			return;
		}

		// Enter and Speak can both finish within one action; either one arms the next click, and
		// HandleClick clears the flag again so one click advances exactly one action.
		isNextActionPlayable = true;
	}

	protected void HandleClick()
	{
		if(!isNextActionPlayable) return;
		isNextActionPlayable = false;
		PlayNextAction();
	}

	public override void PlayViewLeaveAnimation (System.Action callback)
	{
		for(int j = 0; j < avatars.Length; j++)
		{
			if(avatars[j].GetComponent<TwitchyCustomLinearAnimation>().CurrentStateIndex != 0)
			{
				avatars[j].GetComponent<TwitchyCustomLinearAnimation>().RequestedStateIndex = 0;
			}
		}
		valueAry[0].GetComponent<TwitchyImageColorDynamic>().CurrentStateIndex = 0;

		base.PlayViewLeaveAnimation(callback);
	}

	/// <summary>
	/// Replaces each tag of the form &lt;KEY&gt; in the localized line, using the player name for
	/// PLAYER and the localized KEY otherwise. For example, "Hi &lt;PLAYER&gt;" becomes "Hi "
	/// followed by the player name. Each pass takes the first '&lt;' and the first '&gt;' in the
	/// current text, and the loop stops when either is missing.
	/// </summary>
	string LocalizeAndAddAvatarName(string key)
	{
		var text = TwitchyDynamicLocalizer.Get(key);
		var startIndex = 0;
		var endIndex = 0;
		while(true)
		{
			startIndex = text.IndexOf('<');
			if(startIndex == -1) break;

			endIndex = text.IndexOf('>');
			if(endIndex == -1) break;

			var originalKey = text.Substring(startIndex + 1, endIndex - startIndex - 1);

			var localized = string.Empty;
			if (originalKey == "PLAYER")
			{
				localized = GameDataManager.PlayerDataManager.PlayerName;
			}
			else
			{
				localized = TwitchyDynamicLocalizer.Get(originalKey);
			}
			text = text.Replace("<" + originalKey + ">", localized);
		}

		return text;
	}

}
