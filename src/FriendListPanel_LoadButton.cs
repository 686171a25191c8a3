/*
 * Holds one serialized Button reference and exposes it read-only as Btn.
 */
using UnityEngine;
using Twitchy;
using Twitchy.UI;
using Twitchy.Animation;
using Twitchy.Math;
using VP = TwitchyBind.ValueProvider;
using UI = UnityEngine.UI;

public class FriendListPanel_LoadButton : MonoBehaviour
{
    [SerializeField]
    protected UI.Button btn;

    public UI.Button Btn
    {
        get
        {
            return btn;
        }
    }
}
