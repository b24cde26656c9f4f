using UnityEngine;

/// <summary>
/// The InControl device name of the touch screen input.
/// </summary>
public class TouchProfile
{
	public const string NAME = "Touch";
}
