/*
 * Handles hover and selection events for a UI element. On hover, Text is shown either in the
 * element's own DisplayObject or through the shared ToolTipManager popup. On select and deselect,
 * it sets or clears the manager's help-icon text.
 */
using UnityEngine.EventSystems;
using UnityEngine;
using UnityEngine.UI;

public class ToolTip : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, ISelectHandler, IDeselectHandler
{
    [LocaVar("ToolTip.")]
    public string Text = string.Empty;
    public string HelpIconText;
    public ToolTipObject DisplayObject = null;
    [HideInInspector]
    public EToolTipColor m_eColor = EToolTipColor.Default;
    private bool selected;

    /// <summary>
    /// The colour is stored only when a DisplayObject exists, because only that path passes
    /// m_eColor on. The manager path ignores colour.
    /// </summary>
    public void SetColor(EToolTipColor eColor = EToolTipColor.Default)
    {
        if (DisplayObject == null)
            return;

        m_eColor = eColor;
    }

    public void OnPointerEnter(PointerEventData eventData)
    {                
        if(DisplayObject!=null)
        {
            DisplayObject.Set(Text, m_eColor);
        }
        else
        {
            ToolTipManager.Set(this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {        
        if (DisplayObject != null)
        {
            DisplayObject.Set(string.Empty);
        }
        else
        {
            ToolTipManager.Reset();
        }
    }

    public void OnSelect(BaseEventData eventData)
    {
        selected = true;
        // The help text changes only when this element sits under the currently active input focus
        // object. HelpIconText is preferred, and Text is the fallback.
        if(TInput.m_xFocusManager.m_xActiveInputFocus != null && this.transform.IsChildOf(TInput.m_xFocusManager.m_xActiveInputFocus.transform))
        {
            if(!string.IsNullOrEmpty(HelpIconText))
            {
                ToolTipManager.SetHelpIconText(HelpIconText);
            }
            else
            {
                ToolTipManager.SetHelpIconText(Text);
            }
            
        }
    }

    public void OnDeselect(BaseEventData eventData)
    {
        selected = false;
        if(TInput.m_xFocusManager.m_xActiveInputFocus != null && this.transform.IsChildOf(TInput.m_xFocusManager.m_xActiveInputFocus.transform))
        {
            ToolTipManager.SetHelpIconText(string.Empty);
        }
    }

    /// <summary>
    /// Clears the help text set in OnSelect when the element is disabled while still selected. Null
    /// event data is safe here because OnDeselect never reads it.
    /// </summary>
    private void OnDisable()
    {
        if (selected)
            OnDeselect(null);
    }

}
