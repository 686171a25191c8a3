/*
 * Gives read-only access to this menu's player info bar and shortcut, both assigned in the
 * Inspector.
 */
using UnityEngine;

public class MenuPanelView : MonoBehaviour {
	[SerializeField] private PlayerInfoBar            m_PlayerInfoBar;
    [SerializeField] private MenuShortcut             m_MenuShortcut;          
        
	public PlayerInfoBar PlayerInfoBar{ get{ return m_PlayerInfoBar; }}
    public MenuShortcut MenuShortcut { get{ return m_MenuShortcut; }}
}
