// The console start's host: registers the scenes' builders, loads the first scene, runs the frame
// loop at a fixed step and carries out input lines (frames, click, hold, press, key, show, quit).
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using TMPro;

public class ConsoleHost
{
	public const string MENU_SCENE = "Menu";

	TextWriter m_xOut;
	public bool Quit = false;

	public ConsoleHost(TextWriter xOut)
	{
		m_xOut = xOut;
	}

	public void Boot()
	{
		SceneManager.RegisterScene(MENU_SCENE, MenuSceneBuilder.BuildMenu);
		SceneManager.RegisterScene("Globals", MenuSceneBuilder.BuildGlobals);
		SceneManager.RegisterScene("MainScene", MainSceneBuilder.Build);
		SceneManager.LoadScene(MENU_SCENE);
		Frames(1);
	}

	public void Frames(int iCount)
	{
		for (int i = 0; i < iCount && !Quit; i++)
		{
			Host.Frame();
			Quit = Host.QuitRequested;
		}
	}

	public void Execute(string sLine)
	{
		sLine = sLine.Trim();
		if (sLine.Length == 0 || sLine.StartsWith("#"))
			return;
		int iSpace = sLine.IndexOf(' ');
		string sCommand = iSpace < 0 ? sLine : sLine.Substring(0, iSpace);
		string sArg = iSpace < 0 ? "" : sLine.Substring(iSpace + 1).Trim();
		switch (sCommand)
		{
			case "frames":
				int iCount;
				Frames(int.TryParse(sArg, out iCount) ? Math.Max(1, iCount) : 1);
				break;
			case "click":
				if (!Click(sArg))
					m_xOut.WriteLine("no active button " + sArg);
				Frames(1);
				break;
			case "hold":
				string[] asHold = sArg.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				int iHold = 1;
				if (asHold.Length > 1) int.TryParse(asHold[1], out iHold);
				if (asHold.Length == 0 || !Hold(asHold[0], Math.Max(1, iHold)))
					m_xOut.WriteLine("no active button " + sArg);
				Frames(1);
				break;
			case "press":
				Rewired.Player xPlayer = Rewired.ReInput.players.GetPlayer(0);
				xPlayer.SetButton(sArg, true);
				Frames(1);
				xPlayer.SetButton(sArg, false);
				Frames(1);
				break;
			case "key":
				List<KeyCode> axKeys = new List<KeyCode>();
				foreach (string sKey in sArg.Split('+'))
				{
					KeyCode eKey;
					if (Enum.TryParse(sKey.Trim(), true, out eKey))
						axKeys.Add(eKey);
					else
						m_xOut.WriteLine("unknown key " + sKey);
				}
				foreach (KeyCode eKey in axKeys) Input.SetKey(eKey, true);
				Frames(1);
				foreach (KeyCode eKey in axKeys) Input.SetKey(eKey, false);
				Frames(1);
				break;
			case "show":
				Show();
				Frames(1);
				break;
			case "quit":
				Quit = true;
				break;
			default:
				m_xOut.WriteLine("unknown command " + sCommand);
				Frames(1);
				break;
		}
	}

	/// <summary>The active, interactable button of that name is pressed by the pointer, held for iFrames frames and released.</summary>
	public bool Hold(string sName, int iFrames)
	{
		Button xButton = FindButton(sName);
		if (xButton == null)
			return false;
		PointerEventData xData = new PointerEventData(EventSystem.current);
		xButton.Select();
		ExecuteEvents.Execute(xButton.gameObject, xData, ExecuteEvents.pointerDownHandler);
		Frames(iFrames);
		ExecuteEvents.Execute(xButton.gameObject, xData, ExecuteEvents.pointerUpHandler);
		return true;
	}

	/// <summary>The active, interactable button of that name is selected and clicked, as the pointer would.</summary>
	public bool Click(string sName)
	{
		Button xButton = FindButton(sName);
		if (xButton == null)
			return false;
		xButton.Select();
		xButton.onClick.Invoke();
		return true;
	}

	Button FindButton(string sName)
	{
		foreach (Button xButton in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			if (xButton.gameObject.name == sName && xButton.gameObject.activeInHierarchy && xButton.interactable)
				return xButton;
		}
		return null;
	}

	/// <summary>Prints the active forms, the active interactable buttons and each active text's object name and text.</summary>
	public void Show()
	{
		foreach (MonoBehaviour xForm in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
		{
			string sType = xForm.GetType().Name;
			if (sType.StartsWith("Form") || sType == "MenuPage")
				m_xOut.WriteLine("[" + sType + "] " + xForm.gameObject.name);
		}
		foreach (Button xButton in UnityEngine.Object.FindObjectsOfType<Button>())
		{
			// A menu button is greyed out by its image swap, not by the Button.
			ButtonImageSwap xSwap = xButton.GetComponent<ButtonImageSwap>();
			if (xButton.interactable && (xSwap == null || xSwap.Enabled))
				m_xOut.WriteLine("[Button] " + xButton.gameObject.name);
		}
		foreach (TMP_Text xText in UnityEngine.Object.FindObjectsOfType<TMP_Text>())
		{
			if (!string.IsNullOrEmpty(xText.text))
				m_xOut.WriteLine("  " + xText.gameObject.name + ": " + xText.text.Replace("\n", " / "));
		}
	}
}
