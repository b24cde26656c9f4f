using UnityEngine;

/// <summary>
/// Tints the back button's sprite: blue for the normal packs, red for the DLC packs.
/// </summary>
public class BackButtonColor : MonoBehaviour
{
	public Color blue = new Color(0.2f, 0.55f, 1f);
	public Color red = new Color(1f, 0.25f, 0.2f);

	public void SetBlue()
	{
		GetComponentInChildren<UISprite>(true).color = blue;
	}

	public void SetRed()
	{
		GetComponentInChildren<UISprite>(true).color = red;
	}
}
