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
		GameObject player = GameObject.FindGameObjectWithTag("Player");
		return player;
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
		GameObject sparks = Instantiate(sparksPrefab) as GameObject;			
		sparks.transform.parent = player.transform;
	}
	
	void AddSmoke()
	{
		GameObject player = getPlayer();
		GameObject smoke = Instantiate(smokePrefab) as GameObject;			
		smoke.transform.parent = player.transform;
	}
}
