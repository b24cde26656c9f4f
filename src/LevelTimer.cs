/*
 * Singleton timer that adds scaled frame time to Elapsed each frame while Running is true;
 * StartTimer and Resume set Running the same way, as do Stop and Pauze.
 */
using UnityEngine;

public class LevelTimer : MonoBehaviour
{
	static LevelTimer instance;
	
	public static LevelTimer Instance
	{
		get
		{
			// Instance requiered for the first time, we look for it
			if (instance == null)
			{
				instance = new GameObject("LevelTimer").AddComponent<LevelTimer>();
			}

			return instance;
		}
	}
	
	public bool Running { get; set; }
	public float Elapsed { get; private set; }

	public void StartTimer()
	{
		Running = true;
	}
	
	public void Stop()
	{
		Running = false;
	}

	public void Pauze()
	{
		Running = false;
	}

	public void Resume()
	{
		Running = true;
	}

	/// <summary>
	/// Running is left unchanged, so a running timer keeps counting from zero.
	/// </summary>
	public void Reset()
	{
		Elapsed = 0;
	}

	void Update()
	{
		if (Running)
		{
			Elapsed += Time.deltaTime;
		}
	}
}
