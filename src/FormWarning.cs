/*
 * Shows a titled message banner that slides in, displays one of six icons (three message types,
 * each with a Game and a Menu variant) and slides out after ShowTime seconds or on a close click.
 * Show works out the variant from MainGameMenu and passes it to _Show, which callers can also use
 * directly with an explicit choice.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;


public class FormWarning : MonoBehaviour
{
	private bool m_bShown = false;
	
	
	[SerializeField] private Transform m_xAll = null;
	
	[SerializeField] private Image m_xImageInfoGame = null;
	[SerializeField] private Image m_xImageInfoMenu = null;
	[SerializeField] private Image m_xImageWarningGame = null;
	[SerializeField] private Image m_xImageWarningMenu = null;
	[SerializeField] private Image m_xImageErrorGame = null;
	[SerializeField] private Image m_xImageErrorMenu = null;
	
	[SerializeField] private TextMeshProUGUI m_xTextTitle = null;
	[SerializeField] private TextMeshProUGUI m_xTextMessage = null;
	
	/// <summary>
	/// How many seconds the banner stays up. It is counted in scaled time, so the timer stops while
	/// Time.timeScale is zero.
	/// </summary>
	public float ShowTime = 5.0f;
	private float m_fShowTime = 0.0f;
	
	public void Show(string sTitle, string sMessage, EWarningType eType = EWarningType.Info)
	{
		// bGame is true when there is no MainGameMenu or when its main menu is visible; it selects
		// the Game images.
		bool bGame = (MainGameMenu.me == null) || MainGameMenu.me.MainMenu.m_bVisible;
		_Show( sTitle, sMessage, eType, bGame);
	}
	
	public void _Show( string sTitle, string sMessage, EWarningType eType, bool bGame)
	{
		Initialize();
		
		 if( m_bShown == false || (gameObject.activeSelf == false) || UITransitionManager.me.isInTransition(gameObject)  ) 
		 {
		 	m_bShown = true;
		 	UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideIn, 0.0f, -90.0f, 0.25f);
		 }
		
		// For Info, Warning or Error exactly one of the six images ends up active. Any other enum
		// value leaves all six hidden.
		m_xImageInfoGame.gameObject.SetActive(eType == EWarningType.Info && bGame);
		m_xImageInfoMenu.gameObject.SetActive(eType == EWarningType.Info && (bGame == false));
		
		m_xImageWarningGame.gameObject.SetActive(eType == EWarningType.Warning && bGame);
		m_xImageWarningMenu.gameObject.SetActive(eType == EWarningType.Warning && (bGame == false));
		
		m_xImageErrorGame.gameObject.SetActive(eType == EWarningType.Error && bGame);
		m_xImageErrorMenu.gameObject.SetActive(eType == EWarningType.Error && (bGame == false));
		
		m_xTextMessage.text = sMessage;
		// With no message, the title gets a leading line break, which moves it down one line.
		if( (sMessage == null) || (sMessage.Length == 0) )
		{
			m_xTextTitle.text = "\n" + sTitle;
		}
		else
		{
			m_xTextTitle.text = sTitle;
		}		
		m_bShown = true;
		// Resetting the timer gives a new message the full ShowTime, even if another message was
		// already showing.
		m_fShowTime = 0.0f;
	}
	
	public void Hide()
	{
		
		if( m_bShown == true )
		{
			UITransitionManager.AddTransition(gameObject, EUITransitionType.SlideOut, 0.0f, -90.0f, 0.25f);
		}
		m_bShown = false;
	}
	
	public void OnCloseClick()
	{
		Hide();
	}
	
	private void Initialize()
	{
	}
	
	
	void Start()
	{
		Initialize();
		// The object stays active if Show ran before Start.
		if( m_bShown == false )
		{	
			gameObject.SetActive(false);
		}
	}
	
	void Update()
	{
		if( m_bShown == false )
		{
			return;
		}
		m_fShowTime += Time.deltaTime;
		if( m_fShowTime > ShowTime )
		{
			Hide();
		}
	}
}
