/*
 * Fills a RawImage either with a random texture from backImages or, when that list is empty, with
 * a generated 1×2 texture. Bilinear filtering stretches that texture into a vertical gradient from
 * colorDown at the bottom to colorUp at the top.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class backgroundController : MonoBehaviour
{
	public List<Texture2D> backImages = new List<Texture2D>();

	public RawImage img;

	public Color colorUp;

	public Color colorDown;

	private Texture2D backgroundTexture;

	private Color prevColorUp;

	private Color prevColorDown;

	/// <summary>
	/// Runs only in the gradient case, where backgroundTexture exists, and rebuilds the texture
	/// only when either color has changed.
	/// </summary>
	private void FixedUpdate()
	{
		if (backgroundTexture != null && (prevColorUp != colorUp || prevColorDown != colorDown))
		{
			prevColorUp = colorUp;
			prevColorDown = colorDown;
			SetColor(colorDown, colorUp);
		}
	}

	private void Awake()
	{
		if (backImages.Count == 0)
		{
			backgroundTexture = new Texture2D(1, 2);
			backgroundTexture.wrapMode = TextureWrapMode.Clamp;
			backgroundTexture.filterMode = FilterMode.Bilinear;
			SetColor(colorDown, colorUp);
		}
		else
		{
			ChangeBackgroundImage();
		}
	}

	public void ChangeBackgroundImage()
	{
		img.texture = backImages[Random.Range(0, backImages.Count)];
	}

	public void SetColor(Color color1, Color color2)
	{
		// Pixel row 0 is the bottom, so color1 is the lower color.
		backgroundTexture.SetPixels(new Color[2] { color1, color2 });
		backgroundTexture.Apply();
		img.texture = backgroundTexture;
	}
}
