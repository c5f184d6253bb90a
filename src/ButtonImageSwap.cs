using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Menu button visuals: keeps the texture state (Normal, Active, Disabled) and can act
/// as an option picker (OptionsList shown in OptionsTarget) or carry a slider, both stepped by
/// Left/Right. Clicks come through the Button on the same object (MenuPage wires them).
/// </summary>
public class ButtonImageSwap : MonoBehaviour
{
	public ESoundEffect SoundEffectSelect = ESoundEffect.MenuSelectionChanged;

	public string[] OptionsList = new string[0];
	public TextMeshProUGUI OptionsTarget;
	public Slider m_xSlider;

	[HideInInspector] public Action OnOptionChanged;
	[HideInInspector] public EButtonTextureState m_eTextureState = EButtonTextureState.Normal;

	private EButtonState m_eState = EButtonState.Normal;
	private bool m_bEnabled = true;
	private int m_iActiveOption = 0;

	public bool Enabled
	{
		get { return m_bEnabled; }
		set { SetEnable(value); }
	}

	public int ActiveOption
	{
		get { return m_iActiveOption; }
		set { m_iActiveOption = value; }
	}

	//----------------------------------------------------------
	public void SetEnable(bool bEnable)
	{
		m_bEnabled = bEnable;
		UpdateTexture();
	}

	//----------------------------------------------------------
	/// <summary>
	/// bForce applies the state even when it is already set.
	/// </summary>
	public void SetState(EButtonState eState, bool bInstant, bool bForce = false)
	{
		if (!bForce && eState == m_eState)
			return;

		m_eState = eState;
		UpdateTexture();
	}

	//----------------------------------------------------------
	/// <summary>
	/// Selects the button in the event system and shows it active.
	/// </summary>
	public void Select()
	{
		Button xButton = GetComponent<Button>();
		if (xButton != null)
		{
			xButton.Select();
		}

		SetState(EButtonState.Active, true);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Sets the option and its label without raising OnOptionChanged.
	/// </summary>
	public void SetActiveOption(int iOption)
	{
		m_iActiveOption = iOption;
		if (OptionsTarget != null && iOption >= 0 && iOption < OptionsList.Length)
		{
			OptionsTarget.text = OptionsList[iOption].L();
		}
	}

	//----------------------------------------------------------
	public bool ActionLeft()
	{
		return Step(-1);
	}

	//----------------------------------------------------------
	public bool ActionRight()
	{
		return Step(1);
	}

	//----------------------------------------------------------
	/// <summary>
	/// A slider moves by a twentieth of its range; options cycle round. False when the button
	/// has neither or is disabled, so focus may move on.
	/// </summary>
	bool Step(int iDir)
	{
		if (!m_bEnabled)
			return false;

		if (m_xSlider != null)
		{
			m_xSlider.value = Mathf.Clamp(m_xSlider.value + iDir * m_xSlider.maxValue * 0.05f, 0f, m_xSlider.maxValue);
			return true;
		}

		if (OptionsTarget != null && OptionsList.Length > 0)
		{
			SetActiveOption((m_iActiveOption + iDir + OptionsList.Length) % OptionsList.Length);
			if (OnOptionChanged != null)
			{
				OnOptionChanged();
			}
			return true;
		}

		return false;
	}

	//----------------------------------------------------------
	void UpdateTexture()
	{
		m_eTextureState = !m_bEnabled ? EButtonTextureState.Disabled : (m_eState == EButtonState.Active ? EButtonTextureState.Active : EButtonTextureState.Normal);
	}
}
