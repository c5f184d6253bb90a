/*
 * Asks MainGameMenu to activate the main menu whenever this object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class MainMenuMonitor : MonoBehaviour {

    void OnEnable()
    {
        MainGameMenu.me.ActivateMainMenu();
    }
}
