/*
 * Delegate signatures for button pointer events and menu clicks or value changes with an int tag.
 */
using UnityEngine;
using UnityEngine.UI;

using TMPro;

// Events
public delegate void EventOnPointer(ButtonImageSwap xButton, bool bDown);
public delegate void EventMenuOnClick(MenuPage xPage, ButtonImageSwap xButton);
public delegate void EventMenuOnValueChanged(MenuPage xPage, ButtonImageSwap xButton, int iTag);
