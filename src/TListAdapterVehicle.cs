/*
 * Feeds a list control with one row per vehicle from a caller-supplied list, offering five orders:
 * task type, price up or down, and mileage up or down. The list control asks for the count, row
 * heights and row objects. Each row is filled from one vehicle and wired so that a click selects
 * its index and then either calls the supplied callback or opens the vehicle properties form. The
 * chosen sort index is remembered so Refresh can restore the constructor's list and apply the same
 * order again.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Hashtable = System.Collections.Hashtable;

public class TListAdapterVehicle : TListAdapter
{
	public TListAdapterVehicle(string sName, List<TVehicle> axVehicle, EventVehicleSelectionChanged OnChanged = null)
    {
        m_sName = sName;
        m_axOriginalVehicle = axVehicle;
        m_axVehicle = axVehicle;

        OnSelectionChanged = OnChanged;
    }

    /// <summary>
    /// Sort takes the working list by ref and may leave a different list in it, so the
    /// constructor's list is restored first. While m_iSort is still -1, no case matches and the
    /// list keeps its given order.
    /// </summary>
    public override void Refresh()
    {
        m_axVehicle = m_axOriginalVehicle;
        Sort(m_iSort);
    }

    /// <summary>
    /// Indexes 0 to 4 match the cases in Sort, and any other index gives null. The descending
    /// entries 2 and 4 return fixed text without localization.
    /// </summary>
    public override string GetSortName(int iType)
    {
        switch (iType)
        {
            default: return null;
            case 0: return LocalizationManager.R("Type");
            case 1: return LocalizationManager.R("Price");
            case 2: return "Price-";
            case 3: return LocalizationManager.R("Mileage");
            case 4: return "Mileage-";
        }
    }

    public override void Sort(int iType)
    {
        m_iSort = iType;
        switch (iType)
        {
            // Task types compare by their integer enum values. Cases 2 and 4 negate the ascending
            // comparison: prices 10 and 20 compare as -1 ascending but 1 descending, which puts 20
            // first.
            case 0: Sort<TVehicle>(ref m_axVehicle, (TVehicle a, TVehicle b) => { return (((int)a.TaskType).CompareTo((int)b.TaskType)); }); break;
            case 1: Sort<TVehicle>(ref m_axVehicle, (TVehicle a, TVehicle b) => { return (a.m_fPrice.CompareTo(b.m_fPrice)); }); break;
            case 2: Sort<TVehicle>(ref m_axVehicle, (TVehicle a, TVehicle b) => { return -(a.m_fPrice.CompareTo(b.m_fPrice)); }); break;
            case 3: Sort<TVehicle>(ref m_axVehicle, (TVehicle a, TVehicle b) => { return (a.m_fKm.CompareTo(b.m_fKm)); }); break;
            case 4: Sort<TVehicle>(ref m_axVehicle, (TVehicle a, TVehicle b) => { return -(a.m_fKm.CompareTo(b.m_fKm)); }); break;
        }
    }

    public override int GetItemCount()
    {
        return m_axVehicle.Count;
    }

    public override int GetItemHeight(int iIndex)
    {
        return 80;
    }

    private void OnItemClicked(TVehicle xVehicle, GameObject xItem, int iIndex)
    {
        // While the HQ tutorial has controls disabled, the click is dropped before the list
        // selection or the callback changes.
        if (!TutorialManager.GetTutorial<HQTutorial>().ControlsEnabled())
            return;

        m_xList.ListSetActiveIndex(iIndex);

        if (OnSelectionChanged != null)
            OnSelectionChanged(this, xVehicle, iIndex);
        else
        {
            FormManager.me.formPersonnelProperties.Hide();
            FormManager.me.formVehicleProperties.Show(xVehicle);
        }
    }

    /// <summary>
    /// Out-of-range indexes, such as -1 or any index on an empty list, are ignored.
    /// </summary>
    public override void ClickItem(int iIndex)
    {
        if (iIndex < 0 || iIndex >= m_axVehicle.Count)
            return;

        TVehicle v = m_axVehicle[iIndex];
        OnItemClicked(v, null, iIndex);
    }

    public override GameObject GetItemObject(int iIndex, GameObject existingItem)
    {
        GameObject listItemObj = existingItem;
        GameObject obj = existingItem;

        TVehicle v = m_axVehicle[iIndex];

        // A passed-in row is refilled as it is. A new row is made only when none is given, from a
        // prefab that is loaded once and cached in the static field for every instance.
        if (existingItem == null)
        {
            if (vehiclePrefab == null)
                vehiclePrefab = Resources.Load("Menu/Prefabs/VehicleListItem") as GameObject;

            obj = Object.Instantiate(vehiclePrefab);
        }

        obj.SetActive(true);

        Image icon = obj.transform.FindDeepChild<Image>("imgTitleImage");
        TextMeshProUGUI name = obj.transform.FindDeepChild<TextMeshProUGUI>("textName");
        TextMeshProUGUI licensePlate = obj.transform.FindDeepChild<TextMeshProUGUI>("textLicensePlate");
        TextMeshProUGUI year = obj.transform.FindDeepChild<TextMeshProUGUI>("textYear");
        TextMeshProUGUI kilometers = obj.transform.FindDeepChild<TextMeshProUGUI>("textKM");
        TextMeshProUGUI priceText = obj.transform.FindDeepChild<TextMeshProUGUI>("textPrice");
        TextMeshProUGUI rentPriceText = obj.transform.FindDeepChild<TextMeshProUGUI>("textRentPrice");
        TextMeshProUGUI condition = obj.transform.FindDeepChild<TextMeshProUGUI>("textCondition");
        Button button = obj.GetComponent<Button>();

        eGfx.SetImage(icon, v.m_xVehicle.Icon);
        icon.color = v.m_bLockedOnTask == true ? eGfx.Color((uint)0x80808080) : Color.white;

        // Reused rows still carry their old listeners, so these are cleared to leave a single
        // handler. The handler reads m_axVehicle[iIndex] at click time, so after a re-sort it acts
        // on whichever vehicle then sits at that position.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            OnItemClicked(m_axVehicle[iIndex], listItemObj, iIndex);
            });

        name.text = LocalizationManager.L(v.TaskType);
        licensePlate.text = v.m_sLicensePlate.Trim();
        year.text = v.m_iYear.ToString();
        kilometers.text = eMath.Num((int)v.m_fKm) + "km";
        priceText.text = eMath.NumToCurrency((int)v.m_fPrice);
        rentPriceText.text = eMath.NumToCurrency((int)v.m_fRentPrice);
        condition.text = TVehicle.GetConditionString(v.m_fCondition);

        SetItemState(obj, EListItemState.Normal, iIndex);

        return obj;
    }

    public override void SetItemState(GameObject xItem, EListItemState eState, int iIndex)
    {
        Image background = xItem.transform.FindDeepChild<Image>("imgBackground");

        // Selected rows take a colour that depends on list focus. Other rows alternate by index
        // parity: index 3 is light grey and index 4 is white.
        if (eState == EListItemState.Selected)
            background.color = eGfx.Color(m_xList.HasInputFocus() ? (uint)0x77A5C8FF : (uint)0x5585A8FF);
        else if ((iIndex & 1) > 0)
            background.color = new Color(0.8f, 0.8f, 0.8f);
        else
            background.color = Color.white;
    }

    static GameObject vehiclePrefab = null;

    private List<TVehicle> m_axOriginalVehicle;
    private List<TVehicle> m_axVehicle;

    private int m_iSort = -1;
    private EventVehicleSelectionChanged OnSelectionChanged;
}
