/*
 * Shows one Tutorial in a popup: its title, description, and either an arrow or one or two
 * buttons, and passes the player's answer back to that tutorial. Show stores the tutorial. Before
 * Start has run, Show only activates the object and sets the shown flag, and Start later applies
 * the content, sets the animator trigger named after the form position, and slides the panel in.
 * After that, Show and OnEnable refresh the content whenever the object is active. SetContent
 * takes input focus only for button layouts, and Hide releases it.
 */
using UnityEngine;
using TMPro;
using Rewired;
using UnityEngine.UI;

[RequireComponent(typeof(Animator))]
public class FormTutorial : MonoBehaviourInputFocus
{
	[SerializeField]
	private TextMeshProUGUI tutorialTopic;

	[SerializeField]
	private TextMeshProUGUI description;

	[SerializeField]
	private GameObject dimmerBlock;

	[SerializeField]
	private GameObject arrowLeft;

	[SerializeField]
	private GameObject arrowRight;

	[SerializeField]
	private GameObject buttonBarBG;

	[SerializeField]
	private Button okButton;

	[SerializeField]
	private Button yesButton;

	[SerializeField]
	private Button noButton;

	private Animator animator;

	private bool m_bInitialized;

	private bool m_bShown;

	private Tutorial currentTutorial;

	public override bool OnCanSetFocus()
	{
		return m_bShown;
	}

	public override void OnSetFocus(bool bFocus)
	{
	}

	/// <summary>
	/// Every listed action is consumed, so while this form has focus Up, Down and Back reach
	/// nothing else. Left and Right only move between yes and no, so with okButton active they do
	/// nothing.
	/// </summary>
	public override bool OnInputAction(EInputAction eAction)
	{
		if (base.OnInputAction(eAction))
		{
			return true;
		}
		switch (eAction)
		{
		case EInputAction.Up:
			return true;
		case EInputAction.Down:
			return true;
		case EInputAction.Left:
			if (m_xActiveButton == noButton)
			{
				m_xActiveButton = yesButton;
				yesButton.Select();
			}
			return true;
		case EInputAction.Right:
			if (m_xActiveButton == yesButton)
			{
				m_xActiveButton = noButton;
				noButton.Select();
			}
			return true;
		case EInputAction.Accept:
			// Unity's bool conversion is false both for null and for a destroyed button, so Accept
			// does nothing in the no-button layout.
			if ((bool)m_xActiveButton)
			{
				m_xActiveButton.onClick.Invoke();
			}
			return true;
		case EInputAction.Back:
			return true;
		default:
			return false;
		}
	}

	public bool isShown()
	{
		return m_bShown;
	}

	public bool isShowing(Tutorial tutorial)
	{
		if (m_bShown)
		{
			return currentTutorial == tutorial;
		}
		return false;
	}

	public void Show(Tutorial tutorial)
	{
		currentTutorial = tutorial;
		// The animator is only fetched in Start, so the content and trigger are left for Start to
		// apply.
		if (!m_bInitialized)
		{
			base.gameObject.SetActive(true);
			m_bShown = true;
			return;
		}
		// On an inactive object the content is skipped here; OnEnable applies it from
		// currentTutorial when the object is next enabled.
		if (base.gameObject.activeSelf)
		{
			SetContent(tutorial);
			animator.SetTrigger(tutorial.GetFormPosition().ToString());
		}
		// Slide-in restarts only when the panel is hidden, inactive or mid-transition; a panel
		// already on screen just swaps its content without animating.
		if (!m_bShown || !base.gameObject.activeSelf || UITransitionManager.me.isInTransition(base.gameObject))
		{
			m_bShown = true;
			UITransitionManager.AddTransition(base.gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
		}
	}

	private void SetContent(Tutorial tutorial)
	{
		dimmerBlock.SetActive(tutorial.GetFormBlockInput());
		// A count of 2 gives yes/no with yes preselected, and 1 gives ok. Any other count (0, or
		// 3) hides all buttons and shows the left or right arrow according to GetArrowPosition.
		switch (tutorial.GetFormButtonCount())
		{
		case 2:
			yesButton.gameObject.SetActive(true);
			noButton.gameObject.SetActive(true);
			okButton.gameObject.SetActive(false);
			buttonBarBG.SetActive(true);
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);
			m_xActiveButton = yesButton;
			TInput.SetFocus(this);
			break;
		case 1:
			yesButton.gameObject.SetActive(false);
			noButton.gameObject.SetActive(false);
			okButton.gameObject.SetActive(true);
			buttonBarBG.SetActive(true);
			arrowLeft.SetActive(false);
			arrowRight.SetActive(false);
			m_xActiveButton = okButton;
			TInput.SetFocus(this);
			break;
		default:
			yesButton.gameObject.SetActive(false);
			noButton.gameObject.SetActive(false);
			okButton.gameObject.SetActive(false);
			buttonBarBG.SetActive(false);
			arrowLeft.SetActive(tutorial.GetArrowPosition() == ETutorialArrowPosition.Left);
			arrowRight.SetActive(tutorial.GetArrowPosition() == ETutorialArrowPosition.Right);
			m_xActiveButton = null;
			// Focus taken by a button layout shown before is given back: no button is left to take input.
			if (TInput.m_xFocusManager.m_axStack.Contains(this))
			{
				TInput.ReleaseFocus(this);
			}
			break;
		}
		tutorialTopic.text = tutorial.GetFormTitle();
		description.text = tutorial.GetFormDescription();
	}

	/// <summary>
	/// Focus is released only if some button is visible, which matches SetContent taking focus only
	/// in the one- and two-button layouts. The flag and tutorial are cleared even when the form is
	/// already hidden.
	/// </summary>
	public void Hide()
	{
		if (m_bShown)
		{
			if (currentTutorial != null)
			{
				currentTutorial.OnFormHide();
			}
			UITransitionManager.AddTransition(base.gameObject, EUITransitionType.SlideOut, 0f, 0f, 0.25f);
			if (yesButton.gameObject.activeSelf || noButton.gameObject.activeSelf || okButton.gameObject.activeSelf)
			{
				TInput.ReleaseFocus(this);
			}
		}
		m_bShown = false;
		currentTutorial = null;
	}

	/// <summary>
	/// The tutorial's button callback runs before Hide, so it sees OnFormOkButton first and then
	/// OnFormHide.
	/// </summary>
	public void OnOk()
	{
		MainMusic.Play(ESoundEffect.MenuClick);
		if (currentTutorial != null)
		{
			currentTutorial.OnFormOkButton();
		}
		Hide();
	}

	public void OnYes()
	{
		MainMusic.Play(ESoundEffect.MenuClick);
		if (currentTutorial != null)
		{
			currentTutorial.OnFormYesButton();
		}
		Hide();
	}

	public void OnNo()
	{
		MainMusic.Play(ESoundEffect.MenuClick);
		if (currentTutorial != null)
		{
			currentTutorial.OnFormNoButton();
		}
		Hide();
	}

	/// <summary>
	/// Runs once. It applies any Show call made before initialization, or else deactivates the
	/// object so the form starts hidden.
	/// </summary>
	private void Start()
	{
		m_bInitialized = true;
		animator = GetComponent<Animator>();
		if (m_bShown)
		{
			if (currentTutorial != null)
			{
				SetContent(currentTutorial);
				animator.SetTrigger(currentTutorial.GetFormPosition().ToString());
			}
			UITransitionManager.AddTransition(base.gameObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
		}
		else
		{
			base.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Skipped on the first enable before Start, when animator is still null.
	/// </summary>
	private void OnEnable()
	{
		if (m_bInitialized && currentTutorial != null)
		{
			SetContent(currentTutorial);
			animator.SetTrigger(currentTutorial.GetFormPosition().ToString());
		}
	}
}
