/*
 * Gives this object's MeshFilter the mesh of a Line, searching this object's children first and
 * then the parent's children.
 */
using UnityEngine;

public class LineMeshParticles : MonoBehaviour {

	/// <summary>
	/// Reference to the Elastic Line.
	/// </summary>
	public Line line;

	void Reset() {
		if (line == null)
			line = transform.GetComponentInChildren<Line>();
		if (line == null && transform.parent != null)
			line = transform.parent.GetComponentInChildren<Line>();
		if (line == null) {
			Debug.LogWarning("No Line connected to LineMeshParticles",this);
			return;
		}

		var meshFilter = GetComponent<MeshFilter>();
		meshFilter.mesh = line.GetComponent<MeshFilter>().mesh;
	}

	/// <summary>
	/// Reset is also the editor callback for a newly added component, so calling it here repeats
	/// the lookup at runtime.
	/// </summary>
	void Awake() {
		Reset();
	}


}
