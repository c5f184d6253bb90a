/*
 * Shared popup for tooltips, reached through the static me that Start assigns; the static calls do
 * nothing until then. A ToolTip passes itself to Set on hover. The manager then stores it as the
 * client, fills the ToolTipItem text, sizes it to the text and places it under the element. Reset
 * clears the client and hides the item. The help-icon text is localized and falls back to
 * "Confirm" when empty.
 */
using TMPro;
using UnityEngine;

public class ToolTipManager : MonoBehaviour
{
    public static ToolTipManager me = null;
    public ToolTipObject ToolTipItem = null;
    public TextMeshProUGUI helpIconText = null;
    [HideInInspector]
    public ToolTip toolTipClient = null;
    public Vector2 DisplayOffset = new Vector2(-40.0f, 30.0f);
    [HideInInspector]
    public string m_sText = string.Empty;
    public float WindowTextWidthDiff = 55.0f;

    public static void Set(ToolTip buttonRequestingToolTip)
    {
        if (me == null)
            return;

        me._Set(buttonRequestingToolTip);
    }

    public static void Reset()
    {
        if (me == null)
            return;

        me._Reset();
    }

    public static void SetHelpIconText(string text)
    {
        if (me == null)
            return;
        if (!string.IsNullOrEmpty(text))
        {
            me.helpIconText.text = LocalizationManager.L(text);
        }
        else
        {
            me.helpIconText.text = LocalizationManager.L("Confirm");
        }
    }

    public void _Set(ToolTip xTooltip)
    {
        // An empty Text is ignored, so whatever tooltip is already showing stays up.
        if (xTooltip.Text == string.Empty)
            return;

        toolTipClient = xTooltip;
        m_sText = xTooltip.Text;

        UpdateTooltip();
    }

    public void _Reset()
    {
        toolTipClient = null;
        m_sText = string.Empty;

        UpdateTooltip();
    }

    public void UpdateTooltip()
    {
        if (toolTipClient != null)
        {
            ToolTipItem.Set(toolTipClient.Text);

            // Width is the text's preferred width plus padding; for example, 200 + 55 gives 255.
            int width = (int) (ToolTipItem.GetTextWidth() + WindowTextWidthDiff);

            RectTransform myRT = ToolTipItem.gameObject.GetComponent<RectTransform>();

            RectTransform buttonRT = toolTipClient.gameObject.GetComponent<RectTransform>();

            // getting the button position in world coordinates
            Vector3[] v = new Vector3[4];
            buttonRT.GetWorldCorners(v);
            // For example, corners with x of 100, 100, 300 and 300 give a centre of 200. If the
            // lowest corner y is 50, the default offset (-40, 30) passes position (160, 80) to
            // eGfx.SetGlobalRectSize.
            float nMid = (v[0].x + v[1].x + v[2].x + v[3].x) / 4.0f;

            float nLowest = 999999f;
            for(int i = 0; i<v.Length; i++)
            {
                if (v[i].y < nLowest)
                    nLowest = v[i].y;
            }

            eGfx.SetGlobalRectSize(ToolTipItem.gameObject, nMid + DisplayOffset.x, nLowest + DisplayOffset.y, width, myRT.sizeDelta.y);
        }

        // The item is hidden whenever there is no client, which is how _Reset hides the popup.
        ToolTipItem.gameObject.SetActive(toolTipClient != null);

    }

    private void Start()
    {
        // Set, Reset and SetHelpIconText calls made before this line are dropped.
        me = this;

        if (ToolTipItem != null)
        {
            ToolTipItem.gameObject.SetActive(false);
        }

        SetHelpIconText(string.Empty);
    }
}
