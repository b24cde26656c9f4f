/*
 * Single scene-wide manager that registers content packs, builds the list of level collections,
 * and runs one level instance at a time. Awake registers packs, and each pack adds its collections
 * and links every level back to its collection. LoadLevel instantiates a level prefab under
 * currentLevelRoot and resets the timer. LoadNextLevel steps to the next index in the same
 * collection, optionally behind a splash screen. CompleteLevel saves completion, raises events and
 * submits times. Pausing is shared state: the IsLevelPauzed setter stops or resumes rigidbodies,
 * the timer and every component under the current root.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class LevelManager : MonoBehaviour
{
    public List<LevelCollection> levelCollections = new List<LevelCollection>();

    public const string LevelSelectionScene = "levels";

    public Camera backgroundCamera; 
    public GameObject testControlsLevel;
    public SplashMenu splashMenu;
    public InGameButtons inGameButtons;
    public ContentPack mainContent;
    public List<ContentPack> content;

    private LevelInfo currentLevel;
    public GameObject currentLevelRoot;
    public GameObject stars;

    private static LevelManager instance;
    /// <summary>
    /// Keyed by pack name, so two packs with the same name cannot both be registered:
    /// Dictionary.Add throws on the second.
    /// </summary>
    private Dictionary<string, ContentPack> contentPacks = new Dictionary<string, ContentPack>();

    public delegate void ContentAddedHandler(ContentPack pack);


    public event ContentAddedHandler ContentAdded;

    public event Action Completed;

    /// <summary>
    /// Raised one frame after LoadLevel, not during it.
    /// </summary>
    public event Action LevelLoaded;

	public delegate void OnLevelCompletedDelegate(LevelInfo levelInfo);
	public delegate void OnLevelStartDelegate(LevelInfo levelInfo);

	public OnLevelStartDelegate onLevelStartCallback;
	public OnLevelCompletedDelegate onLevelCompletedCallback;

    public LevelInfo CurrentLevel
    {
        get { return currentLevel; }
    }
    
    public static LevelManager Instance
    {
        get { return instance; }
    }


    private void Update()
    {

    }

    /// <summary>
    /// The last LevelManager to wake becomes Instance even when another exists; the error is only
    /// logged. Packs in content are registered in list order, then mainContent if it was not among
    /// them.
    /// </summary>
    void Awake()
    {
        if (instance != null)
            Debug.LogError("Multiple LevelManagers present in the scene!", this);
        instance = this;

        for (int i = 0; i < content.Count; i++)
            AddContent(content[i]);

        // Add main content if not already in the list
        if(mainContent != null && !contentPacks.ContainsValue(mainContent))
            AddContent(mainContent);


        LockCursor();
    }

    void LockCursor()
    {
    }

    void OnApplicationFocus() {
        LockCursor();
    }

    /// <summary>
    /// Runs after every Awake, so all packs are already registered before a release profile may
    /// unlock them.
    /// </summary>
    void Start()
    {
        ReleaseManager release = ReleaseManager.Instance;
        if (release != null && release.currentProfile != null && release.currentProfile.unlockAllContent)
        {
            // Every pack is unlocked on start only when the release profile says so.
            SetAllContentPackLockStates(false);
        }
    }

    /// <summary>
    /// Replaces the running level with a paused copy of the prefab. The level's own AudioListener
    /// is destroyed, which leaves the listener already in the scene as the one that hears.
    /// currentLevel is set even when there is no prefab; that case only logs an error.
    /// </summary>
    public void PreLoadLevel(LevelInfo levelinfo)
    {
        UnloadLevel();
        currentLevel = levelinfo;
        if (levelinfo.prefab != null)
        {
            
            currentLevelRoot = Instantiate(levelinfo.prefab);
            AudioListener audioListener = currentLevelRoot.GetComponentInChildren<AudioListener>();
            if (audioListener != null)
                Destroy(audioListener);
            currentLevelRoot.GetComponentInChildren<Player>().Pauze();
        }
        else
        {
            LevelCollection collection = levelinfo.levelCollection;
            Debug.LogError(string.Format("Level '{1}' at index {0} in collection '{2}' does not have an attached level prefab", collection.IndexOf(levelinfo), levelinfo.name, collection.name));
        }
    }

	/// <summary>
	/// Requires PreLoadLevel to produce a root containing a Player. After unpausing, the timer is
	/// stopped and reset and firstMoveDone is cleared, so timing starts only from the player's
	/// first move.
	/// </summary>
	public void LoadLevel(LevelInfo levelinfo)
	{
        PreLoadLevel(levelinfo);

        //Unpauze
		IsLevelPauzed = false;

        PreviewCamera preview = currentLevelRoot.GetComponentInChildren<PreviewCamera>();
        if (preview != null)
        {
            // A level with a PreviewCamera must contain a transform named "End"; First throws
            // otherwise.
            preview.GetComponent<Camera>().enabled = false;
            // The new level's own object named "End": the old level root still exists until the end
            // of the frame.
            GameObject newStars = (GameObject)Instantiate(stars, currentLevelRoot.GetComponentsInChildren<Transform>().First(t => t.name == "End").position, Quaternion.identity);
            newStars.name = "Stars";
            newStars.transform.parent = currentLevelRoot.transform;
        }

        // Invoke next frame to give objects the chance to call Awake (which might be required to bind to the event).
        if (LevelLoaded != null)
        {
            this.InvokeNextFrame(LevelLoaded);
        }
		CurrentLevel.Played = true;

		if(onLevelStartCallback != null)
		{
			onLevelStartCallback(CurrentLevel);
		}

		LevelTimer.Instance.Stop();
		LevelTimer.Instance.Reset();
		currentLevelRoot.GetComponentInChildren<Player>().firstMoveDone = false;
	}

    /// <summary>
    /// Restores the normal time scale even when no level is loaded. Unity defers Destroy to the end
    /// of the frame.
    /// </summary>
    public void UnloadLevel()
    {
		Time.timeScale = 1f;

        if (currentLevelRoot != null)
        {
            Destroy(currentLevelRoot.gameObject);
        }
    }

    /// <summary>
    /// Links one pack into the manager. Each of its collections gets the pack in its packs list,
    /// joins levelCollections once, and has each level pointed back at it. ContentAdded fires only
    /// after all of this. A null pack is only logged.
    /// </summary>
    public void AddContent(ContentPack pack)
    {
        if (pack != null)
        {
            contentPacks.Add (pack.name, pack);
            List<LevelCollection> collections = pack.levelcollections;
            for (int i = 0; i < collections.Count; i++)
            {
                LevelCollection collection = collections [i];
                collection.packs.Add (pack);

                // Add collections to current list if not already in it
                if(!levelCollections.Contains(collection))
                    levelCollections.Add(collection);

                // Add content to each level
                List<LevelInfo> levels = collection.levels;
                for (int j = 0; j < levels.Count; j++)
                {
                    LevelInfo level = levels [j];
                    level.levelCollection = collection;

                    // Error check
                    if (level.prefab == null)
                    {
                        string error = string.Format("Level {0} '{1}' in LevelCollection '{2}' is missing a prefab!!!", level.number, level.name, collection.name);
                        Debug.LogError(error, collection.gameObject);
                    }
                }
            }

            // Fire callback
            if (ContentAdded != null)
                ContentAdded(pack);
        }
        else
            Debug.LogError("Tried to add ContentPack but reference was null!", this);
    }

    /// <summary>
    /// Returns false with no change when the current level is last in its collection. Otherwise it
    /// pauses and disables the in-game buttons and loads the next level through a callback that
    /// re-enables them. The splash index is the next level's number minus one: number "4" shows
    /// startSplash[3]. If the array is too short or that entry is null, the callback runs at once;
    /// otherwise SplashMenu runs it later. In each case the number must parse as an Int16.
    /// </summary>
    public bool LoadNextLevel()
    {
		if (backgroundCamera != null)
			backgroundCamera.enabled = true;
		else
			backgroundCamera = GameObject.Find("Background Camera").GetComponent<Camera>();

        LevelCollection collection = CurrentLevel.levelCollection;
        // IndexOf returns -1 for a level not in the collection, which gives index 0, the
        // collection's first level.
        int levelIndex = collection.IndexOf (CurrentLevel) + 1;
        if (levelIndex < collection.Length)
        {
            LevelInfo nextLevel = collection [levelIndex];
            Debug.Log("Something wrong here. levelIndex = " + levelIndex + ", nextLevel: " + nextLevel);

            inGameButtons.Disable();
            inGameButtons.PauzeGame();
            Action nextLvlCallback = () => {
                LoadLevel(nextLevel); 
                inGameButtons.Enable();
                inGameButtons.UnPauzeGame();
            };
            
            if (collection.startSplash == null) 
            {
                Debug.Log("Startsplash == null");
                nextLvlCallback();
                return true;
            }
            else if (collection.startSplash.Length <= (Convert.ToInt16(collection [collection.IndexOf (nextLevel)].number)-1))
            {
                Debug.Log("levels.startSplash.Length < (Convert.ToInt16(levels[levels.IndexOf (nextLevel)].number)-1)");
                nextLvlCallback();
                return true;
            }
            else if (collection.startSplash[(Convert.ToInt16(collection [collection.IndexOf (nextLevel)].number) -1)] != null)
            {
                Debug.Log("levels.startSplash[(Convert.ToInt16(levels[levels.IndexOf (nextLevel)].number) -1)] != null");
                splashMenu.Enable(collection.startSplash[Convert.ToInt16(collection [collection.IndexOf (nextLevel)].number) - 1], nextLvlCallback);
            }
            else
            {
                Debug.Log("else");
                nextLvlCallback();
            }
            
            return true;
        }
        return false;
    }

    private bool isLevelPauzed = false;
    /// <summary>
    /// Each set calls Pauze or UnPauze, even when the value has not changed; both require a loaded
    /// level root.
    /// </summary>
    public bool IsLevelPauzed
    {
        set
        {
            this.isLevelPauzed = value;
            if(isLevelPauzed)
                Pauze();
            else
                UnPauze();
        }
        get { return isLevelPauzed; }
    }

    /// <summary>
    /// Freezes every rigidbody under the level root, stops the timer, then sends "Pauze" to every
    /// component under the root that has such a method.
    /// </summary>
    void Pauze()
    {
        
        Rigidbody[] rbs = Instance.currentLevelRoot.GetComponentsInChildren<Rigidbody>();
        foreach (Rigidbody rb in rbs)
        {
            rb.Pauze();
        }
		LevelTimer.Instance.Stop();
        //Pauze all components that inherit from the LevelManagerMono component.
        LevelManager.Instance.currentLevelRoot.BroadcastMessage("Pauze", SendMessageOptions.DontRequireReceiver);
    }

    /// <summary>
    /// Restarts the timer only after the player has made a first move, so unpausing a fresh level
    /// leaves the clock stopped.
    /// </summary>
    void UnPauze()
    {
		if(currentLevelRoot.GetComponentInChildren<Player>().firstMoveDone)
		{
			LevelTimer.Instance.StartTimer();
		}

        Instance.currentLevelRoot.BroadcastMessage("UnPauze", SendMessageOptions.DontRequireReceiver);
    }

	/// <summary>
	/// Order: save completion, raise Completed, submit leaderboard times, then call
	/// onLevelCompletedCallback, so listeners already see Completed as true.
	/// </summary>
	public void CompleteLevel()
    {
        currentLevel.Completed = true;
        
        if (Completed != null)
            Completed();

		// Submit timing info to leaderboards
		TryUploadTimeToLeaderboards(CurrentLevel);
		
		// Fire callback
		if (onLevelCompletedCallback != null)
		{
			onLevelCompletedCallback(CurrentLevel);
		}

    }

    /// <summary>
    /// Leaves currentLevel as it was, so CurrentLevel still refers to the last real level.
    /// </summary>
    public void LoadControlsLevel()
    {
        UnloadLevel();
        if (testControlsLevel != null)
        {
			currentLevelRoot = Instantiate(testControlsLevel);
			AudioListener audioListener = currentLevelRoot.GetComponentInChildren<AudioListener>();
			if (audioListener != null)
				Destroy(audioListener);
        }
    }

    // Easy access to level collections and contenpacks
    public int GetLevelCollectionCount()
    {
        // Hidden collections are skipped, and the filtered list is rebuilt on every call.
        List <LevelCollection> levelCollectionList = levelCollections.Where(x => !x.IsHidden).ToList();
        return levelCollectionList.Count;
    }

    /// <summary>
    /// The index counts only visible collections: with collections A (hidden) and B, index 0
    /// returns B.
    /// </summary>
    public LevelCollection GetLevelCollection(int index)
    {
        List<LevelCollection> levelCollectionList = levelCollections.Where(x => !x.IsHidden).ToList();
        return levelCollectionList[index];
    }

    // Lock packs

    public void SetContentPackLockedState(string name, bool locked)
    {
        // An unknown name leaves pack null, so the call does nothing.
        ContentPack pack;
        contentPacks.TryGetValue(name, out pack);
        if (pack != null)
            pack.IsLocked = locked;
    }

    public void SetAllContentPackLockStates(bool locked)
    {
        foreach (ContentPack pack in contentPacks.Values)
        {
            pack.IsLocked = locked;
        }
    }

    public void ResetAllContentPackLockStates()
    {
        foreach (ContentPack pack in contentPacks.Values)
            pack.ResetLockStateToDefault();
    }

    public PreviewCamera GetPreviewCamera()
    {
        return currentLevelRoot.GetComponentInChildren<PreviewCamera>();
    }

    [ContextMenu("UnlockAll")]
    void UnlockAll()
    {
        SetAllContentPackLockStates(false);
    }

    /// <summary>
    /// BestTime is in seconds; the first service gets hundredths, truncated by the cast, and the
    /// second gets milliseconds, rounded. For example 12.345 gives 1234 and 12345, with board id
    /// "iO.level7" for number "7".
    /// </summary>
    void TryUploadTimeToLeaderboards(LevelInfo currentLevel) 
    {
        if(currentLevel.hasLeaderboards)
        {
            string leaderboardId = String.Format("iO.level{0}", currentLevel.number);
            iO.Social.SubmitLeaderboardScore((long) (currentLevel.BestTime * 100d), leaderboardId);
            GooglePlayMaster.PostTimeToLeaderboard(Convert.ToInt16(currentLevel.number), (long) (Mathf.Round(currentLevel.BestTime * 1000)));
        }                
    }
}
