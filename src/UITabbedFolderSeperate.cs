using System;
using UnityEngine;
using UnityEngine.UI;

public class UITabbedFolderSeperate : MonoBehaviour {
    public System.Action<int> onSwitchTab;

    [SerializeField]
    protected WDButton[] tabsBtns;

    [SerializeField]
    protected GameObject[] tabs;

    [SerializeField]
    protected Image[] tabsImgs;

    [SerializeField]
    protected GameObject[] contents;

    [SerializeField]
    protected Image background;

    [SerializeField]
    protected Sprite unselectedTabSpr;

    [SerializeField]
    protected Sprite selectedTabSpr;
    
    private int currentTab;

    protected void OnEnable()
    {
        // This is a no-op while currentTab is already 0, which is why tab 0's sprite is set
        // explicitly below.
        OnClickTab(0);

        if (selectedTabSpr != null)
        {
            tabsImgs[0].sprite = selectedTabSpr;
        }

        // tabsBtns, tabsImgs and contents need at least tabs.Length entries. The handlers are
        // reassigned on every enable.
        for (int i = 0; i < tabs.Length; ++i)
        {
            // The copy gives each closure its own index, because the for variable is shared by all
            // iterations.
            int idx = i;
            tabsBtns[i].onClick = delegate(GameObject go)
            {
                OnClickTab(idx);
            };     
        }
    }
    
    protected void OnClickTab(int idx)
    {
        // Clicking the active tab does nothing.
        if (currentTab == idx) return;

        if(unselectedTabSpr != null)
        { 
            tabsImgs[currentTab].sprite = unselectedTabSpr;
        }

        if (selectedTabSpr != null)
        {
            tabsImgs[idx].sprite = selectedTabSpr;
        }
        
        SwitchTabOrder(currentTab, idx);
    }

    public GameObject GetContent(int index) {
        return contents[index];
    }

    public void SwitchTabOrder(int currentIdx, int nextIdx)
    {
        Transform currTabTrans = tabs[currentIdx].transform;
        Transform nextTabTrans = tabs[nextIdx].transform;

        // Swapping sibling indices moves the selected tab into the previous tab's slot in draw
        // order.
        int switchTemp = currTabTrans.GetSiblingIndex();
        
        currTabTrans.SetSiblingIndex(nextTabTrans.GetSiblingIndex());
        nextTabTrans.SetSiblingIndex(switchTemp);
        
        // Hides the content of the current tab by currentTab, not currentIdx.
        contents[currentTab].SetActive(false);
        contents[nextIdx].SetActive(true);

        currentTab = nextIdx;

        if (onSwitchTab != null)
            onSwitchTab(currentTab);
    }
}
