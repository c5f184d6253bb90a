/*
 * Wraps the first TextMeshProUGUI child, found in Awake, as a tooltip display. Set localizes the
 * text and picks its colour from EToolTipColor. ToolTipManager calls GetTextWidth to size its
 * window.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ToolTipObject : MonoBehaviour
{
    private TextMeshProUGUI DisplayObject;
    public Color NormalColor = Color.black;
    public Color WarningColor = Color.black;
    public Color ErrorColor = Color.black;

    public float GetTextWidth()
    {
        // With no text component, a fixed 100 is returned so callers still get a usable width.
        if (DisplayObject == null)
            return 100;

        return DisplayObject.preferredWidth;
    }

    public void Set(string sText, EToolTipColor eColor = EToolTipColor.Default)
    {
        if (DisplayObject == null)
            return;

        // Null or empty text clears the label without a localization lookup.
        if (string.IsNullOrEmpty(sText))
        {
            DisplayObject.text = string.Empty;
        }
        else
        {
            DisplayObject.text = LocalizationManager.L(sText);
        }

        // Any EToolTipColor value not listed here leaves the current colour unchanged.
        switch(eColor)
        {
            case EToolTipColor.Default:
                DisplayObject.color = NormalColor;
                break;
            case EToolTipColor.Warning:
                DisplayObject.color = WarningColor;
                break;
            case EToolTipColor.Error:
                DisplayObject.color = ErrorColor;
                break;
        }

    }
    void Awake()
    {
        if(DisplayObject == null)
            DisplayObject = GetComponentInChildren<TextMeshProUGUI>();
        if (DisplayObject != null)
            DisplayObject.text = string.Empty;
    }
}
