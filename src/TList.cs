/*
 * Builds a vertical, scrollable list from a TListAdapter and tracks one selected row.
 * ListSetContent empties the current rows, asks the adapter for each row's object and height,
 * stacks the rows top-down inside m_xScroll's content and sizes the content to their total.
 * ListSetActiveIndex highlights the active row through the adapter's SetItemState and scrolls it
 * into view, and MoveUp and MoveDown step through the rows. m_xScroll and the adapter must be set
 * before content is built.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using TMPro;

public class TList : MonoBehaviourInputFocus
{
	[SerializeField,Tooltip("List items are not destroyed, just deactivated and re-used")]
	private bool pooled;

	[HideInInspector]
	public TListAdapter m_xAdapter = null;

	[HideInInspector]
	public ScrollRect m_xScroll = null;

	[HideInInspector]
	public List<GameObject> m_axItem = new List<GameObject>();

	/// <summary>
	/// -1 means nothing is selected, as with an empty list.
	/// </summary>
	[HideInInspector]
	public int m_iActiveIndex = -1;

	/// <summary>
	/// Rows kept for reuse, in the order they were last shown.
	/// </summary>
	private List<GameObject> m_axPool = new List<GameObject>();

	/// <summary>
	/// When true, the next ListSetContent keeps the scroll position and plays no sound unless the
	/// selection has to be reset. The flag is cleared at the end of that call.
	/// </summary>
	protected bool skipScrollUpdate = false;

	public bool MoveUp()
	{
		// Also returns false for an empty list, where the index is -1.
		if( m_iActiveIndex <= 0 )
		{
			return false;
		}
		ListSetActiveIndex( m_iActiveIndex - 1 );
		return true;
	}

	public bool MoveDown()
	{
		if( m_iActiveIndex >= (m_axItem.Count-1) )
		{
			return false;
		}
		ListSetActiveIndex( m_iActiveIndex + 1 );
		return true;
	}

	private void ListClearContent()
	{
		if (pooled)
		{
			// Walking backwards while inserting at the front keeps the rows in order ahead of
			// older pool entries. Rows [A,B] with pool [C] give [A,B,C], so row i reuses the
			// object that row i had before.
			for( int i = m_axItem.Count - 1; i >= 0; i-- )
			{
				m_axPool.Insert(0, m_axItem[i]);
			}
		}
		else
		{
			foreach( GameObject xObj in m_axItem )
			{
				Destroy(xObj);
			}
		}
		m_axItem.Clear();
	}

	public void ListRefresh()
	{
		if( m_xAdapter == null )
		{
			return;
		}
		m_xAdapter.Refresh();
		ListSetContent( m_xAdapter );
	}

	public bool ListRefresh(string sName)
	{
		// Refreshes only if the current adapter has this name, and returns whether it did.
		if( m_xAdapter.m_sName != sName )
		{
			return false;
		}
		ListRefresh();
		return true;
	}

	public void ListUpdateContent( TListAdapter xAdapter )
	{
		if( xAdapter == null )
		{
			return;
		}
		// Assumes m_axItem already holds a row for every index the adapter reports.
		int iCount = xAdapter.GetItemCount();
		for( int i=0;i<iCount;i++)
		{
			xAdapter.UpdateItemObject(m_axItem[i], i);
		}
	}
		
	public void ListSetContent( TListAdapter xAdapter )
	{
		ListClearContent();
		// The name is compared before the field is replaced. A new name resets the selection
		// below.
		bool bNewAdapter = ( (m_xAdapter == null) || (m_xAdapter.m_sName != xAdapter.m_sName) );
		m_xAdapter = xAdapter;
		int iCount = xAdapter.GetItemCount();
		
		int iHeight = 0;
		float fWidth = m_xScroll.content.sizeDelta.x;
		for( int i=0;i<iCount;i++)
		{
			bool bNewObject = true;
			GameObject initializer = null;

			if (pooled && m_axPool.Count > 0)
			{
				initializer = m_axPool[0];
				m_axPool.RemoveAt(0);
				m_axItem.Add(initializer);
				bNewObject = false;
			}

			GameObject xNewObj = xAdapter.GetItemObject(i, initializer);
			// A null object leaves that row out of the layout.
			if (xNewObj == null)
			{
				if (initializer != null)
				{
					Debug.LogError("Failed to get new item object from pooled list item!");
				}
				continue;
			}
			xNewObj.transform.SetParent(m_xScroll.content.transform);
			int itemHeight = xAdapter.GetItemHeight(i);
			RectTransform r = xNewObj.GetComponent<RectTransform>();
			iHeight += itemHeight;
			
			// With a bottom-left pivot and y set to minus the running total, each row's top sits
			// where the previous row ended. With 76-high rows, row 0 spans 0 to -76 and row 1
			// spans -76 to -152.
			r.pivot = new Vector2(0.0f, 0.0f);
			r.sizeDelta = new Vector2(fWidth, itemHeight);
			r.localScale = new Vector2(1.0f, 1.0f);
			r.anchoredPosition = new Vector2(0.0f,-iHeight);
			if( bNewObject )
			{
				m_axItem.Add(xNewObj);
			}
		}

		//Hide remaining unused items
		foreach( GameObject xPooledObject in m_axPool )
		{
			// Pooled objects not reused this time are hidden, not destroyed.
			xPooledObject.SetActive(false);
		}

		m_xScroll.content.sizeDelta = new Vector2(m_xScroll.content.sizeDelta.x,iHeight);
		bool bReset = false;
		
		if( bNewAdapter || (m_iActiveIndex < 0) || (m_iActiveIndex >= m_axItem.Count) )  
		{
			bReset = true;
			if( iCount > 0 )
			{
				m_iActiveIndex = 0;
			}
			else
			{
				m_iActiveIndex = -1;
			}
		}
		
		if( iCount > 0 )
		{
			// When skipping, only the highlight is reapplied, with no scrolling or sound.
			if (!skipScrollUpdate || bReset)
			{
				ListSetActiveIndex(m_iActiveIndex, true);
			}
			else if (m_iActiveIndex >= 0 && m_iActiveIndex < m_axItem.Count)
			{
				m_xAdapter.SetItemState( m_axItem[m_iActiveIndex], EListItemState.Selected, m_iActiveIndex );
			}
		}
		skipScrollUpdate = false;
	}
	
	public void ListSetActiveIndex( int iIndex, bool bForce = false )
	{
		if( bForce == false )
		{
			if( m_iActiveIndex == iIndex )
			{
				return;
			}
		}
		if( m_iActiveIndex != iIndex )
		{
			// The selection sound plays only for a real change, not for forced reapplies of the
			// same index.
			MainMusic.Play(ESoundEffect.MenuSelectionChanged);
		}
		if( (m_iActiveIndex >= 0) && (m_iActiveIndex < m_axItem.Count ) )
		{
			m_xAdapter.SetItemState( m_axItem[m_iActiveIndex], EListItemState.Normal, m_iActiveIndex );
		}
		
		m_iActiveIndex = iIndex;
		
		if( (m_iActiveIndex >= 0) && (m_iActiveIndex < m_axItem.Count ) )
		{
			m_xAdapter.SetItemState( m_axItem[m_iActiveIndex], EListItemState.Selected, m_iActiveIndex );
		}
		
		RectTransform r = m_xScroll.GetComponent<RectTransform>();
		float maskHeight = r.rect.height;
		float scrollHeight = m_xScroll.content.sizeDelta.y;
		
		// No scrolling is needed when all the content fits in the viewport.
		if( scrollHeight < maskHeight )
		{
			return;
		}
		
		//Hardcoded item height
		float minVisible = m_iActiveIndex * m_xAdapter.GetItemHeight( 0 );
		float maxVisible = (m_iActiveIndex+1) * m_xAdapter.GetItemHeight( 0 );
		
		float maxPos = (scrollHeight-maskHeight);
		// positionY is how far the viewport's top lies below the content's top, where scrollbar
		// value 1 means the top. Example: a 300-high viewport with ten 76-high rows gives content
		// 760 and maxPos 460. Selecting row 6 from the top (positionY 0) gives maxVisible 532,
		// which is more than 300, so value becomes 1 - 232/460, about 0.50, and the span 232 to
		// 532 is visible.
		float positionY = (1.0f-m_xScroll.verticalScrollbar.value)*maxPos;
		
		if( minVisible < positionY )
		{
			m_xScroll.verticalScrollbar.value = (1.0f)-(minVisible/maxPos);
		}
		
		if( maxVisible > (positionY+maskHeight) )
		{
			m_xScroll.verticalScrollbar.value = (1.0f)-(((maxVisible-maskHeight))/maxPos);
		}
	}
}
