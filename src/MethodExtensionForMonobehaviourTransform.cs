//The implentation of the Transform.GetOrAddComponent
#region
using UnityEngine;
#endregion

public static class MethodExtensionForMonoBehaviourTransform
	{
		
		/// <summary>
		/// Returns the existing component of type T, or adds one to the same GameObject when none
		/// is found.
		/// </summary>
		public static T GetOrAddComponent<T>(this Component child) where T : Component
		{
			T result = child.GetComponent<T>();
			if (result == null) {
				result = child.gameObject.AddComponent<T>();
			}
			return result;
		}
		
	}
