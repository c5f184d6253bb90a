/*
 * Drives one vehicle part from a single Value, clamped to ValueMin..ValueMax and applied either as
 * a local rotation about one axis or as an offset from a stored rest position. In Update, Value
 * moves at Speed per second toward NeutralValue after Reset, toward an AI target after AIControl,
 * or otherwise follows UI buttons or an input axis; a SourceModifier, when set, supplies the
 * starting value each frame. LoadData and GetSaveData carry the pose and all motion state, and the
 * loaded flag keeps Start from overwriting a restored rest position.
 */
using UnityEngine;

/// <summary>
/// SkeletonModifier.
/// </summary>
[ExecuteInEditMode]
public class SkeletonModifier : VehicleSwitch
{
	public ESkeletonModifierType Modifier;
	public float ValueMin;
    public float ValueMax = 45.0f;
	public float Speed = 10.0f;
	public float Value;
	public float NeutralValue;
	/// <summary>
	/// Rest local position that the Move modifiers offset from; set in Start or restored by
	/// LoadData.
	/// </summary>
	private Vector3 m_vPosition;
	private bool m_bChanged;
	/// <summary>
	/// Set by Reset and cleared in Update once Value reaches NeutralValue; other modifiers check it
	/// on their SourceModifier so they keep updating while the source returns.
	/// </summary>
	private bool m_bMovingIntoNeutral;
	private bool m_bAIControl;
	private float m_fAIValue;
	public bool Invert;
	public bool InputEnable;
	private bool m_bUIPressed;
	private bool m_bUIDown;
    public SkeletonModifier SourceModifier;
    public float SourceModifierFactor = 1.0f;

    bool loaded = false;

    public override void Reset()
	{
		// A slaved modifier ignores Reset, because its Value is recopied from the source each
		// update.
		if( SourceModifier != null ) return;
		m_bMovingIntoNeutral = true;
	}

	public override float GetValue()
	{
		return Value;
	}

    public override bool isInNeutral()
    {
        // Slaved modifiers always count as neutral; otherwise the 0.001 tolerance avoids an exact
        // float comparison.
        if (SourceModifier != null) return true;
        return Mathf.Abs(Value - NeutralValue) < 0.001f;
    }

	public override void AIControl( bool bControl, float fValue )
	{
		// Update steps toward fValue at Speed and clears m_bAIControl by itself once the target is
		// reached.
		m_bAIControl = bControl;
		m_fAIValue = fValue;
	}

	public override void UIControl( bool bUIPressed, bool bDown )
	{
		m_bUIPressed = bUIPressed;
		m_bUIDown = bDown;
		Debug.Log( "action=" + bUIPressed );
	}

	// Use this for initialization
	void Start()
	{
        // Skipped after LoadData so that the saved rest position is kept.
        if (!loaded) m_vPosition = transform.localPosition; 
	}

	public void SetValue( float fValue )
	{
		// m_bChanged makes the next Update apply the value even when it equals the old one or the
		// switchboard is disabled.
		Value = fValue; m_bChanged = true;
	}

	// Update is called once per frame
	void Update()
	{
		// With no vehicle or a disabled switchboard, only a pending SetValue is applied, unless
		// neutral, AI or source motion is under way, which continues below.
		if( m_xVehicle == null || !m_xVehicle.m_xGameVehicle.m_bEnableSwitchBoard )
		{
			if( !m_bMovingIntoNeutral && !m_bAIControl && ( SourceModifier == null || !SourceModifier.m_bMovingIntoNeutral ) )
			{
				if( m_bChanged )
				{
					m_bChanged = false;
					ApplyValue();
				}
				return;
			}
		}
		// Player input moves only the active vehicle's parts; neutral, AI and source motion still runs
		// for others.
		if( !m_bMovingIntoNeutral && !m_bAIControl && m_xVehicle != Vehicle.m_xActiveVehicle && ( SourceModifier == null || !SourceModifier.m_bMovingIntoNeutral ) ) return;

		// Step for this frame: Speed 10 at 0.02 s per frame moves Value by 0.2 degrees or units.
		float fDelta = Speed * MainGame.me.Game.GetDeltaTime;
		float fOldValue = Value;

        // A slaved modifier starts from its source scaled by the factor, so source 30 with factor
        // 0.5 gives 15, before the steps and clamping below.
        if (SourceModifier != null) Value = SourceModifier.Value * SourceModifierFactor;
		if( m_bMovingIntoNeutral )
		{
			// Steps toward NeutralValue and snaps to it on overshoot, clearing the flag: Value
			// 0.15, neutral 0 and a step of 0.2 land on 0, not -0.05.
			if( Value <= NeutralValue )
			{
				Value += Mathf.Abs( fDelta );
				if( Value >= NeutralValue )
				{
					m_bMovingIntoNeutral = false;
					Value = NeutralValue;
				}
			}
			if( Value > NeutralValue )
			{
				Value -= Mathf.Abs( fDelta );
				if( Value <= NeutralValue )
				{
					m_bMovingIntoNeutral = false;
					Value = NeutralValue;
				}
			}
		}
		else
		if( m_bAIControl )
		{
			// The same stepping toward the AI target; input takes over only after the target is
			// reached.
			if( Value <= m_fAIValue )
			{
				Value += Mathf.Abs( fDelta );
				if( Value >= m_fAIValue )
				{
					m_bAIControl = false;
					Value = m_fAIValue;
				}
			}
			if( Value > m_fAIValue )
			{
				Value -= Mathf.Abs( fDelta );
				if( Value <= m_fAIValue )
				{
					m_bAIControl = false;
					Value = m_fAIValue;
				}
			}
		}
		else
		{
			// The vertical and horizontal choices of one operation read the same axis;
			// vehicleOperation also picks the switch-enable flag that gates the input.
			string tInputAxis = string.Empty;
			int vehicleOperation = 0;
			switch( ActionInput )
			{
				case ESwitchActionInput.Operation0Vertical:
					vehicleOperation = 0;
					tInputAxis = "VehicleOperation0";
					break;
				case ESwitchActionInput.Operation0Horizontal:
					vehicleOperation = 0;
					tInputAxis = "VehicleOperation0";
					break;
				case ESwitchActionInput.Operation1Vertical:
					vehicleOperation = 1;
					tInputAxis = "VehicleOperation1";
					break;
				case ESwitchActionInput.Operation1Horizontal:
					vehicleOperation = 1;
					tInputAxis = "VehicleOperation1";
					break;
			}
			if( m_xVehicle.m_xGameVehicle.m_abSwitchEnable[ vehicleOperation ] )
			{
				// UI buttons override the axis: down moves Value by -fDelta and up by +fDelta,
				// both reversed when Invert is set.
				if( m_bUIPressed )
				{
					if( Invert )
					{
						Value -= fDelta * ( m_bUIDown ? -1 : 1 );
					}
					else
					{
						Value += fDelta * ( m_bUIDown ? -1 : 1 );
					}
				}
				else
				{
					if( Invert )
					{
						// The axis value scales the step, so a half-deflected axis moves at half
						// Speed.
						Value -= fDelta * TInput.GetAxis( tInputAxis );
					}
					else
					{
						Value += fDelta * TInput.GetAxis( tInputAxis );
					}
				}
			}
		}

		// Clamping applies to every path, including values copied from a source modifier.
		if( Value < ValueMin ) Value = ValueMin;
		if( Value > ValueMax ) Value = ValueMax;

		// The pose is rewritten only when Value moved or a SetValue is pending, so an idle
		// modifier leaves the transform alone.
		if( Value != fOldValue || m_bChanged ) { m_bChanged = false; ApplyValue(); }
	}

	void ApplyValue()
	{
		// Rotations replace the whole local rotation with a single-axis angle, while moves add
		// Value to m_vPosition: MoveY with rest (0,1,0) and Value 0.5 gives (0,1.5,0).
		switch( Modifier )
		{
			case ESkeletonModifierType.RotateX:
				transform.localEulerAngles = new Vector3( Value, 0.0f, 0.0f );
				break;
			case ESkeletonModifierType.RotateY:
				transform.localEulerAngles = new Vector3( 0.0f, Value, 0.0f );
				break;
			case ESkeletonModifierType.RotateZ:
				transform.localEulerAngles = new Vector3( 0.0f, 0.0f, Value );
				break;
			case ESkeletonModifierType.MoveX:
                transform.localPosition = m_vPosition + new Vector3(Value, 0.0f, 0.0f );
				break;
			case ESkeletonModifierType.MoveY:
                transform.localPosition = m_vPosition + new Vector3(0.0f, Value, 0.0f);
				break;
			case ESkeletonModifierType.MoveZ:
                transform.localPosition = m_vPosition + new Vector3(0.0f, 0.0f, Value);
                break;
		}
	}

    public override void LoadData(VehicleSwitchData vehicleSwitchData) {
        // standard data loading
        base.LoadData(vehicleSwitchData);

        // additional data loading for this switch
        if (vehicleSwitchData.data == null || !(vehicleSwitchData.data is SkeletonModifierData))
        {
            // Without SkeletonModifierData only the base data loads and loaded stays false, so
            // Start still captures the rest position.
            return;
        }
        SkeletonModifierData skeletonModifierData = (SkeletonModifierData)vehicleSwitchData.data;
        // The saved pose is set directly, since ApplyValue runs only later, when Value changes or
        // m_bChanged is set.
        transform.localPosition = new Vector3(skeletonModifierData.posX, skeletonModifierData.posY, skeletonModifierData.posZ);
        transform.localRotation = new Quaternion(skeletonModifierData.qtX, skeletonModifierData.qtY,
            skeletonModifierData.qtZ, skeletonModifierData.qtW);
        Value = skeletonModifierData.value;
        m_vPosition = new Vector3(skeletonModifierData.positionX, skeletonModifierData.positionY, skeletonModifierData.positionZ);
        m_bChanged = skeletonModifierData.changed;
        m_bMovingIntoNeutral = skeletonModifierData.movingIntoNeutral;
        m_bAIControl = skeletonModifierData.aiControl;
        m_fAIValue = skeletonModifierData.aiValue;
        m_bUIPressed = skeletonModifierData.uiPressed;
        m_bUIDown = skeletonModifierData.uiDown;

        loaded = true;
    }

    public override VehicleSwitchData GetSaveData()
    {
        // Modifier state is stored in the base record's data field, the same slot that LoadData
        // checks for SkeletonModifierData.
        VehicleSwitchData vehicleSwitchData = base.GetSaveData();
        SkeletonModifierData skeletonModifierData;
        skeletonModifierData = new SkeletonModifierData();
        skeletonModifierData.version = 0;
        // Both the current pose and the rest position are stored, because Move modifiers add Value
        // to the rest position, not to the current one.
        Vector3 v = transform.localPosition;
        skeletonModifierData.posX = v.x;
        skeletonModifierData.posY = v.y;
        skeletonModifierData.posZ = v.z;
        Quaternion q = transform.localRotation;
        skeletonModifierData.qtX = q.x;
        skeletonModifierData.qtY = q.y;
        skeletonModifierData.qtZ = q.z;
        skeletonModifierData.qtW = q.w;
        skeletonModifierData.value = Value;
        skeletonModifierData.positionX = m_vPosition.x;
        skeletonModifierData.positionY = m_vPosition.y;
        skeletonModifierData.positionZ = m_vPosition.z;
        skeletonModifierData.changed = m_bChanged;
        skeletonModifierData.movingIntoNeutral = m_bMovingIntoNeutral;
        skeletonModifierData.aiControl = m_bAIControl;
        skeletonModifierData.aiValue = m_fAIValue;
        skeletonModifierData.uiPressed = m_bUIPressed;
        skeletonModifierData.uiDown = m_bUIDown;
        vehicleSwitchData.data = skeletonModifierData;
        return vehicleSwitchData;
    }


}
