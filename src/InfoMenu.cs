/*
 * Shows a scrollable text screen: Start copies the TextAsset into the label and hooks up the back
 * button, and every activation resets the clipping panel so the text starts from the same place.
 * Back, via the button or cancel input, returns to the main menu, while next and previous input
 * scroll the drag panel.
 */
using UnityEngine;

public class InfoMenu : MonoBehaviour {

	public MainMenu mainMenu;
	public UIButton backButton;
	public UILabel infoLabel;
	public TextAsset infoText;
	public UIDraggablePanel dragPanel;
	public UIPanel panel;

	/// <summary>
	/// Amount passed to each Scroll call; OnNext uses its negative.
	/// </summary>
	public float dragOffset = 0.5f;

	
	void Start()
	{
		infoLabel.text = infoText.text;
	
		// register events
		UIEventListener.Get(backButton.gameObject).onPress = OnBack;
	}
	void OnEnable()
	{
			// Reset on every activation so an earlier scroll position does not carry over.
			panel.clipRange = new Vector4(0, -813.8901f, 3000f ,1600f);
			panel.transform.localPosition = new Vector3(0f, 0f, 0f);
	}

	void Update ()
	{
	
	}

	// events
	private void OnBack(GameObject obj, bool unused)
	{
		if (SFXManager.Instance != null)
		{
			SFXManager.Instance.PlayOneTime("Cancel");
		}
		// The main menu is activated before this object is hidden.
		NGUITools.SetActive(mainMenu.gameObject, true);
		NGUITools.SetActive(gameObject, false);
	}

	void OnCancel()
	{
		// Cancel input reuses the back path.
		OnBack(null, true);
	}
	void OnNext()
	{
		dragPanel.Scroll(-1 * dragOffset);
		
	}
	void OnPrevious()
	{
		dragPanel.Scroll(dragOffset);
	}
}
