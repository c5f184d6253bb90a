/*
 * A modal query dialog that shows a title and a message with either an OK/Cancel pair or a single
 * OK button, then reports the choice through an EventQueryResult callback: true for OK, false for
 * Cancel. If Show is called before Start has run, it queues itself and activates the object, and
 * Start looks up the child references and replays it. Show slides the panel in, takes input focus,
 * and starts a coroutine that selects the default button on the next frame. Input actions go
 * through SetAction and the click handlers, which hide the dialog and release focus before calling
 * the callback.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class FormQuery : MonoBehaviourInputFocus {
	private bool						m_bShown;
	private bool						m_bInitialized;
	private Transform					m_xAll;
	private Image						m_xImageWarningGame;
	private Image						m_xImageWarningMenu;
	private Image						m_xImageErrorGame;
	private Image						m_xImageErrorMenu;
	private TextMeshProUGUI				m_xTextTitle;
	private TextMeshProUGUI				m_xTextMessage;
	private TextMeshProUGUI				m_xTextOK;
	private TextMeshProUGUI				m_xTextOK2;
	private TextMeshProUGUI				m_xTextCancel;
	private ButtonImageSwap				m_xButtonOK;
	private ButtonImageSwap				m_xButtonOK2;
	private ButtonImageSwap				m_xButtonCancel;
	/// <summary>
	/// 0 means OK is highlighted and any other value means Cancel; Left sets 0 and Right sets 1.
	/// </summary>
	private int							m_iActionOption;
	private EventQueryResult			m_xQueryResult;
	/// <summary>
	/// Holds a Show call made before Initialize; Start runs it once and then clears it.
	/// </summary>
	private Action						m_xStartAction;

	public override bool OnCanSetFocus() {
		return m_bShown;
	}

	public override void OnSetFocus(bool bFocus) {
	}

	/// <summary>
	/// Returns early when the option is unchanged, unless forced. For iAction 1, selection moves to
	/// Cancel, OK is set Normal and Cancel is set Active.
	/// </summary>
	private void SetAction(int iAction, bool bForce=false) {
		if (!bForce && m_iActionOption == iAction) {
			return;
		}

		m_iActionOption = iAction;

		EventSystem.current.SetSelectedGameObject(m_iActionOption == 0 ? m_xButtonOK.gameObject : m_xButtonCancel.gameObject);

		m_xButtonOK.SetState(m_iActionOption == 1 ? EButtonState.Normal : EButtonState.Active, false, false);
		m_xButtonCancel.SetState(m_iActionOption == 0 ? EButtonState.Normal : EButtonState.Active, false, false);
	}

	public override bool OnInputAction(EInputAction eAction) {
		if (base.OnInputAction(eAction)) {
			return true;
		}

		switch (eAction) {
			// Up and Down are consumed with no effect, so they go no further.
			case EInputAction.Up:
			case EInputAction.Down:
				return true;
			case EInputAction.Left:
				SetAction(0);
				return true;
			case EInputAction.Right:
				SetAction(1);
				return true;
			// Accept acts on whichever option is currently highlighted.
			case EInputAction.Accept:
				if (m_iActionOption == 0) {
					OnOKClick();
				}else {
					OnCancelClick();
				}
				return true;
			case EInputAction.Back:
				OnCancelClick();
				return true;
		}

		return false;
	}

	public bool isShown() {
		return m_bShown;
	}

	public void Show(string sTitle, string sMessage, string sOK, string sCancel, EventQueryResult xResult, bool bError = false, bool bGame = false) {
		if (!m_bInitialized) {
			// Captures every argument so that Start can replay the same call once the references
			// exist.
			m_xStartAction = () => {
				Show(sTitle, sMessage, sOK, sCancel, xResult, bError, bGame);
			};

			gameObject.SetActive(true);
			return;
		}

		m_xQueryResult = xResult;

		// Slide-in only starts when the dialog is hidden, inactive or mid-transition, so a
		// repeated Show while visible only updates its content.
		if (!m_bShown || !gameObject.activeSelf || UITransitionManager.me.isInTransition(gameObject)) {
			m_bShown = true;
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
			UITransitionManager.AddTransition(m_xAll.gameObject, EUITransitionType.SlideIn, 200f, 0f, 0.25f);
		}

		try {
			m_xButtonCancel.SetState(EButtonState.Normal, true, false);
			m_xButtonOK.SetState(EButtonState.Active, true, false);
			m_xButtonOK2.SetState(EButtonState.Active, true, false);
		}catch { }

		// Exactly one of the four icons is active, chosen by the two flags.
		m_xImageWarningGame.gameObject.SetActive(!bError && bGame);
		m_xImageWarningMenu.gameObject.SetActive(!bError && !bGame);
		m_xImageErrorGame.gameObject.SetActive(bError && bGame);
		m_xImageErrorMenu.gameObject.SetActive(bError && !bGame);

		// A null sCancel selects the single-button layout by showing only the parent of OK2.
		m_xTextOK.transform.parent.gameObject.SetActive(sCancel != null);
		m_xTextCancel.transform.parent.gameObject.SetActive(sCancel != null);
		m_xTextOK2.transform.parent.gameObject.SetActive(sCancel == null);
		m_xTextOK.text = sOK;
		m_xTextOK2.text = sOK;
		m_xTextCancel.text = sCancel;
		m_xTextTitle.text = sTitle;
		m_xTextMessage.text = sMessage;

		m_iActionOption = 0;

		TInput.SetFocus(this);

		StartCoroutine(PostShow(sCancel));
	}

	public void Hide() {
		if (m_bShown) {
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0f, 0f, 0.25f);
			UITransitionManager.AddTransition(m_xAll.gameObject, EUITransitionType.SlideOut, 200f, 0f, 0.25f);
		}

		m_bShown = false;

		TInput.ReleaseFocus(this);
	}

	/// <summary>
	/// Hide runs before the callback, so a callback that calls Show again finds m_bShown false and
	/// slides in anew.
	/// </summary>
	public void OnOKClick() {		
		Hide();

		if (m_xQueryResult != null) {
			m_xQueryResult(true);
		}
	}

	public void OnCancelClick() {
		Hide();

		if (m_xQueryResult != null) {
			m_xQueryResult(false);
		}
	}

	private void Initialize() {
		if (m_bInitialized) {
			return;
		}

		m_bInitialized = true;

		// Lookups go by child name; a name that is not found leaves its field unset.
		m_xAll = transform.FindDeepChild("imgAll");
		m_xImageWarningMenu = transform.FindDeepChild<Image>("imgWarningMenu");
		m_xImageWarningGame = transform.FindDeepChild<Image>("imgWarningGame");
		m_xImageErrorMenu = transform.FindDeepChild<Image>("imgErrorMenu");
		m_xImageErrorGame = transform.FindDeepChild<Image>("imgErrorGame");
		m_xTextTitle = transform.FindDeepChild<TextMeshProUGUI>("textTitle");
		m_xTextMessage = transform.FindDeepChild<TextMeshProUGUI>("textMessage");
		m_xTextOK = transform.FindDeepChild<TextMeshProUGUI>("textOK");
		m_xTextOK2 = transform.FindDeepChild<TextMeshProUGUI>("textOK2");
		m_xTextCancel = transform.FindDeepChild<TextMeshProUGUI>("textCancel");
		m_xButtonOK = transform.FindDeepChild<ButtonImageSwap>("btnOK");
		m_xButtonOK2 = transform.FindDeepChild<ButtonImageSwap>("btnOK2");
		m_xButtonCancel = transform.FindDeepChild<ButtonImageSwap>("btnCancel");
	}

	private void Start() {
		// The object stays inactive unless a queued Show is waiting.
		gameObject.SetActive(false);

		Initialize();
		
		if (m_xStartAction != null) {
			m_xStartAction();
			m_xStartAction = null;
		}else {
			gameObject.SetActive(false);
		}
	}

	private IEnumerator PostShow(string sCancel) {
		// yield return 0 resumes on the next frame, so the selection below happens after the
		// changes made in Show.
		yield return 0;

		SetAction(0, true);

		if (sCancel == null) {
			m_xButtonOK2.Select();
		}else {
			m_xButtonOK.Select();
		}
	}
}
