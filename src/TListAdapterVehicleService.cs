/*
 * Lists the vehicles parked at a service building or, when bService is false, at a gas station.
 * Membership is found by searching the parking space's object and its ancestors for a Service or
 * GasStation component. The list is rebuilt from the vehicle manager's full list on construction
 * and on each Refresh. Clicking a row opens the vehicle properties form and, when the vehicle is
 * parked at a service, activates that service on the vehicle's transform.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;

public class TListAdapterVehicleService : TListAdapter
{
	/// <summary>
	/// Refresh runs here so the list is filled before the list control first asks for the count.
	/// </summary>
	public TListAdapterVehicleService(bool bService = true)
    {
        m_bService = bService;
        Refresh();
    }

    public override void Refresh()
    {
        // A new list is built every time, so earlier contents are dropped rather than merged, and
        // vehicles keep the manager's order.
        m_axVehicle = new List<TVehicle>();

        foreach (TVehicle v in VehicleManager.me.m_axVehicle)
        {
            // Shop vehicles and vehicles with no parking space can belong to neither kind of place.
            if (v.m_eStatus == EVehicleStatus.Shop || v.m_xParkingSpace == null)
                continue;

            if (m_bService)
            {
                // GetComponentInParent also checks the parking space's own object, so a component
                // placed on the space itself counts.
                Service s = v.m_xParkingSpace.gameObject.GetComponentInParent<Service>();
                if (s != null)
                    m_axVehicle.Add(v);
            }
            else
            {
                GasStation g = v.m_xParkingSpace.gameObject.GetComponentInParent<GasStation>();
                if (g != null)
                    m_axVehicle.Add(v);
            }
        }
    }

    public override int GetItemCount()
    {
        return m_axVehicle.Count;
    }

    public override int GetItemHeight(int iIndex)
    {
        return 96;
    }

    public override void ClickItem(int iIndex)
    {
        if (iIndex < 0 || iIndex >= m_axVehicle.Count)
            return;

        TVehicle v = m_axVehicle[iIndex];
        OnItemClicked(v, null, iIndex);
    }

    /// <summary>
    /// There is no callback and no tutorial check here, so the properties form always opens. Only a
    /// Service ancestor is activated, never a gas station. Status and parking space are checked
    /// again because they may have changed since Refresh.
    /// </summary>
    private void OnItemClicked(TVehicle xVehicle, GameObject xItem, int iIndex)
    {
        m_xList.ListSetActiveIndex(iIndex);

        FormManager.me.formPersonnelProperties.Hide();
        FormManager.me.formVehicleProperties.Show(xVehicle);

        if (xVehicle.m_eStatus != EVehicleStatus.Shop && xVehicle.m_xParkingSpace != null)
        {
            Service s = xVehicle.m_xParkingSpace.gameObject.GetComponentInParent<Service>();
            if (s != null)
            {
                s.Activate(xVehicle.m_xVehicle.transform);
            }
        }
    }

    public override GameObject GetItemObject(int iIndex, GameObject existingItem)
    {
        GameObject listItemObj = existingItem;
        GameObject obj = existingItem;

        TVehicle v = m_axVehicle[iIndex];

        if (existingItem == null)
        {
            // Loads the same row prefab resource as the plain vehicle list, but caches it in this
            // class's own static field.
            if (vehicleServicePrefab == null)
                vehicleServicePrefab = Resources.Load("Menu/Prefabs/VehicleListItem") as GameObject;

            obj = Object.Instantiate(vehicleServicePrefab);
        }

        obj.SetActive(true);

        Image icon = obj.transform.FindDeepChild<Image>("imgTitleImage");
        TextMeshProUGUI name = obj.transform.FindDeepChild<TextMeshProUGUI>("textName");
        TextMeshProUGUI licensePlate = obj.transform.FindDeepChild<TextMeshProUGUI>("textLicensePlate");
        TextMeshProUGUI year = obj.transform.FindDeepChild<TextMeshProUGUI>("textYear");
        TextMeshProUGUI kilometers = obj.transform.FindDeepChild<TextMeshProUGUI>("textKM");
        TextMeshProUGUI priceLabel = obj.transform.FindDeepChild<TextMeshProUGUI>("labelPrice");
        TextMeshProUGUI priceText = obj.transform.FindDeepChild<TextMeshProUGUI>("textPrice");
        TextMeshProUGUI rentPriceLabel = obj.transform.FindDeepChild<TextMeshProUGUI>("labelRentPrice");
        TextMeshProUGUI rentPriceText = obj.transform.FindDeepChild<TextMeshProUGUI>("textRentPrice");
        TextMeshProUGUI condition = obj.transform.FindDeepChild<TextMeshProUGUI>("textCondition");
        Button button = obj.GetComponent<Button>();

        eGfx.SetImage(icon, v.m_xVehicle.Icon);

        // Cleared because rows are reused. The handler looks up the vehicle by index when the
        // click happens.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            OnItemClicked(m_axVehicle[iIndex], listItemObj, iIndex);
            });

        name.text = LocalizationManager.L(v.TaskType);
        licensePlate.text = v.m_sLicensePlate.Trim();
        year.text = v.m_iYear.ToString();
        kilometers.text = eMath.Num((int)v.m_fKm) + "km";

        // Both the labels and the values for price and rent are hidden, so this list shows no
        // price fields.
        priceLabel.gameObject.SetActive(false);
        priceText.gameObject.SetActive(false);
        rentPriceLabel.gameObject.SetActive(false);
        rentPriceText.gameObject.SetActive(false);
        condition.text = TVehicle.GetConditionString(v.m_fCondition);

        SetItemState(obj, EListItemState.Normal, iIndex);

        return obj;
    }

    public override void SetItemState(GameObject xItem, EListItemState eState, int iIndex)
    {
        Image background = xItem.transform.FindDeepChild<Image>("imgBackground");

        // The selection colour here is fixed and ignores list focus. Other rows alternate by
        // parity: index 1 is light grey and index 2 is white.
        if(eState == EListItemState.Selected)
            background.color = eGfx.Color(0x77A5C8FF);
        else if ((iIndex & 1) > 0)
            background.color = new Color(0.8f, 0.8f, 0.8f);
        else
            background.color = Color.white;
    }

    static GameObject vehicleServicePrefab = null;

    private List<TVehicle> m_axVehicle;

    private bool m_bService = true;
}
