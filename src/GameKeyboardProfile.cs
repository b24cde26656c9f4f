using UnityEngine;

/// <summary>
/// The InControl device name of the keyboard input.
/// </summary>
public class GameKeyboardProfile
{
	public const string NAME = "Keyboard";
}
