/*
 * Drives a rigidbody through a repeating four-state speed cycle on the x axis: push forward until
 * x velocity reaches highspeed, coast for timeathighspeed seconds, push backward until it falls to
 * lowspeed, coast for timeatlowspeed, then start over.
 */
using UnityEngine;

public class Airship : MonoBehaviour {
	public float lowspeed;
	public float highspeed;
	public float speedupforce;
	public float slowdownforce;
	public float timeathighspeed;
	public float timeatlowspeed;
	
	int status; //1 = speed up; 2 = high speed; 3=slowing down; 4 = low speed
	float timer;
	
	Rigidbody rigid;
	
	// Use this for initialization
	void Awake () {
		status = 1;
		timer = 0;
		rigid = GetComponent<Rigidbody>();
	}
	
	// Update is called once per frame
	void Update () {
		//states
		timer += Time.deltaTime;
		if(status == 1)
		{
			if(rigid.velocity.x >= highspeed)
			{
				status = 2;
				timer = 0;
			}
			else
			{
				rigid.AddForce(speedupforce, 0f, 0f);
			}
		}
		else if(status == 2)
		{
			if(timer >= timeathighspeed)
			{
				status = 3;
				timer = 0;
			}
		}
		else if(status == 3)
		{
			if(rigid.velocity.x <= lowspeed)
			{
				status = 4;
				timer = 0;
			}
			else
			{
				rigid.AddForce(-slowdownforce, 0f, 0f);
			}
		}
		else if(status == 4)
		{
			if(timer >= timeatlowspeed)
			{
				status = 1;
				timer = 0;
			}
		}
		// Every frame the body is reset to no rotation, zero y and z position and x-only velocity,
		// so it can only move along x.
		rigid.rotation = Quaternion.identity;
		rigid.position = new Vector3(rigid.position.x, 0f, 0f);
		rigid.velocity = new Vector3(rigid.velocity.x, 0f, 0f);
	}
}
