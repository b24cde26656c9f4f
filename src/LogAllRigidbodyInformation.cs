/*
 * While doLogging is set, writes a multi-line dump of this object's Rigidbody properties to the
 * console.
 */
using UnityEngine;

public class LogAllRigidbodyInformation : MonoBehaviour {
	Rigidbody body3d;
	public bool doLogging;

	void Start () {
		body3d = GetComponent<Rigidbody>();
	}
	
	void FixedUpdate () {
		if(!doLogging)
			return;
		// Runs in FixedUpdate, so at the default 0.02 s fixed timestep this logs about 50 entries
		// per second.
		Debug.Log("Rigidbody Values:"+
			"\nang Drag: \t"+body3d.angularDrag+
			"\nang Vel:  \t"+body3d.angularVelocity+
			"\ncen Mass: \t"+body3d.centerOfMass+
			"\nConstrnt: \t"+body3d.constraints+
			"\ndtct Col: \t"+body3d.detectCollisions+
			"\nbdy Drag: \t"+body3d.drag+
			"\nfrz Rot:  \t"+body3d.freezeRotation+
			"\niTensor:  \t"+body3d.inertiaTensor+
			"\ntenseRot: \t"+body3d.inertiaTensorRotation+
			"\nintPolte: \t"+body3d.interpolation+
			"\nmass:     \t"+body3d.mass+
			"\nmxAnVel:   \t"+body3d.maxAngularVelocity+
			"\nmxDpVel:  \t"+body3d.maxDepenetrationVelocity+
			"\nislpThr:  \t"+body3d.sleepThreshold+
			"\nsolveCo:  \t"+body3d.solverIterations+
			"\niwrldMs:  \t"+body3d.worldCenterOfMass
			);
	}
}
