using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Stores a jagged two-level list in one flat list. accumulativeLayerSizes[n] is the number of
/// cells in layers 0..n-1, starting with 0; for example, sizes 2,3 give [0,2,5] and cell (1,0) sits
/// at flat index 2.
/// </summary>
public class TwitchyList2dfier<T>
{
  protected List<T> datas;
  protected List<int> accumulativeLayerSizes;

  public TwitchyList2dfier()
  {
    var theDatas = new List<T>();
    datas = theDatas;
    accumulativeLayerSizes = new List<int>();
    accumulativeLayerSizes.Add(0);
  }

  public TwitchyList2dfier(List<T> _datas, List<int> _accumulativeLayerSizes)
  {
    datas = _datas;
    accumulativeLayerSizes = _accumulativeLayerSizes;
    if (accumulativeLayerSizes.Count == 0)
      accumulativeLayerSizes.Add(0);
  }

  public List<T> Datas
  {
    get
    {
      return datas;
    }
  }

  public List<int> AccumulativeLayerSizes
  {
    get
    {
      return accumulativeLayerSizes;
    }
  }

  #region Setters_Getters
  /// <summary>
  /// Gets or sets the layer number.
  /// </summary>
  /// <value>
  /// The layer number.
  /// </value>
  public int LayerNum
  {
    get
    {
      // The leading 0 entry is not a layer, so the count is one less.
      return accumulativeLayerSizes.Count - 1;
    }
    set
    {
      SetLayerNum(value + 1);
    }
  }

  /// <summary>
  /// Gets the cell number.
  /// </summary>
  /// <param name="_layerNo">The layer no.</param>
  /// <returns></returns>
  public int GetCellNum(int _layerNo)
  {
    return RetrieveCellNum(_layerNo + 1);
  }

  /// <summary>
  /// Gets the total number of the cell.
  /// </summary>
  /// <returns></returns>
  public int GetTotalCellNum()
  {
    return Datas.Count;
  }

  protected int RetrieveCellNum(int _layerNo) //1-indexed layer
  {
    int toReturn = accumulativeLayerSizes[_layerNo] - accumulativeLayerSizes[_layerNo - 1];
    return toReturn;
  }

  /// <summary>
  /// Takes the wanted entry count including the leading 0. New layers start empty, and the cells of
  /// dropped layers are removed from the flat list.
  /// </summary>
  protected void SetLayerNum(int _newLayerNum) //1-indexed layer
  {
    while (accumulativeLayerSizes.Count < _newLayerNum)
      accumulativeLayerSizes.Add(accumulativeLayerSizes[accumulativeLayerSizes.Count - 1]);

    if (accumulativeLayerSizes.Count > _newLayerNum)
    {
      while (accumulativeLayerSizes.Count > _newLayerNum)
        accumulativeLayerSizes.RemoveAt(accumulativeLayerSizes.Count - 1);
      
      // After trimming, the last entry is the number of cells kept, so everything past it is
      // removed.
      int differenceElementDatasAmount = datas.Count - accumulativeLayerSizes[_newLayerNum - 1];
      datas.RemoveRange(accumulativeLayerSizes[_newLayerNum - 1], differenceElementDatasAmount);
    }
  }

  protected void SetCellNum(int _layerNo, int _newCellNum) //1-indexed layer
  {
    // Shrinking removes cells from the end of the layer and moves every later offset down. Growing
    // writes the default into the new last cell, which fills the gap.
    int num = accumulativeLayerSizes[_layerNo] - accumulativeLayerSizes[_layerNo - 1];
    if (num > _newCellNum)
    {
      int differenceElementNum = num - _newCellNum;
      datas.RemoveRange(accumulativeLayerSizes[_layerNo - 1] + _newCellNum, differenceElementNum);
      for (int i = _layerNo; i < accumulativeLayerSizes.Count; i++)
        accumulativeLayerSizes[i] -= differenceElementNum;
    }
    else if (num < _newCellNum)
      this[_layerNo - 1, _newCellNum - 1] = default(T);
  }

  //using linear index
  /// <summary>
  /// Gets or sets the <see cref="System.Object"/> at the specified position.
  /// </summary>
  /// <value>
  /// The <see cref="System.Object"/>.
  /// </value>
  /// <param name="_linearCellNo">The linear cell no.</param>
  /// <returns></returns>
  public T this[int _linearCellNo] //0-index
  {
    get
    {
      return Datas[_linearCellNo];
    }
    set
    {
      Datas[_linearCellNo] = value;
    }
  }

  /// <summary>
  /// Gets or sets the <see cref="System.Object"/> at the specified position.
  /// </summary>
  /// <value>
  /// The <see cref="System.Object"/>.
  /// </value>
  /// <param name="_layerNo">The layer no.</param>
  /// <param name="_cellNo">The cell no.</param>
  /// <returns></returns>
  public T this[int _layerNo, int _cellNo] //0-index
  {
    // Reading outside a layer or past the last layer returns the default instead of throwing.
    get
    {
      int layerNo = _layerNo + 1;//1-indexed
      if (accumulativeLayerSizes.Count <= layerNo)
        return default(T);
      int cellNo = _cellNo;
      if (accumulativeLayerSizes[layerNo] - accumulativeLayerSizes[layerNo - 1] <= cellNo)
        return default(T);
      return datas[accumulativeLayerSizes[layerNo - 1] + cellNo];
    }
    set
    {
      int layerNo = _layerNo + 1;
      // Writing to a layer that does not exist yet first adds empty layers up to it.
      while (accumulativeLayerSizes.Count < layerNo + 1)
        accumulativeLayerSizes.Add(accumulativeLayerSizes[accumulativeLayerSizes.Count - 1]);

      int cellNo = _cellNo;
      int differenceNum = 0;
      if (accumulativeLayerSizes.Count == layerNo + 1) //layer bottom
      {
        if (accumulativeLayerSizes[layerNo] - accumulativeLayerSizes[layerNo - 1] <= cellNo)
        {
          // Writing past a layer's end pads it with copies of the value itself; for example, 2
          // cells and cellNo 4 add 3 copies.
          differenceNum = cellNo - (accumulativeLayerSizes[layerNo] - accumulativeLayerSizes[layerNo - 1]) + 1;
          for (int i = 0; i < differenceNum;i++)
            datas.Add(value);
        }
        else
          datas[accumulativeLayerSizes[layerNo - 1] + cellNo] = value; //again because indexed, should not add 1
      }
      else
      {
        if (accumulativeLayerSizes[layerNo] - accumulativeLayerSizes[layerNo - 1] <= cellNo)
        {
          differenceNum = cellNo - (accumulativeLayerSizes[layerNo] - accumulativeLayerSizes[layerNo - 1]) + 1;
          for (int i = 0; i < differenceNum; i++)
            datas.Insert(accumulativeLayerSizes[layerNo], value); //here should use layerNo[1 index!!!] instead of layerNo - 1 since it's append at the end of the layer! - so array has no effect on this [0 indexed]
        }
        else
          datas[accumulativeLayerSizes[layerNo - 1] + cellNo] = value; //using original index is layerNo - 1 instead of layerNo
      }
      // Every later offset moves by the number of inserted cells; a plain overwrite adds 0.
      for (int i = layerNo; i < accumulativeLayerSizes.Count; i++)
        accumulativeLayerSizes[i] += differenceNum;
    }
  }
  #endregion

  #region GeneralMethods

  public void AcceptSetCellNum(int _layerNo, int _newCellNum)
  {
    SetCellNum(_layerNo + 1, _newCellNum);
  }

  public void AcceptLayerAddCell(int _layerNo, T _cellContent)
  {
    // The current cell count is the index one past the end, so this appends.
    this[_layerNo, RetrieveCellNum(_layerNo + 1)] = _cellContent;
  }

  public void AcceptRemoveAllAnims()
  {
    // Keeps only the leading 0, removing all layers and cells.
    SetLayerNum(1);
  }

  public T GetLinearCell(int _linearCellNo)
  {
    return Datas[_linearCellNo];
  }
  #endregion
}
