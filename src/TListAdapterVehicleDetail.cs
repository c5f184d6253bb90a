/*
 * Feeds a list control with detailed rows for a caller-supplied vehicle list, in the order given.
 * Each row shows the icon, a rented marker, status, the driver or service person, the current
 * task, fuel percentage, condition and a warning icon for the vehicle's incident. Rows are made
 * from a cached prefab or reused. A click selects the row's index and then either calls the
 * supplied callback or opens the vehicle properties form, advances the vehicle tutorial and
 * switches to a camera on that vehicle.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using TMPro;
using Hashtable = System.Collections.Hashtable;

public class TListAdapterVehicleDetail : TListAdapter
{
    public TListAdapterVehicleDetail(string sName, List<TVehicle> axVehicle, EventVehicleSelectionChanged OnChanged = null)
    {
        m_sName = sName;
        m_axVehicle = axVehicle;

        OnSelectionChanged = OnChanged;
    }

    public override int GetItemCount()
    {
        return m_axVehicle.Count;
    }

    public override int GetItemHeight(int iIndex)
    {
        return 96;
    }

    /// <summary>
    /// Unlike the plain vehicle list, no tutorial check blocks the click. In the fallback path the
    /// form opens first, then the tutorial step runs, then the camera switches to the vehicle's
    /// stored camera mode.
    /// </summary>
    private void OnItemClicked(TVehicle xVehicle, GameObject xItem, int iIndex)
    {
        m_xList.ListSetActiveIndex(iIndex);

        if (OnSelectionChanged != null)
            OnSelectionChanged(this, xVehicle, iIndex);
        else
        {
            FormManager.me.formPersonnelProperties.Hide();
            FormManager.me.formVehicleProperties.Show(xVehicle);
            TutorialManager.GetTutorial<VehicleTutorial>().ViewVehicleProperties();
            MainGame.me.ActivateBestVehicleCamera(xVehicle, xVehicle.m_eCameraMode);
        }
    }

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

        // Only missing rows are instantiated, from a prefab loaded on first use and shared by
        // every instance through the static field.
        if (existingItem == null)
        {
            if (vehicleDetailPrefab == null)
                vehicleDetailPrefab = Resources.Load("Menu/Prefabs/VehicleDetailListItem") as GameObject;

            obj = Object.Instantiate(vehicleDetailPrefab);
        }

        Image icon = obj.transform.FindDeepChild<Image>("imgTitleImage");
        Image rented = obj.transform.FindDeepChild<Image>("imgRented");
        TextMeshProUGUI name = obj.transform.FindDeepChild<TextMeshProUGUI>("textName");
        TextMeshProUGUI licensePlate = obj.transform.FindDeepChild<TextMeshProUGUI>("textLicensePlate");

        TextMeshProUGUI personnel = obj.transform.FindDeepChild<TextMeshProUGUI>("textPersonnel");

        TextMeshProUGUI status = obj.transform.FindDeepChild<TextMeshProUGUI>("textStatus");
        TextMeshProUGUI task = obj.transform.FindDeepChild<TextMeshProUGUI>("textTask");
        TextMeshProUGUI fuel = obj.transform.FindDeepChild<TextMeshProUGUI>("textFuel");
        TextMeshProUGUI condition = obj.transform.FindDeepChild<TextMeshProUGUI>("textCondition");

        // Every indicator is set on each fill, so a reused row never keeps a warning from the
        // vehicle it showed before.
        SetStatusIndicators(obj, v);

        Button button = obj.GetComponent<Button>();

        rented.enabled = v.m_bRented;
        eGfx.SetImage(icon, v.m_xVehicle.Icon);
        // Rent due always gets its own icon tint, overriding the task-based one. Otherwise,
        // vehicles whose task is anything other than None are tinted and idle ones are shown
        // untinted.
        if (v.m_eStatus != EVehicleStatus.RentDue)
            icon.color = v.m_xTask.m_eTask != EVehicleTask.None ? eGfx.Color((uint)0x80808080) : Color.white;
        else
            icon.color = eGfx.Color((uint)0xF15252FF);

        // Listeners are cleared because rows are reused. The handler looks up m_axVehicle[iIndex]
        // at click time rather than holding on to v.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() => {
            OnItemClicked(m_axVehicle[iIndex], listItemObj, iIndex); });

        // A parked vehicle normally shows its parking space's function. With rent due it shows its
        // status instead, as does any vehicle without a space.
        if (v.m_xParkingSpace != null && v.m_eStatus != EVehicleStatus.RentDue)
            status.text = LocalizationManager.L(v.m_xParkingSpace.Function);
        else
            status.text = LocalizationManager.L(v.m_eStatus);

        name.text = LocalizationManager.L(v.TaskType);
        licensePlate.text = v.m_sLicensePlate.Trim();

        // The driver's name takes priority over the service person's. With neither, the field is
        // cleared so a reused row drops the previous name.
        if (v.m_xPersonnelDriver != null)
            personnel.text = v.m_xPersonnelDriver.m_sName;
        else if (v.m_xPersonnelService != null)
            personnel.text = v.m_xPersonnelService.m_sName;
        else
            personnel.text = string.Empty;

        task.text = v.m_xTask.GetInfoString(true);
        // Fuel is shown as a truncated percentage of tank capacity. For example, 30 of 45 gives
        // 3000 / 45 = 66.67, shown as 66%.
        fuel.text = eMath.Num((int)(v.m_fFuel * 100.0f / v.m_xVehicle.FuelCapacity)) + "%";

        condition.text = TVehicle.GetConditionString(v.m_fCondition);

        SetItemState(obj, EListItemState.Normal, iIndex);

        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// Shows the one indicator that matches the vehicle's incident and hides the other five. An
    /// incident that matches none of the six hides all of them.
    /// </summary>
    private void SetStatusIndicators(GameObject listItemObj, TVehicle v)
    {
        Image eng = listItemObj.transform.FindDeepChild<Image>("imgStatusEng");
        Image batt = listItemObj.transform.FindDeepChild<Image>("imgStatusBatt");
        Image temp = listItemObj.transform.FindDeepChild<Image>("imgStatusTemp");
        Image oil = listItemObj.transform.FindDeepChild<Image>("imgStatusOil");
        Image brakes = listItemObj.transform.FindDeepChild<Image>("imgStatusBrakes");
        Image DPF = listItemObj.transform.FindDeepChild<Image>("imgStatusDPF");

        eng.gameObject.SetActive(v.m_eIncident == EVehicleIncident.Engine);
        batt.gameObject.SetActive(v.m_eIncident == EVehicleIncident.Battery);
        temp.gameObject.SetActive(v.m_eIncident == EVehicleIncident.CoolantTemp);
        oil.gameObject.SetActive(v.m_eIncident == EVehicleIncident.OilPressure);
        brakes.gameObject.SetActive(v.m_eIncident == EVehicleIncident.Brakes);
        DPF.gameObject.SetActive(v.m_eIncident == EVehicleIncident.DPF);
    }

    /// <summary>
    /// Selected rows take a colour that depends on list focus, and other rows alternate white and
    /// light grey by index parity.
    /// </summary>
    public override void SetItemState(GameObject xItem, EListItemState eState, int iIndex)
    {
        Image background = xItem.transform.FindDeepChild<Image>("imgBackground");

        if(eState == EListItemState.Selected)
            background.color = eGfx.Color(m_xList.HasInputFocus() ? (uint)0x77A5C8FF : (uint)0x5585A8FF);
        else if ((iIndex & 1) > 0)
            background.color = new Color(0.8f, 0.8f, 0.8f);
        else
            background.color = Color.white;
    }

    static GameObject vehicleDetailPrefab = null;

    private List<TVehicle> m_axVehicle;

    private EventVehicleSelectionChanged OnSelectionChanged;
}
