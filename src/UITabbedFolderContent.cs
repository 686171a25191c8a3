using UnityEngine;

/// <summary>
/// The content of one tab of a tabbed folder: the containers its scroll views fill with cells.
/// </summary>
public class UITabbedFolderContent : MonoBehaviour
{
    [SerializeField]
    protected GameObject[] contentScrollerContainer = new GameObject[0];

    public GameObject[] ContentScrollerContainer { get { return contentScrollerContainer; } }
}
