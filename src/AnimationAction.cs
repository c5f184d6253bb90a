/*
 * Scrubs an animation clip by hand: held keys move Value down or up at Speed per second within
 * ValueMin..ValueMax, and any change re-samples the clip at that point.
 */
using UnityEngine;

/// <summary>
/// AnimationAction.
/// </summary>
public class AnimationAction : MonoBehaviour
{
	public AnimationClip Animation0;
	public float ValueMin;
    public float ValueMax = 1.0f;
	public float Speed = 0.1f;
	public float Value;
	public float NeutralValue;
	public bool InputEnable;
	public KeyCode KeyCodeDown;
	public KeyCode KeyCodeUp;

    // Update is called once per frame
    void Update()
	{
		float fDelta = Speed * MainGame.me.Game.GetDeltaTime;
		float fOldValue = Value;

		if( Input.GetKey( KeyCodeDown ) ) Value -= fDelta;
		if( Input.GetKey( KeyCodeUp ) ) Value += fDelta;
		if( Value < ValueMin ) Value = ValueMin;
		if( Value > ValueMax ) Value = ValueMax;

		if( Value != fOldValue ) ApplyValue();
	}

	void ApplyValue()
	{
		if( Animation0 == null ) return;
		Animation xAnimation = GetComponent<Animation>();
		if( xAnimation == null ) return;
		// Value is a fraction of the clip length, so 0.5 on a 2 s clip shows the pose at 1 s;
		// speed 0 then holds that frame instead of playing on.
		xAnimation[Animation0.name].time = Value * Animation0.length;
		xAnimation[Animation0.name].speed = 0.0f;
		xAnimation.Play( Animation0.name );
	}
}
