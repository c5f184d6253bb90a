/*
 * Base adapter that TList asks for row count, heights, row objects and selection styling. Every
 * virtual here returns an empty default (no rows, height 0, a null object) for subclasses to
 * override. m_sName names the data set; TList treats a different name as a new list and resets its
 * selection.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using TMPro;

public class TListAdapter
{
	public TList m_xList = null;
	public string m_sName = string.Empty;
	
	public void Initialize( TList xList )
	{
		m_xList = xList;
	}
	
	public virtual void Refresh()
	{
	}

	public virtual string GetSortName(int iType)
	{
		return null;
	}

	public virtual void Sort( int iType )
	{
	}

	/// <summary>
	/// Sorts a new copy and points the caller's variable at it. The original List object keeps its
	/// order for anyone else who holds it.
	/// </summary>
	public static void Sort<T>(ref List<T> axOriginalList, Comparison<T> xComparer)
	{
		List<T> axCopy = new List<T>();
		foreach (var item in axOriginalList) 
		{
			axCopy.Add(item);
		}

		axCopy.Sort(xComparer);
		axOriginalList = axCopy;
	}

	public virtual void ClickItem(int iIndex)
	{
	}
	
	public virtual int GetItemCount()
	{
		return 0;
	}

	public virtual int GetItemHeight( int iIndex )
	{
		return 0;
	}	
	
	public virtual void UpdateItemObject(GameObject xObject, int iIndex, bool bInitialize = false)
	{
	}

	public virtual GameObject GetItemObject( int iIndex, GameObject existingItem )
	{
		return null;
	}

	public virtual void SetItemState( GameObject xItem, EListItemState eState, int iIndex )
	{
	}
}
