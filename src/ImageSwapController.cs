using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Sits on a menu button: when the button is selected its Objects are shown and Sprite is put on
/// Target, and the Objects of the other controllers beside it are hidden.
/// </summary>
public class ImageSwapController : MonoBehaviour
{
	public Image Target;
	public Sprite Sprite;
	public GameObject[] Objects = new GameObject[0];

	//----------------------------------------------------------
	/// <summary>
	/// Without bInstant the shown objects fade in.
	/// </summary>
	public void Activate(bool bInstant)
	{
		ImageSwapController[] axController = transform.parent != null ? transform.parent.GetComponentsInChildren<ImageSwapController>(true) : new ImageSwapController[] { this };
		foreach (ImageSwapController xController in axController)
		{
			if (xController == this)
				continue;

			foreach (GameObject xObject in xController.Objects)
			{
				if (xObject != null && !System.Array.Exists(Objects, x => x == xObject))
					xObject.SetActive(false);
			}
		}

		if (Target != null && Sprite != null)
		{
			Target.sprite = Sprite;
		}

		foreach (GameObject xObject in Objects)
		{
			if (xObject == null)
				continue;

			xObject.SetActive(true);
			if (!bInstant)
			{
				UITransitionManager.AddTransition(xObject, EUITransitionType.SlideIn, 0f, 0f, 0.25f);
			}
		}
	}
}
