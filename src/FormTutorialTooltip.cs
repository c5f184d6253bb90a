/*
 * Holds a tooltip's subject and body labels, and UpdateText assigns each label only when its text
 * differs.
 */
using UnityEngine;
using TMPro;

public class FormTutorialTooltip : MonoBehaviour
{
	[SerializeField]
	private TextMeshProUGUI textSubject;

	[SerializeField]
	private TextMeshProUGUI textBody;

	public void UpdateText(string subject, string body)
	{
		if (textSubject.text != subject)
		{
			textSubject.text = subject;
		}
		if (textBody.text != body)
		{
			textBody.text = body;
		}
	}
}
