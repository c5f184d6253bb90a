using UnityEngine;
using TMPro;

/// <summary>
/// Short banner ("Start new day", "Flight completed", "New level") on the HUD that removes
/// itself after a few seconds.
/// </summary>
public class FormAnimatedMessage : MonoBehaviour
{
	public const float DURATION = 3f;

	private float m_fTime = 0f;

	//----------------------------------------------------------
	public static FormAnimatedMessage Create(string sText)
	{
		GameObject xObject = new GameObject("FormAnimatedMessage");
		if (Main.me != null && Main.me.HUD != null)
		{
			xObject.transform.SetParent(Main.me.HUD);
		}

		xObject.AddComponent<TextMeshProUGUI>().text = sText;
		Debug.Log(sText);
		MainMusic.Play(ESoundEffect.AnimatedMessage);

		return xObject.AddComponent<FormAnimatedMessage>();
	}

	//----------------------------------------------------------
	void Update()
	{
		m_fTime += Time.deltaTime;
		if (m_fTime >= DURATION)
		{
			Destroy(gameObject);
		}
	}
}
