/*
 * Wraps a Unity Button so that clicks, pointer enter and pointer exit drive a sound,
 * TwitchyChanger state indices and TwitchyAnimation requested state indices. Set wires the
 * Button's onClick to AtClick and, through PointerEventListener, pointer enter and exit to AtDown
 * and AtExit. It also hooks each child TwitchyButton so that a click on it reports the child's
 * list index through onSubBtnClicked. Pointer-driven state changes happen only when the matching
 * inspector flags are on, while SetState and State apply regardless of them.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace Twitchy.UI
{
	/// <summary>
	/// General button for the game and for the library
	/// must have a top most class or a collider
	/// </summary>
	public class TwitchyButton : TwitchyObject
	{
		//Members:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
		//Variables::/
		[SerializeField] protected bool isAutoRunTwitchyChangers;
		[SerializeField] protected bool isAutoRunTwitchyAnims;
		[SerializeField] protected bool isOnDownAndOnExitPlayChangesAndAnims;
		/// <summary>
		/// State index applied on click and, when enabled, on pointer enter;
		/// onUnDownChangersStateIdx is applied on pointer exit.
		/// </summary>
		[SerializeField] protected int onDownChangersStateIdx = 1;
		[SerializeField] protected int onUnDownChangersStateIdx;
		[SerializeField] protected Button btn;
		[SerializeField] protected AudioSource sfxAudioSource;
		[SerializeField] protected AudioClip[] sfxs;
		[SerializeField] protected TwitchyChanger[] twitchyChangerAry;
		[SerializeField] protected TwitchyAnimation[] twitchyAnimations;
		[SerializeField] protected TwitchyGeneralInterface[] interfaces;
		[SerializeField] protected List<TwitchyButton> btns = new List<TwitchyButton>();
		/// <summary>
		/// Set by AtClick and cleared by the next AtExit, so leaving the button right after a click
		/// keeps the clicked state instead of reverting it.
		/// </summary>
		protected bool isClickedRecently = false;
		protected int state = 0;

		public Delegate.GameObjectDelegate onClick;
		public System.Action<int> onSubBtnClicked = null;
		
		//Properties:::::::/
		public Button Btn
		{
			get
			{
				if (btn == null)
				{
					// Looked up on first use and cached in btn, so later reads skip GetComponent.
					btn = gameObject.GetComponent<Button>();
				}
				return btn;
			}
		}
		public TwitchyChanger[] TwitchyChangerAry
		{
			get { return twitchyChangerAry; }
		}
		public TwitchyAnimation[] TwitchyAnimations
		{
			get { return twitchyAnimations; }
		}
		
		/// <summary>
		/// Other interface types this button should have.
		/// Used to mark which interfaces this button should controll.
		/// </summary>
		public TwitchyGeneralInterface[] Interfaces
		{
			get { return interfaces; }
		}
		
		public List<TwitchyButton> Btns
		{
			get { return btns; }
		}
		
		public TwitchyButton this[int _index]
		{
			get { return Btns[_index]; }
			set { Btns[_index] = value; }
		}
		
		public int State
		{
			get { return state; }
			// state is written here and again inside SetState; changes made through this property
			// are animated because _isAnim is passed as true.
			set
			{
				state = value;
				SetState(value, true);
			}
		}
		
		//Functions:::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::::/
		protected virtual void PlaySFX()
		{
			// Only the first clip is ever played; an empty array plays nothing.
			if (sfxs.Length > 0)
			{
				sfxAudioSource.clip = sfxs[0];
				sfxAudioSource.Play();
			}
		}
		
		/// <summary>
		/// By default, plays all twitchy changers as the initialized
		/// <paramref name="_animStateIdx"/> state.
		/// </summary>
		/// <param name="_animStateIdx"></param>
		protected virtual void PlayChangers(int _animStateIdx)
		{
			if (isAutoRunTwitchyChangers == true)
			{
				for (int f = 0; f < twitchyChangerAry.Length; f++)
				{
					twitchyChangerAry[f].CurrentStateIndex = _animStateIdx;
				}
			}
		}
		
		/// <summary>
		/// By default, plays all twitchy animations as the initialized
		/// <paramref name="_animStateIdx"/> state.
		/// To be sure all twitchy animations play, set <see cref="isAutoRunTwitchyAnims"/> to true.
		/// </summary>
		/// <param name="_animStateIdx"></param>
		protected virtual void PlayAnimations(int _animStateIdx)
		{
			if (isAutoRunTwitchyAnims == true)
			{
				for (int f = 0; f < twitchyAnimations.Length; f++)
				{
					twitchyAnimations[f].RequestedStateIndex = _animStateIdx;
				}
			}
		}
		
		//Custom Defined Functions:::::::/
		protected override void Set()
		{
			// Reads the field rather than Btn, so click and pointer wiring happen only when btn
			// was assigned in the inspector; the sub-button hooks below are added either way.
			if (btn != null)
			{
				btn.onClick.AddListener(
					() =>
					{
						AtClick();
					}
					);
				
				PointerEventListener.Get(gameObject).onEnter =
				(_go) =>
				{
					AtDown();
				};
				PointerEventListener.Get(gameObject).onExit =
				(_go) =>
				{
					AtExit();
				};
			}
			
			for (int f = 0; f < btns.Count; f++)
			{
				// Copying f gives each closure its own index, so clicking btns[2] calls
				// onSubBtnClicked(2) rather than the loop's final value.
				int idx = f;
				// += adds to onClick, so each run of Set registers one more handler on every
				// child.
				btns[f].onClick +=
				(_go) =>
				{
					if (onSubBtnClicked != null)
					{
						onSubBtnClicked(idx);
					}
				};
			}
		}
		
		protected virtual void OnEnable()
		{
			ReportSet();
		}
		
		public virtual void AtClick()
		{
			PlaySFX();
			PlayChangers(onDownChangersStateIdx);
			PlayAnimations(onDownChangersStateIdx);
			isClickedRecently = true;
			Delegate.SafeCall(onClick, gameObject);
		}
		
		public virtual void AtDown()
		{
			if (isOnDownAndOnExitPlayChangesAndAnims == true)
			{
				PlayChangers(onDownChangersStateIdx);
				PlayAnimations(onDownChangersStateIdx);
			}
		}
		
		public virtual void AtExit()
		{
			// After a click, the exit leaves changers and animations in the clicked state; the
			// flag is reset in either case.
			if (isClickedRecently == true)
			{
			}
			else if (isOnDownAndOnExitPlayChangesAndAnims == true)
			{
				PlayChangers(onUnDownChangersStateIdx);
				PlayAnimations(onUnDownChangersStateIdx);
			}
			isClickedRecently = false;
		}
		
		/// <summary>
		/// Changers always take the state directly. With _isAnim true, animations receive it as
		/// RequestedStateIndex; otherwise their CurrentStateIndex is set.
		/// </summary>
		public void SetState(int _state, bool _isAnim = true)
		{
			state = _state;
			
			for(int i = 0; i < twitchyChangerAry.Length; i++)
			{
				twitchyChangerAry[i].CurrentStateIndex = state;
			}
			
			if(_isAnim == true)
			{
				for(int i = 0; i < twitchyAnimations.Length; i++)
				{
					twitchyAnimations[i].RequestedStateIndex = state;
				}
			}
			else
			{
				for(int i = 0; i < twitchyAnimations.Length; i++)
				{
					twitchyAnimations[i].CurrentStateIndex = state;
				}
			}
		}
	}
}
