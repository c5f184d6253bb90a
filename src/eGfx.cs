using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Colour, image and rect helpers.
/// </summary>
public static class eGfx
{
	//----------------------------------------------------------
	/// <summary>
	/// Colour from 0xRRGGBBAA.
	/// </summary>
	public static Color Color(long iRGBA)
	{
		return new Color(((iRGBA >> 24) & 0xFF) / 255f, ((iRGBA >> 16) & 0xFF) / 255f, ((iRGBA >> 8) & 0xFF) / 255f, (iRGBA & 0xFF) / 255f);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Shows the whole texture on the image; a null texture clears it.
	/// </summary>
	public static void SetImage(Image xImage, Texture2D xTexture)
	{
		xImage.sprite = xTexture != null ? Sprite.Create(xTexture, new Rect(0, 0, xTexture.width, xTexture.height), new Vector2(0.5f, 0.5f)) : null;
	}

	//----------------------------------------------------------
	/// <summary>
	/// Loads a texture from Resources onto the image; a missing one leaves the image as it is.
	/// </summary>
	public static void LoadImage(Image xImage, string sResourcePath)
	{
		Texture2D xTexture = Resources.Load<Texture2D>(sResourcePath);
		if (xTexture != null)
		{
			SetImage(xImage, xTexture);
		}
	}

	//----------------------------------------------------------
	/// <summary>
	/// Anchored position and size of the object's RectTransform.
	/// </summary>
	public static Rect GetRect(GameObject xObject)
	{
		RectTransform xRT = xObject.GetComponent<RectTransform>();
		return new Rect(xRT.anchoredPosition.x, xRT.anchoredPosition.y, xRT.rect.width, xRT.rect.height);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Places the object at the world position x,y and sizes it w by h.
	/// </summary>
	public static void SetGlobalRectSize(GameObject xObject, float x, float y, float w, float h)
	{
		RectTransform xRT = xObject.GetComponent<RectTransform>();
		xRT.position = new Vector3(x, y, xRT.position.z);
		xRT.sizeDelta = new Vector2(w, h);
	}

	//----------------------------------------------------------
	/// <summary>
	/// Bounds around every renderer below xRoot; empty bounds at xRoot when there is none.
	/// </summary>
	public static Bounds GetBoundsFromRenderer(Transform xRoot)
	{
		Renderer[] axRenderer = xRoot.GetComponentsInChildren<Renderer>();
		if (axRenderer.Length == 0)
			return new Bounds(xRoot.position, Vector3.zero);

		Bounds xBounds = axRenderer[0].bounds;
		for (int i = 1; i < axRenderer.Length; i++)
		{
			xBounds.Encapsulate(axRenderer[i].bounds);
		}

		return xBounds;
	}
}
