/*
 * Delegate types for dialog callbacks that pass one bool, bOK, as their result.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

// Events
public delegate void EventQueryResult(bool bOK);
public delegate void EventVideoSettingsResult(bool bOK);
