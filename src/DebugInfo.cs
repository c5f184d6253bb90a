/*
 * Keeps one debug text and writes it to the Unity console when the text changes while shown, and
 * each time the display is toggled on.
 */
using UnityEngine;

/// <summary>
/// Debug overlay text, shown (logged) while toggled on.
/// </summary>
public static class DebugInfo
{
	private static string m_sText = string.Empty;
	private static bool m_bVisible = false;

	//----------------------------------------------------------
	public static void Set(string sText)
	{
		// An unchanged text logs nothing, so repeated identical calls do not flood the log.
		if (sText == m_sText)
			return;

		m_sText = sText;
		if (m_bVisible)
		{
			Debug.Log(m_sText);
		}
	}

	//----------------------------------------------------------
	public static void Toggle()
	{
		m_bVisible = !m_bVisible;
		if (m_bVisible)
		{
			Debug.Log(m_sText);
		}
	}
}
