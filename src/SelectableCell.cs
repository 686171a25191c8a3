/*
 * Base cell for selectable list items. It holds serialized arrays of images, texts, buttons,
 * changers, animations and interfaces that subclasses reach by index, and toggles a set of
 * highlight objects from a two-value state. Setting CurrentState applies the change at once
 * through ReportState.
 */
using UnityEngine;
using UnityEngine.UI;
using ListScrollerCollections;
using Twitchy;
using Twitchy.UI;
using Twitchy.Localization;
using MathExt;

public class SelectableCell : MonoBehaviour
{
    public enum State
    {
        Default, Highlight
    }

    /// <summary>
    /// The field starts as Default, but ReportState runs only on a set, so highlight objects keep
    /// their scene state until the first assignment.
    /// </summary>
    protected State currentState = State.Default;

    [SerializeField]
    protected Image[] thumbnailImgs;
    [SerializeField]
    protected GameObject[] highlighUIGOs;
    [SerializeField]
    protected Text[] txts;
    [SerializeField]
    protected WDButton[] wdBtns;
    [SerializeField]
    protected TwitchyChanger[] changers;
    [SerializeField]
    protected TwitchyAnimation[] anims;
    [SerializeField]
    protected TwitchyGeneralInterface[] interfaces;

    public State CurrentState
    {
        get
        {
            return currentState;
        }
        set
        {
            currentState = value;
            ReportState();
        }
    }

    /// <summary>
    /// These accessors return the arrays themselves, so callers can change their elements.
    /// </summary>
    public Image[] ThumbnailImgs
    {
        get
        {
            return thumbnailImgs;
        }
    }

    public Text[] Txts
    {
        get
        {
            return txts;
        }
    }

    public WDButton[] WdBtns
    {
        get
        {
            return wdBtns;
        }
    }

    public TwitchyChanger[] Changers
    {
        get
        {
            return changers;
        }
    }
    
    public TwitchyAnimation[] Anims
    {
        get
        {
            return anims;
        }
    }

    public TwitchyGeneralInterface[] Interfaces
    {
        get
        {
            return interfaces;
        }
    }

    /// <summary>
    /// Highlight activates every highlight object, and Default deactivates them all.
    /// </summary>
    protected void ReportState()
    {
        if (currentState == State.Highlight)
        {
            foreach (GameObject _highlighUIGO in highlighUIGOs)
            {
                _highlighUIGO.SetActive(true);
            }
        }
        else
        {
            foreach (GameObject _highlighUIGO in highlighUIGOs)
            {
                _highlighUIGO.SetActive(false);
            }
        }
    }
}
