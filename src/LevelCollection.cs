/*
 * Groups an ordered list of LevelInfo entries with display data and the content packs that supply
 * them, and derives lock, visibility and progress values from them. Lock and hidden states come
 * from the packs, and progress counts come from each level's saved state, so every read recomputes
 * them.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelCollection : MonoBehaviour 
{
	public enum Identifier {Unknown, Demo, Tutorials, LevelPack1, LevelPack2, LevelPack3, LevelPack4, LevelPack5, LevelPack6, ImpeccaballPack, IncrediballPack, ImpossiballPack, DLC}
	
	public Identifier identifier;
	public string title;
	/// <summary>
	/// Filled by LevelManager.AddContent, which appends each pack that lists this collection;
	/// IsLocked and IsHidden read only this list.
	/// </summary>
	public List<ContentPack> packs = new List<ContentPack>();
	public string[] prerequisites;
	public Vector2 position;
    public Texture[] startSplash;
    public Texture endSplash;
	public ContentPack linkBuy;

    /// <summary>
    /// True unless at least one pack is unlocked, so one free pack unlocks the whole collection;
    /// with no packs at all the result is true.
    /// </summary>
    public bool IsLocked
    {
        get
        {
            foreach (ContentPack pack in packs)
            {
                if (!pack.IsLocked)
                    return false;
            }
            return true;
        }
    }

    /// <summary>
    /// Follows the same rule as IsLocked: hidden only while every pack is hidden, and hidden when
    /// packs is empty.
    /// </summary>
    public bool IsHidden
    {
        get
        {
            foreach(ContentPack pack in packs)
            {
                if (!pack.IsHidden)
                    return false;
            }
            return true;
        }
    }

    [SerializeField]
    public List<LevelInfo> levels = new List<LevelInfo> ();

    /// <summary>
    /// Sets the level's back-reference to this collection on each read, so any level reached
    /// through the indexer points here even if its field was never set.
    /// </summary>
    public LevelInfo this[int index]
    {
        get 
        {
            LevelInfo level = levels [index];
            level.levelCollection = this;
            return level;
        }
    }

    public int Length
    {
        get { return levels.Count; }
    }
    
    public int IndexOf(LevelInfo level) { return levels.IndexOf (level); }
    public void Add(LevelInfo item) { levels.Add (item); }

    // label states
    public int Progress
    {
        get 
        { 
            int i = 0; 
            for (int j = 0; j < levels.Count; j++)
                if(levels[j].Completed) i++;
            return i; 
        }
    }

	/// <summary>
	/// Counts levels holding any award other than None; for example Gold, None, Bronze gives 2.
	/// </summary>
	public int ProgressMedals
	{
		get 
		{ 
			int i = 0; 
			for (int j = 0; j < levels.Count; j++)
                if (levels[j].Award == LevelInfo.AwardType.Bronze || levels[j].Award == LevelInfo.AwardType.Silver || levels[j].Award == LevelInfo.AwardType.Gold)
                    i++;
			return i; 
		}
	}

	/// <summary>
	/// Counts only levels that are both played and completed.
	/// </summary>
	public int LevelsPlayed
	{
		get 
		{ 
			int i = 0; 
			for (int j = 0; j < levels.Count; j++)
				if(levels[j].Played && levels[j].Completed)
					i++;
			return i; 
		}
	}

	/// <summary>
	/// True when every level has a medal; an empty collection also gives true, since 0 equals 0.
	/// </summary>
	public bool CompletedWithMedals
	{
		get
		{
            Debug.Log("Completed with Medals was called. Levelpack: " + this.name + " value is: " + (ProgressMedals == levels.Count));
            return ProgressMedals == this.levels.Count;
		}
	}
    
    /// <summary>
    /// Makes the same comparison as CompletedWithMedals, but against the count of completed levels.
    /// </summary>
    public bool Completed
    {
        get
        {
            if (Progress == levels.Count)

                return true;
            else
                return false;
        }
    }
}
