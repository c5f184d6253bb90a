/*
 * Slides UI RectTransforms while fading them through a CanvasGroup. UITransitionManager keeps a
 * list of TUITransition records and advances each by Time.deltaTime every frame, removing a record
 * once its Update reports done. Adding a transition for an object that is already animating ends
 * the old one, and the new one inherits its target and elapsed time. Ending always snaps the
 * object to its target with full alpha, makes it interactable, and deactivates it for SlideOut.
 */
using System.Collections.Generic;
using UnityEngine;

public class TUITransition
{
    public GameObject m_xObject;
    private bool      m_bDone           = false;
    public float      m_fTime           = 0.0f;
    public float      m_fDuration       = 1.0f;
    public Vector2    m_vPosTarget      = new Vector2();
    public Vector2    m_vPosSource      = new Vector2();
    public EUITransitionType m_eTransitionType;
    public CanvasGroup m_xCanvasGroup = null;
    private MonoBehaviourInputFocus m_xInputFocus;

    public void Initialize(GameObject xObject, EUITransitionType eType, float fDx, float fDy, float fDuration = 0.5f)
    {
        m_fTime           = 0.0f;
        m_fDuration       = fDuration;
        m_eTransitionType = eType;
        m_xObject         = xObject;
        RectTransform xRT = m_xObject.GetComponent<RectTransform>();

        // The current anchored position becomes the target, and the source is offset back by (fDx,
        // fDy). For example, at (0, 0) with fDx -128, the source is (128, 0).
        m_vPosTarget = xRT.anchoredPosition;
        m_vPosSource = m_vPosTarget - new Vector2(fDx, fDy);

        InitTransparency();

        m_xObject.SetActive(true);

        // Applies the starting state at once. SlideIn begins at the source with alpha 0, and
        // SlideOut begins at the target with alpha 1. With a zero duration, the transition ends
        // right here.
        Update(0);
    }

    public void Initialize(TUITransition xTransition, GameObject xObject, EUITransitionType eType, float fDx, float fDy, float fDuration = 0.5f)
    {
        this.Initialize(xObject,eType,fDx,fDy,fDuration);

        if (xTransition == null) return;

        // The previous transition's target is reused, so chained slides keep one resting position.
        m_vPosTarget = xTransition.m_vPosTarget;
        m_vPosSource = m_vPosTarget - new Vector2(fDx, fDy);

        // A reversal resumes from the mirrored time. For example, with equal 0.25 durations, a
        // SlideIn at 0.1 (eased 0.588) becomes a SlideOut at 0.15, which also eases to 0.588, so
        // there is no jump.
        if (xTransition.m_eTransitionType != m_eTransitionType)
        {
            m_fTime = xTransition.m_fDuration - xTransition.m_fTime;
        }
        else
        {
            m_fTime = xTransition.m_fTime;
        }
        Update(0);
    }


    public void EndTransition()
    {
        if (m_xObject == null)
            return;

        // Relies on m_xCanvasGroup having been set by InitTransparency in Initialize.
        m_xObject.SetActive(m_eTransitionType == EUITransitionType.SlideOut ? false : true);
        SetPos(m_vPosTarget);
        SetTransparency(1.0f);
        m_xCanvasGroup.interactable = true;
    }

    public bool Update(float dt)
    {
        // m_bDone makes every later call return true without touching the object.
        if (m_bDone)
            return true;

        m_fTime += dt;

        float t = 0.0f;

        if (m_fTime >= m_fDuration)
        {
            m_bDone = true;
            t = 1.0f;

            EndTransition();

            return true;
        }

        t = m_fTime / m_fDuration;

        // SlideIn eases from 0 to 1 with sin. SlideOut runs cos from 1 to 0, so the same lerp
        // carries the object from target back toward source while fading out. Other types stay
        // linear. At half time, SlideIn gives about 0.707.
        switch (m_eTransitionType)
        {
            case EUITransitionType.SlideIn:
                t = Mathf.Sin((t * Mathf.PI) / 2.0f);
                break;

            case EUITransitionType.SlideOut:
                t = Mathf.Cos((t * Mathf.PI) / 2.0f);
                break;

            default:
                break;
        }

        Vector2 vPos = (m_vPosSource + t * (m_vPosTarget - m_vPosSource));
        SetPos(vPos);
        SetTransparency(t);

        return m_bDone;
    }

    public void SetPos(Vector3 vPos)
    {
        RectTransform xRT = m_xObject.GetComponent<RectTransform>();

        xRT.anchoredPosition = new Vector2(vPos.x, vPos.y);
    }

    public void InitTransparency()
    {
        // A CanvasGroup is added when missing, and it stays non-interactable until EndTransition.
        m_xCanvasGroup = m_xObject.GetComponent<CanvasGroup>();
        m_xInputFocus = m_xObject.GetComponent<MonoBehaviourInputFocus>();
        if (m_xCanvasGroup == null)
        {
            m_xCanvasGroup = m_xObject.AddComponent<CanvasGroup>();
        }
        m_xCanvasGroup.interactable = false;
    }

    private void SetTransparency(float fValue)
    {
        if (m_xCanvasGroup == null)
        {
            return;
        }

        float fDimWhenUnfocusedValue = 1.0f;
        if(m_xInputFocus != null)
        {
            // Alpha is scaled by 0.6 when the focus component asks to dim and lacks focus; for
            // example, t 0.5 gives alpha 0.3.
            fDimWhenUnfocusedValue = (m_xInputFocus.DimWhenUnfocused == false || m_xInputFocus.HasInputFocus() == true) ? 1.0f : 0.6f;
        }
        m_xCanvasGroup.alpha = fDimWhenUnfocusedValue * fValue;
    }
}
/// ----------------------------------------------
// UI Transition Manager. Used to manage UI Transitions so that we can create
// single transitions, but handle them in a common manner. Calls can be made
// in the form of the following:
//
//      UITransitionManager.AddTransition( myObject, EUITransitionType.SlideIn, -128, 0, 0 );
//      UITransitionManager.AddTransition( myObject, EUITransitionType.SlideOut,128, 0, 1 );
/// ----------------------------------------------
public class UITransitionManager : MonoBehaviour
{
    // ---------------------------------------
    public static   UITransitionManager     me = null;
    public List<TUITransition>              m_axTransition = new List<TUITransition>();
    // ---------------------------------------

    public UITransitionManager()
    {
        // me is set in the constructor, so the most recently constructed instance receives the
        // static calls.
        me = this;
    }

    public bool isInTransition( GameObject xObject )
    {
        for( int i = 0; i < m_axTransition.Count; i++ )
        {
            TUITransition xTransition = m_axTransition[i];

            if( xTransition.m_xObject == xObject )  return true;
        }

        return false;
    }

    /// <summary>
    /// Snaps every running transition to its end state before the list is emptied.
    /// </summary>
    public void CancelTransitions()
    {
        for( int i = 0; i < m_axTransition.Count; i++ )
        {
            m_axTransition[i].EndTransition();
        }

        m_axTransition.Clear();
    }

    public static void UpdateTransitionPosition(GameObject xObject )
    {
        if (me==null) return;

        me._UpdateTransitionPosition(xObject);
    } 

    public void _UpdateTransitionPosition(GameObject xObject )
    {
        foreach (TUITransition xTransition in m_axTransition)
        {
            if (xTransition.m_xObject == xObject)
            {

                // Moves the source to the object's current rect position from eGfx.GetRect while
                // keeping the same displacement. Elapsed time is left unchanged.
                Vector2 vDelta = xTransition.m_vPosTarget - xTransition.m_vPosSource;
                xTransition.m_vPosSource = eGfx.GetRect(xObject).position;
                xTransition.m_vPosTarget = xTransition.m_vPosSource + vDelta;
            }
        }
    }

    public static void AddTransition( GameObject xObject, EUITransitionType eType, float fDx = 0f,float fDy = 0f,float fDuration = 0.25f)
    {
        if (me==null) return;

        me._AddTransition(xObject, eType, fDx, fDy, fDuration);
    }

    public void _AddTransition( GameObject xObject, EUITransitionType eType, float fDx,float fDy,float fDuration = 0.25f)
    {
        TUITransition xPrevTransition = null;

        // Check to see if we need to clear out other transitions
        // that are sharing with the same object.
        for( int i = 0; i < m_axTransition.Count; i++ )
        {
            TUITransition xTransition = m_axTransition[i];

            if( xTransition.m_xObject == xObject )
            {
                xPrevTransition = xTransition;
                xTransition.EndTransition();
                // i-- keeps the loop on the element that slid into this index. When several
                // records match, the last one becomes xPrevTransition.
                m_axTransition.RemoveAt(i--);
            }
        }

        TUITransition xNewTransition = new TUITransition();
        xNewTransition.Initialize(xPrevTransition,xObject,eType,fDx,fDy,fDuration);
        m_axTransition.Add( xNewTransition );
    }

    void Update()
    {
        float fDt = Time.deltaTime;

        for( int i = 0; i < m_axTransition.Count; i++ )
        {
            if( m_axTransition[i].Update(fDt) )
            {
                // Finished transitions are removed in place, and i-- keeps the next one from being
                // skipped.
                m_axTransition.RemoveAt(i--);
            }
        }
    }
};
