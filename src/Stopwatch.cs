/*
 * Draws an on-screen stopwatch with Start, Stop and Reset buttons. Time accumulates from
 * Time.deltaTime while it runs, and it begins running when the component starts.
 */
using UnityEngine;
using System;
 
public class Stopwatch : MonoBehaviour
{
    public Rect rect = new Rect(10,10,200,100);
	float time = 0;
	TimeSpan span = TimeSpan.Zero;
	bool run = false;
	
	void Update()
	{
		if (run)
		{
			time += Time.deltaTime;
			span = TimeSpan.FromSeconds(time);			
		}
	}
	
	void Start()
	{
		run = true;
	}
	
	public void Stop()
	{
		run = false;
	}
	
	/// <summary>
	/// Zeroes the time but leaves run as it was, so a running stopwatch keeps counting from zero.
	/// </summary>
	public void Reset()
	{
		time = 0;
		span = TimeSpan.Zero;
	}
	
	void OnGUI()
	{
		GUI.BeginGroup(rect);
		GUILayout.Label(span.ToString());
		GUILayout.BeginHorizontal();
		if (GUILayout.Button("Start"))
		{
			Start();
		}
		
		if (GUILayout.Button("Stop"))
		{
			Stop();
		}
		
		if (GUILayout.Button("Reset"))
		{
			Reset();
		}
		GUILayout.EndHorizontal();
		GUI.EndGroup();
	}
}
