/*
 * Shows a flight list as a sliding form built on TList. Show stores an adapter plus optional close
 * and sort callbacks. SetContent writes the localized title and item count, binds the adapter to
 * this list, reapplies the current sort and fills the rows. Before Start, Show only activates the
 * object; Start finds the child widgets by name and then fills the content. The close callback
 * fires at most once, either when Show replaces it or on Hide.
 */
using System;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class FormUserFlightList : TList
{
	private bool m_bShown;

	private bool m_bInitialized;

	private TextMeshProUGUI m_xTextTitle;

	private TextMeshProUGUI m_xTextFooterCount;

	private Button m_xBtnSort;

	private TextMeshProUGUI m_xTextSortName;

	private Image m_xImageSortAsc;

	private Image m_xImageSortDes;

	private UserFlightListClose OnListClose;

	private UserFlightListSort OnListSort;

	/// <summary>
	/// SetContent writes to these widgets, so the lookup must come first; Start calls this before
	/// any SetContent.
	/// </summary>
	private void Initialize()
	{
		if (!m_bInitialized)
		{
			m_bInitialized = true;
			m_xTextTitle = transform.FindDeepChild<TextMeshProUGUI>("textTitle");
			m_xTextFooterCount = transform.FindDeepChild<TextMeshProUGUI>("textFooterCount");
			m_xScroll = transform.FindDeepChild<ScrollRect>("ScrollView");
			m_xBtnSort = transform.FindDeepChild<Button>("btnSort");
			m_xTextSortName = transform.FindDeepChild<TextMeshProUGUI>("textSortName");
			m_xImageSortAsc = transform.FindDeepChild<Image>("imgSortAsc");
			m_xImageSortDes = transform.FindDeepChild<Image>("imgSortDes");
		}
	}

	public void Refresh()
	{
		if (m_xAdapter != null)
		{
			SetContent(m_xAdapter);
		}
	}

	/// <summary>
	/// Returns false when the name differs, so callers can offer a refresh to several lists and
	/// only the matching one rebuilds.
	/// </summary>
	public bool Refresh(string sName)
	{
		if (GetListName() != sName)
		{
			return false;
		}
		ListRefresh();
		return true;
	}

	public string GetListName()
	{
		if (m_xAdapter == null)
		{
			return string.Empty;
		}
		return m_xAdapter.m_sName;
	}

	public void SetContent(TListAdapter xAdapter)
	{
		m_xTextTitle.text = LocalizationManager.L(m_xAdapter.m_sName);
		m_xBtnSort.gameObject.SetActive(OnListSort != null);
		m_xTextFooterCount.text = xAdapter.GetItemCount().ToString();
		xAdapter.m_xList = this;
		// The false flag reapplies the stored sort without moving to the next one before the rows
		// are built.
		if (OnListSort != null)
		{
			OnListSort(this, false);
		}
		ListSetContent(xAdapter);
	}

	public void UpdateFlightTaskAlerts(TFlight flight, int[] flightAlerts)
	{
		if (m_xAdapter != null && flightAlerts != null)
		{
			// The cast requires a flight adapter. A flight that is not found, or whose index has
			// no built row, leaves the badges unchanged.
			int flightIndex = ((TListAdapterFlight)m_xAdapter).GetFlightIndex(flight);
			if (flightIndex <= -1 || flightIndex >= m_axItem.Count)
			{
				return;
			}
			GameObject xRow = m_axItem[flightIndex];
			int iBadge = 0;
			// Each nonzero alert fills the next free badge, coloured by status 1+i. For example,
			// alerts {0,3,1} put 3 in imgTaskInfo0 with status 2's colour, put 1 in imgTaskInfo1
			// with status 3's colour, and hide badges 2 and 3.
			for (int i = 0; i < flightAlerts.Length; i++)
			{
				if (flightAlerts[i] != 0)
				{
					Image xBadge = xRow.transform.FindDeepChild<Image>("imgTaskInfo" + iBadge);
					xBadge.gameObject.SetActive(true);
					xBadge.color = TFlightTask.GetColor((EFlightTaskTimeStatus)(1 + i), true);
					xBadge.GetComponentInChildren<TextMeshProUGUI>().text = flightAlerts[i].ToString();
					iBadge++;
				}
			}
			for (; iBadge < 4; iBadge++)
			{
				xRow.transform.FindDeepChild<Image>("imgTaskInfo" + iBadge).gameObject.SetActive(false);
			}
		}
	}

	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}

	/// <summary>
	/// Reapplies the current row highlight whether focus is gained or lost.
	/// </summary>
	public override void OnSetFocus(bool bFocus)
	{
		ListSetActiveIndex(m_iActiveIndex, true);
	}

	public override bool OnInputAction(EInputAction eAction)
	{
		if (base.OnInputAction(eAction))
		{
			return true;
		}
		switch (eAction)
		{
		case EInputAction.Up:
			return MoveUp();
		case EInputAction.Down:
			return MoveDown();
		case EInputAction.Accept:
			m_xAdapter.ClickItem(m_iActiveIndex);
			return true;
		case EInputAction.Back:
			return true;
		// Alternate moves to the next sort, the same as the sort button.
		case EInputAction.Alternate:
			if (OnListSort != null)
			{
				OnListSort(this, true);
				ListRefresh();
			}
			return true;
		default:
			return false;
		}
	}

	public bool isShown()
	{
		return m_bShown;
	}

	public void Show(TListAdapterFlight xAdapter, UserFlightListClose xOnListClose = null, UserFlightListSort xOnListSort = null)
	{
		// The previous caller's close callback fires before it is replaced, so that caller learns
		// its list was superseded.
		if (OnListClose != null)
		{
			OnListClose();
			OnListClose = null;
		}
		// && binds first, so the administration form is told when a sortable list opens while
		// hidden, or when the sort callback changes.
		if (!m_bShown && xOnListSort != null || xOnListSort != OnListSort)
		{
			FormManager.me.formAdministration.OnShowSortList(xOnListSort != null);
		}
		OnListClose = xOnListClose;
		OnListSort = xOnListSort;
		m_xAdapter = xAdapter;
		// Before Start the widgets are not found yet, so Start does SetContent and focus.
		if (!m_bInitialized)
		{
			gameObject.SetActive(true);
			m_bShown = true;
			return;
		}
		if (!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject))
		{
			m_bShown = true;
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
		}
		SetContent(m_xAdapter);
		TInput.SetFocus(this);
	}

	/// <summary>
	/// The close callback fires and is cleared even if the form is already hidden.
	/// </summary>
	public void Hide()
	{
		if (m_bShown)
		{
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0f, 0f, 0.25f);
			FormManager.me.formAdministration.OnShowSortList(false);
		}
		m_bShown = false;
		if (OnListClose != null)
		{
			OnListClose();
			OnListClose = null;
		}
	}

	public void OnCloseClick()
	{
		Hide();
	}

	public void OnClickSort()
	{
		if (OnListSort != null)
		{
			OnListSort(this, true);
			ListRefresh();
		}
	}

	public void UpdateSortName(string sName)
	{
		// A '-' anywhere in the name marks a descending sort. For example, "Arrival-" shows the
		// descending icon and looks up "Arrival".
		bool bAscending = sName.IndexOf('-') == -1;
		m_xTextSortName.text = LocalizationManager.R(sName.Replace("-", string.Empty));
		m_xImageSortAsc.gameObject.SetActive(bAscending);
		m_xImageSortDes.gameObject.SetActive(!bAscending);
	}

	/// <summary>
	/// iType is by reference, so the caller's stored sort index advances too. It wraps around: with
	/// names at indices 0 to 2 and iType 2, GetSortName(3) is null, so iType becomes 0.
	/// </summary>
	public void Sort(ref int iType, bool bChangeSort)
	{
		if (bChangeSort)
		{
			if (m_xAdapter.GetSortName(iType + 1) == null)
			{
				iType = 0;
			}
			else
			{
				iType++;
			}
		}
		m_xAdapter.Sort(iType);
		UpdateSortName(m_xAdapter.GetSortName(iType));
	}

	private void Start()
	{
		Initialize();
		if (m_xAdapter != null)
		{
			SetContent(m_xAdapter);
			TInput.SetFocus(this);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}
}
