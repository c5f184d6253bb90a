/*
 * Delegate signatures for list form events: closing, sorting, and selection or click changes that
 * pass the list, the selected vehicle, personnel or task item, and its index.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

// Events
public delegate void EventListClose();
public delegate void EventVehicleSelectionChanged(TListAdapter xList, TVehicle xVehicle, int iIndex);
public delegate void EventPersonnelSelectionChanged(TListAdapter xList, TPersonnel xPersonnel, int iIndex);
public delegate void EventListSort(FormList xList, bool bSortChange);
public delegate void EventListAdapterVehicleClicked(TFlightTask xTask, GameObject xItem, int iIndex, int iAction);
public delegate void EventListAdapterVehicleItemClicked(TFlightTask xTask, GameObject xItem, int iIndex);
