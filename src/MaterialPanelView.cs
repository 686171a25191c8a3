/*
 * Lets the player pick amounts of materials. MaterialCell shows a highlight number and a quantity
 * in its first two texts. MaterialPanelView builds cells from the id-to-quantity data passed to
 * SetPartsData, which must run before Set. Clicking an unhighlighted cell opens the shared number
 * popup, and a positive choice is recorded in materialCellsSelected.
 */
using UnityEngine;
using System.Collections.Generic;
using Twitchy;
using Twitchy.UI;

public class MaterialCell : SelectableCell
{
    public enum State
    {
        Default, Highlight
    }
    
    protected int quantity;
    
    public string HighlightNo
    {
        get
        {
            // txts[0] holds the highlight number, and txts[1] holds the quantity.
            return txts[0].text;
        }
        set
        {
            txts[0].text = value;
        }
    }

    public int Quantity
    {
        get
        {
            return quantity;
        }
        set
        {
            quantity = value;
            // The setter also refreshes the text, so the display always matches the stored
            // quantity.
            txts[1].text = quantity.ToString();
        }
    }
}

public class MaterialPanelView : UIPanelView
{
    [SerializeField]
    protected MaterialCell materialCellPrefab;
    [SerializeField]
    protected GameObject materialCellsContainer;

    protected Dictionary<string, int> materialData;
    protected Dictionary<MaterialCell, string> materialCellsDict;
    /// <summary>
    /// Called with true when the number popup opens and with false when it answers.
    /// </summary>
    protected System.Action<bool> handleAddOrRemoveNumberPopupPanelPage;
    protected Dictionary<MaterialCell, int> materialCellsSelected;
    protected int highlightedCellNum;
    [SerializeField]
    protected int materialCellMaxQuantity = 99;

    protected void createMatieralCell(string matId, int qty)
    {
        int tempQty = qty;

        // Splits a quantity into stacks of at most materialCellMaxQuantity; e.g. 250 with max 99
        // makes cells of 99, 99 and 52. A quantity of zero or less makes no cell.
        while(tempQty > 0)
        {
            int defaultQty = materialCellMaxQuantity;

            if(tempQty < materialCellMaxQuantity)
                defaultQty = tempQty;
            
            MaterialCell matCell = (MaterialCell)Instantiate(materialCellPrefab);
            matCell.ThumbnailImgs[0].sprite = ResourcesManager.GetIcon(matId);
            matCell.Quantity = defaultQty;
            matCell.transform.SetParent(materialCellsContainer.transform, false);
            materialCellsDict.Add(matCell, matId);

            MaterialCell tempMaterialCell = matCell;

            matCell.WdBtns[0].onClick += (GameObject _go) =>
            {
                atMaterialCellClicked(tempMaterialCell);
            };

            tempQty -= materialCellMaxQuantity;
        }
    }

    protected void atMaterialCellClicked(MaterialCell _cell)
    {
        int selectedValue = 0;

        // Clicking a highlighted cell only clears its highlight, with no popup.
        if(_cell.CurrentState == SelectableCell.State.Highlight)
        {
            _cell.CurrentState = SelectableCell.State.Default;
        }

        else
        {
                handleAddOrRemoveNumberPopupPanelPage(true);
                
                NumberPopPanel numberPopPanel = (NumberPopPanel)MainUIController.Instance.GetPanelView(MainUIController.PanelViewID.NumberPopPanel);
                // The cell's quantity is passed as both arguments.
                numberPopPanel.SetPartsData(_cell.Quantity, _cell.Quantity);
                
                // Set with = on a shared panel, so each opening replaces the earlier handler.
                numberPopPanel.onSelected = (bool _isSelected, int _value) =>
                    {
                        if(_isSelected)
                        {
                            // Only a positive value highlights the cell. Zero or cancel leaves it
                            // as it was, and the page handler still gets false.
                            if(_value > 0)
                            {
                                _cell.CurrentState = SelectableCell.State.Highlight;
                                _cell.HighlightNo = _value.ToString();
                                selectedValue = _value;
                                materialCellsSelected[_cell] = selectedValue;
                            }
                        }
                        
                        else
                        {
                        }
                        
                        handleAddOrRemoveNumberPopupPanelPage(false);
                    };
        }

        // The popup answers later, so at this point selectedValue is still 0 on both paths and the
        // cell is dropped from the selection. A positive choice is stored afterwards by the
        // callback.
        if(selectedValue == 0)
        {
            if(materialCellsSelected.ContainsKey(_cell))
            {
                materialCellsSelected.Remove(_cell);
            }
        }
        
        else
        {
            if(materialCellsSelected.ContainsKey(_cell))
            {
                materialCellsSelected[_cell] = selectedValue;
            }
            
            else
            {
                materialCellsSelected.Add(_cell, selectedValue);
            }
        }
    }

    protected void setMaterialCells()
    {
        // Fresh dictionaries on each Set drop the entries of earlier cells. createMatieralCell
        // needs them to exist.
        materialCellsDict = new Dictionary<MaterialCell, string>();
        materialCellsSelected = new Dictionary<MaterialCell, int>();

        foreach(KeyValuePair<string, int> matData in materialData)
        {
            createMatieralCell(matData.Key, matData.Value);
        }
    }

    protected override void Set()
    {
        setMaterialCells();
        base.Set();
    }

    public void SetPartsData(Dictionary<string, int> _materialData, System.Action<bool> _handleAddOrRemoveNumberPopupPanelPage)
    {
        // Must be called before Set; with materialData null, the foreach in setMaterialCells
        // throws NullReferenceException.
        materialData = _materialData;
        handleAddOrRemoveNumberPopupPanelPage = _handleAddOrRemoveNumberPopupPanelPage;
    }
}
