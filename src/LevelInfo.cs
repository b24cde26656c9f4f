/*
 * Serializable per-level data: fields set in the editor for number, name, award time limits and
 * prefab, plus properties that read and write the player's saved progress through
 * SecurePlayerPrefs on every access.
 */
using System;
using UnityEngine;

[Serializable]
public class LevelInfo
{
    public enum AwardType
    {
        None,
        Gold,
        Silver,
        Bronze
    }

    public string number;
    public string name;

	public float timeLimitGold = 3f;
	public float timeLimitSilver = 6f;
	public float timeLimitBronze = 9f;

    /// <summary>
    /// Each key is formed by inserting the level's name, for example name "Bridge" gives
    /// level-Bridge-completed, so levels that share a name also share saved progress.
    /// </summary>
    const string completedKey = "level-{0}-completed";
	const string playedKey = "level-{0}-player";
    const string awardKey = "level-{0}-award";
    const string bestTimeKey = "level-{0}-besttime";
    public bool Completed
    {
        get
        {
			return SecurePlayerPrefs.GetInt(String.Format(completedKey, name), 0) == 1;
        }
        set
        {
			SecurePlayerPrefs.SetInt(String.Format(completedKey, name), value ? 1 : 0);
        }
    }

    public bool Played
	{
		get
		{
			return SecurePlayerPrefs.GetInt(String.Format(playedKey, name), 0) == 1;
		}
		set
		{
			SecurePlayerPrefs.SetInt(String.Format(playedKey, name), value ? 1 : 0);
		}
	}

    public float BestTime
    {
        get
        {
            return SecurePlayerPrefs.GetFloat(String.Format(bestTimeKey, name), 0);
        }
        set
        {
            SecurePlayerPrefs.SetFloat(String.Format(bestTimeKey, name), value);
        }
    }

    /// <summary>
    /// Stored as the enum's name; with nothing saved, the default string "None" parses back to
    /// AwardType.None.
    /// </summary>
    public AwardType Award
    {
        get
        {
            string awardType = SecurePlayerPrefs.GetString(String.Format(awardKey, name), AwardType.None.ToString());
            return (AwardType)Enum.Parse(typeof(AwardType), awardType);
        }
        set 
        {
			SecurePlayerPrefs.SetString(String.Format(awardKey, name), value.ToString());
        }
    }

    public GameObject prefab;

    /// <summary>
    /// Not saved with the asset; LevelManager.AddContent and the LevelCollection indexer set it at
    /// run time.
    /// </summary>
    [NonSerialized]
    public LevelCollection levelCollection;

	public bool hasLeaderboards;
}
