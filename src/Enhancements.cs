/*
 * On every level load, spawns a new sparks and/or smoke prefab instance, as chosen by the two
 * flags, and parents it under the object tagged Player so the effect follows it; earlier instances
 * are not removed here.
 */
using UnityEngine;

public class Enhancements : MonoBehaviour
{
	public GameObject sparksPrefab;
	public GameObject smokePrefab;
	public bool useSmoke = false;
	public bool useSparks = true;

	
	void Awake ()
	{
	}
	
	void Start ()
	{
		LevelManager.Instance.LevelLoaded += OnLevelLoaded;
	}
	void Update ()
	{
	}
	
	GameObject getPlayer()
	{
		return GameObject.FindGameObjectWithTag("Player");
	}
	
	void OnLevelLoaded()
	{
		if (useSparks)
		{
			AddSparks();
		}
		if (useSmoke)
		{
			AddSmoke();
		}
		
	}
	
	void AddSparks()
	{
		GameObject player = getPlayer();
		GameObject sparks = Instantiate(sparksPrefab);			
		sparks.transform.parent = player.transform;
	}
	
	void AddSmoke()
	{
		GameObject player = getPlayer();
		GameObject smoke = Instantiate(smokePrefab);			
		smoke.transform.parent = player.transform;
	}
}
