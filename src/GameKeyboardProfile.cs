using UnityEngine;
using InControl;

/// <summary>
/// The game's keyboard device profile: the arrow keys drive the device's DPad (left/right roll
/// the ball and move menus sideways, up/down grow and shrink the ball and move menus up and down).
/// </summary>
public class GameKeyboardProfile : CustomInputDeviceProfile
{
	public const string NAME = "Keyboard";

	public GameKeyboardProfile()
	{
		Name = NAME;
		KeyMappings = new KeyMapping[] {
			new KeyMapping( KeyCode.LeftArrow, InputControlType.DPadLeft ),
			new KeyMapping( KeyCode.RightArrow, InputControlType.DPadRight ),
			new KeyMapping( KeyCode.UpArrow, InputControlType.DPadUp ),
			new KeyMapping( KeyCode.DownArrow, InputControlType.DPadDown )
		};
	}
}
