/*
 * Syncs per-level progress between SecurePlayerPrefs, a local save file and a Steam Remote Storage
 * file of the same name. On Start, applySave merges the two copies into prefs through setPrefs, or
 * copies the cloud one alone. writeToSystem goes the other way: it snapshots LevelManager through
 * Data, LevelCollectionData and LevelData into text and writes both files. The text holds one line
 * per level, number_name_played_completed_award_besttime, joined by newlines. A single SteamCloud
 * is kept in a static field set in Awake, and other code reaches it through GetInstance.
 */
using UnityEngine;
using System.Text;
using System.IO;
using Steamworks;
using SmartLocalization.Editor;
using System;
using System.Linq;
using System.Collections.Generic;

public class SteamCloud : MonoBehaviour {

    /// <summary>
    /// Set by the first Awake and cleared only by that same object's OnDestroy; it is null until a
    /// SteamCloud has woken.
    /// </summary>
    private static SteamCloud instance = null;
    /// <summary>
    /// Used both as the local file name under persistentDataPath and as the remote file name in
    /// Steam storage.
    /// </summary>
    private const string SAVE_FILE_NAME = "lanmevia.io";

    private ulong total_bytes;

    private ulong available_bytes;

    private Data data;

	/// <summary>
	/// Logs an error but still returns null when no SteamCloud has run Awake, so callers must check
	/// the result.
	/// </summary>
	public static SteamCloud GetInstance()
    {
        if (instance == null)
        {
            Debug.LogError("Could not get SteamCloud instance because it does not exists! Are you sure there is a SteamCloud in the scene?");
        }
        return instance;
    }

    void OnDestroy()
    {
        if (instance == this)
            instance = null;
    }

	void Awake ()
	{
		// Make sure that our SteamCloud object persists.
		if ( instance == null )
		{
			// If we don't already have a toolkit, reference this one and persist it.
			instance = this;
		}
		else
		{
			// If we do already have one, then we want to destroy this new one.
			Debug.LogError(  "It looks like there are two SteamCloud instances in this scene. This should not happen!" );
            Debug.Log("Destroying Gameobject. There can only be 1 instance of SteamCloud at a time!");
			Destroy ( gameObject );
			
			// Since we want to destroy this component, don't try and initialize it.
			return;
		}	
    }

       

    // Use this for initialization
    void Start ()
	{
        // Merges the cloud save with the local one into the saved progress.
        if (serverHasSaveFile() && clientHasSaveFile())
            applySave(true, ReadFromText(false), ReadFromText(true));
        else if (serverHasSaveFile())
            applySave(false, null, ReadFromText(true));
    }

    /// <summary>
    /// Builds a fresh snapshot from LevelManager and writes it. If LevelManager is missing, Data
    /// logs an error and the written text is empty.
    /// </summary>
    public void writeToSystem()
    {
        data = new Data();
        WriteToFile(data.PrintAll());
    }

    public void deleteCloudFile()
    {
        // Needs cloud enabled both for the app and for the account; otherwise the remote file
        // stays.
        bool cloudEnabled = SteamRemoteStorage.IsCloudEnabledForApp() && SteamRemoteStorage.IsCloudEnabledForAccount();
        if (cloudEnabled)
        {
            SteamRemoteStorage.FileDelete(SAVE_FILE_NAME);
        }
    }

    private bool serverHasSaveFile()
    {
        // Checks only the account setting, and any remote file at all counts, whatever its name;
        // ReadFromText likewise reads the file at index 0.
        bool cloudEnabled = SteamRemoteStorage.IsCloudEnabledForAccount();
        if (!cloudEnabled) {
            return false;
        }
        int fileCount = SteamRemoteStorage.GetFileCount();
        if (fileCount >= 1){
            return true;
        }
        return false;
    }

    private bool clientHasSaveFile() {
        return File.Exists(Application.persistentDataPath + "\\" + SAVE_FILE_NAME);
    }

    /**
     * Applies save from cloud to current save
     * False will just blindly copy the saved save
     * True will compare if they are equal, else manage
     */
    public void applySave(bool compare = false, string inputClient = null, string inputServer = null)
    {
        //blindly copy server to client
        if (!compare && inputServer != null)
        {
           // Blind copy: each nonempty line is split on '_' and written to prefs as is, so a
           // trailing newline just yields an empty part that is skipped.
           String[] parts = inputServer.Split('\n');
            foreach (var part in parts)
            {
                if (string.IsNullOrEmpty(part)) continue;
                setPrefs(part.Split('_'));
            }
        }
        //compare with offline
        else if (compare && inputClient != null && inputServer != null) {
            //check if both are the same, if yes we are done
            if (inputClient.Equals(inputServer)) {
                CheckPlayerPrefs(inputServer);
                Debug.Log("Cloud: Equal files, all is well!");
                return;
            }
            Debug.Log("Cloud: Difference in files, comparing!");

            String[] serverParts = inputServer.Split('\n');
            String[] clientParts = inputClient.Split('\n');

            // Both maps are keyed by the level number in field 0. uniques holds numbers seen once
            // so far, and duplicates holds numbers seen more than once, with the lines to compare.
            Dictionary<int, List<String>> duplicates = new Dictionary<int, List<string>>();
            Dictionary<int, String> uniques = new Dictionary<int, string>();

            foreach (var item in serverParts)
            {
                // Skips blank parts. int.Parse throws if field 0 is not an integer, and bool.Parse
                // throws if field 2 is not True or False.
                if (item != " " && item != string.Empty && item != null)
                {
                    List<String> tempList = new List<String>();
                    int number = int.Parse(item.Split('_')[0]);

                    // Lines whose played flag is False are dropped here, before any bookkeeping,
                    // so they never reach prefs in this branch.
                    if (!bool.Parse(item.Split('_')[2])){
                        continue;
                    }

                    // A number repeated within the server text moves to duplicates holding only
                    // the later line and leaves uniques; a third repeat starts a new entry in
                    // uniques.
                    if (uniques.ContainsKey(number))
                    {
                        if (duplicates.ContainsKey(number) )
                        {
                            duplicates.TryGetValue(number, out tempList);
                            tempList.Add(item);
                            duplicates[number] = tempList;
                        }
                        else {
                            tempList.Add(item);
                            duplicates.Add(number, tempList);
                        }
                        uniques.Remove(number);
                    }
                    else {
                        uniques.Add(number, item);
                    }
                }
            }

            foreach (var item in clientParts)
            {
                if (item != " " && item != string.Empty && item != null)
                {
                    int number = int.Parse(item.Split('_')[0]);
                    List<String> tempList = new List<String>();

                    if (!bool.Parse(item.Split('_')[2])){
                        continue;
                    }
                    // A client line identical to the first stored line empties that list in place,
                    // so the number writes nothing below and prefs keep their value.
                    if (duplicates.TryGetValue(number, out tempList) && item.Equals(tempList[0]))
                    {
                        tempList.Clear();
                    } // Note method continues when item doesn't exist in tempList
                    else if (uniques.ContainsKey(number))
                    {
                        // Reached when field 0 matches a number still in uniques, normally the
                        // server's line for that level.
                        if (duplicates.ContainsKey(number))
                        {
                            duplicates.TryGetValue(number, out tempList);
                            tempList.Add(item);
                            duplicates[number] = tempList;
                        }
                        else {
                            // The line held in uniques is kept, so both lines are compared below.
                            tempList = new List<string>();
                            tempList.Add(uniques[number]);
                            tempList.Add(item);
                            duplicates.Add(number, tempList);
                        }
                        uniques.Remove(number);
                    }
                    else {
                        // Otherwise the line starts a new entry, e.g. for a level only the client
                        // has played.
                        uniques.Add(number, item);
                    }
                }
            }

            Debug.Log("Cloud: Differences: " + duplicates.Count + " uniques: " + uniques.Count);

            // Sets the preferences for a set of unique number, meaning that they existed in only one of the saves 
            foreach (var item in uniques.Keys)
            {
                // Uniques are written before duplicates, so a number present in both ends with
                // whatever the duplicates pass writes, if anything.
                setPrefs(uniques[item].Split('_'));
            }
            // duplicate number, meaning that they existed in both of the saves
            foreach (var item in duplicates.Keys)
            {
                List<String> tempList = new List<String>();
                duplicates.TryGetValue(item, out tempList);
                // With one line left there is nothing to weigh it against, so it is written as is.
                if (tempList.Count == 1)
                {
                    setPrefs(tempList[0].Split('_'));
                    continue;
                }
                else if (tempList.Count == 0)
                {
                    // An emptied list means the client line matched, so prefs are left alone.
                    continue;
                }
                Debug.Log(item + " of " + duplicates.Count);
                // For a number found once on each side, the first line is the server's and the
                // second the client's; any later lines are ignored.
                String dataOne = tempList[0];
                String dataTwo = tempList[1];

                String[] dataOneParts = dataOne.Split('_');
                String[] dataTwoParts = dataTwo.Split('_');

                if (Boolean.Parse(dataOneParts[2]) && !Boolean.Parse(dataTwoParts[2])){
                    setPrefs(dataOneParts);
                }
                else if (!Boolean.Parse(dataOneParts[2]) && Boolean.Parse(dataTwoParts[2]))
                {
                    setPrefs(dataTwoParts);
                }
                else
                {
                    // Field 5 is the best time, parsed with the current culture just as ToString
                    // formats it.
                    float dataOneTime = float.Parse(dataOneParts[5]);
                    float dataTwoTime = float.Parse(dataTwoParts[5]);

                    // The better line wins (see Beats), e.g. 10 over 12.5. Equal times write nothing.
                    if (Beats(dataTwoParts, dataOneParts))
                    {
                        setPrefs(dataTwoParts);
                        Debug.Log("Server higher: " + dataTwoTime + " over " + dataOneTime);
                    }
                    else if (Beats(dataOneParts, dataTwoParts))
                    {
                        setPrefs(dataOneParts);
                        Debug.Log("Client higher: " + dataOneTime + " over " + dataTwoTime);
                    }
                }
            }
        }
        // Not reached when the texts were equal, since that path returns early. It is reached with
        // nothing applied when an input the chosen branch needs is null.
        Debug.Log("Cloud: System done, enjoy the game!");
    }

    /// <summary>
    /// Resolves each server line against the values prefs hold for that level name. The better line
    /// wins (see Beats). Equal times leave prefs untouched.
    /// </summary>
    private void CheckPlayerPrefs(String inputServer) {
        String[] parts = inputServer.Split('\n');
        foreach (var part in parts)
        {
            if (string.IsNullOrEmpty(part)) continue;
            String[] data = part.Split('_');
            // Builds the prefs side in the same six-field layout, with False, empty and 0 where a
            // key is missing.
            String[] prefParts = PrefData(data[0], data[1]);
            // Compares field by field as strings, so the times must format identically; e.g. a
            // stored 12.5 reads back as "12.5" and matches a server "12.5".
            if (!data.SequenceEqual(prefParts)) {
                float dataTime = float.Parse(data[5]);
                float prefTime = float.Parse(prefParts[5]);
                if (Beats(data, prefParts))
                {
                    // A winning line is stored with both played and completed set True, e.g.
                    // False_True becomes True_True.
                    if (data[2] == "False" || data[3] == "False")
                    {
                        data[2] = data[3] = "True";
                    }
                    setPrefs(data);
                    Debug.Log("Server higher: " + prefTime + " over " + dataTime);
                }
                else if (Beats(prefParts, data))
                {
                    if (prefParts[2] == "False" || prefParts[3] == "False")
                    {
                        prefParts[2] = prefParts[3] = "True";
                    }
                    setPrefs(prefParts);
                    Debug.Log("Prefs higher: " + prefTime +  " over " + dataTime);
                }
            }
            
            
        }
    }

    /// <summary>
    /// A line beats the other when it is completed with a non-zero best time lower than the other's,
    /// as InGameCompletedMenu.UpdateBestTime keeps a new time. Its award comes with it.
    /// </summary>
    private static bool Beats(String[] line, String[] other) {
        // Example: a completed 10 beats a completed 12.5, an uncompleted line or one with time 0.
        // A line whose own time is 0, or that is not completed, never wins.
        float time = float.Parse(line[5]);
        float otherTime = float.Parse(other[5]);
        return Boolean.Parse(line[3]) && time != 0f && (!Boolean.Parse(other[3]) || otherTime == 0f || time < otherTime);
    }

    /// <summary>
    /// Returns fields in GetDataText order: number, name, played, completed, award, best time.
    /// Missing keys give False, False, an empty award and "0".
    /// </summary>
    private String[] PrefData(String number, String levelName) {
        String[] data = new String[6];
        data[0] = number;
        data[1] = levelName;
        data[2] = SecurePlayerPrefs.GetInt(string.Format("level-{0}-player", levelName), 0) == 1 ? "True" : "False";
        data[3] = (SecurePlayerPrefs.GetInt(string.Format ("level-{0}-completed", levelName), 0) == 1) ? "True" : "False";
        data[4] = SecurePlayerPrefs.GetString (string.Format ("level-{0}-award", levelName), string.Empty);
        data[5] = SecurePlayerPrefs.GetFloat(string.Format ("level-{0}-besttime", levelName), 0.0f).ToString();
        return data;
    }

    public void setPrefs(String[] levelData){
        // Expects six fields. Boolean.Parse throws unless fields 2 and 3 read True or False in any
        // case, and float.Parse throws on a malformed field 5.
        Debug.Log("Setting preferences for: " + levelData[1] + " namely: " + levelData[2] + " " + levelData[3] + " " + levelData[4] + " " + levelData[5]);
        //Save Player
        SecurePlayerPrefs.SetInt(string.Format("level-{0}-player", levelData[1]), Boolean.Parse(levelData[2]) ? 1 : 0);
        //Save Completed
        SecurePlayerPrefs.SetInt(string.Format("level-{0}-completed", levelData[1]), Boolean.Parse(levelData[3]) ? 1 : 0);
        //Save Medal
        SecurePlayerPrefs.SetString(string.Format("level-{0}-award", levelData[1]), levelData[4]);
        //Save High Score
        SecurePlayerPrefs.SetFloat(string.Format("level-{0}-besttime", levelData[1]), float.Parse(levelData[5]));
        SecurePlayerPrefs.Save();
    }

    public void WriteToFile(string text)
    {
        // Both files are written only when cloud is enabled for account and app; otherwise not
        // even the local copy is updated.
        if (SteamRemoteStorage.IsCloudEnabledForAccount() && SteamRemoteStorage.IsCloudEnabledForApp())
        {
            Byte[] buffer = Encoding.UTF8.GetBytes(text);
            FileStream fileStream = new FileStream(Application.persistentDataPath + "\\" + SAVE_FILE_NAME, FileMode.Create);
            BinaryWriter binaryWriter = new BinaryWriter(fileStream);
            binaryWriter.Write(buffer);
            binaryWriter.Close();

            Byte[] steamBuff = Encoding.UTF8.GetBytes(text);
            UGCFileWriteStreamHandle_t writeStream = SteamRemoteStorage.FileWriteStreamOpen(SAVE_FILE_NAME);
            Debug.Log("Cloud: Writing status: " + SteamRemoteStorage.FileWriteStreamWriteChunk(writeStream, steamBuff, steamBuff.Length));
            SteamRemoteStorage.FileWriteStreamClose(writeStream);
        }
    }
    
    //If false read from client, otherwise from server
    public String ReadFromText(bool fromServer){
        if (!fromServer)
        {
            // Throws if the local file is missing; Start only calls this after clientHasSaveFile.
            Byte[] array = File.ReadAllBytes(Application.persistentDataPath + "\\" + SAVE_FILE_NAME);
            return Encoding.UTF8.GetString(array);
        }
        else {
            Int32 fileSize = 0;
            // Reads the remote file at index 0, whatever its name, into a buffer of its reported
            // size.
            String cloudFileName = SteamRemoteStorage.GetFileNameAndSize(0, out fileSize);
            Byte[] serverBytes = new Byte[fileSize];
            Debug.Log("Cloud: read " + SteamRemoteStorage.FileRead(cloudFileName, serverBytes, fileSize) + " bytes from cloud, size: " + fileSize);
            return Encoding.UTF8.GetString(serverBytes);
        }
    }

}

class Data {
    
    private int shrinkCount;
    private int growCount;
    private List<LevelCollectionData> levelCollectionData;

    public Data()
    {
        levelCollectionData = new List<LevelCollectionData>();
        // Without a LevelManager the list stays empty, and PrintAll returns an empty string.
        if (LevelManager.Instance != null)
        {
            for (int i = 0; i < LevelManager.Instance.GetLevelCollectionCount(); i++)
            {
                AddData(LevelManager.Instance.GetLevelCollection(i));
            }
            PrintAll();
        }
        else {
            Debug.LogError("Could not find LevelManager");
        }
    }

    #region Properties

    public int ShrinkCount
    {
        get { return shrinkCount; }
    }

    public int GrowCount
    {
        get { return growCount; }
    }

    #endregion

    private void AddData(LevelCollection collection)
    {
        levelCollectionData.Add(new LevelCollectionData(collection));
    }


    /// <summary>
    /// Each level adds one line ending in '\n', so the text ends with a newline and splitting it
    /// yields a trailing empty part.
    /// </summary>
    public String PrintAll()
    {
        String allData = string.Empty;
        for (int k = 0; k < levelCollectionData.Count; k++)
        {
            for (int l = 0; l < levelCollectionData[k].levels.Count; l++)
            {
                allData += levelCollectionData[k].levels[l].GetDataText();
                allData += "\n";
            }
        }

        return allData;
    }
}

class LevelCollectionData {

	public List<LevelData> levels;

	public LevelCollectionData(LevelCollection collection){
		levels = new List<LevelData>();
		for (int j = 0; j < collection.levels.Count; j++){
			AddLevel(collection.levels[j]);
		}
	}

	private void AddLevel(LevelInfo info){

        levels.Add(new LevelData(info.number, info.name, info.Award, info.BestTime, info.Completed, info.Played));
	}

}

class LevelData {

    private bool played;
    private bool completed;
    private float bestTime;
    private LevelInfo.AwardType award;
    public string number = string.Empty;
    public string levelName = string.Empty;

    public LevelData(){
		number = String.Empty;
		levelName = string.Empty;
		award = LevelInfo.AwardType.None;
        bestTime = 0f;
        completed = false;
        played = false;
		Print();
	}

    public LevelData(String nr, String name, LevelInfo.AwardType m_Award, float m_BestTime, bool m_Completed, bool m_Played)
    {
        number = nr;
		levelName = name;
		award = m_Award;
		bestTime = m_BestTime;
		completed = m_Completed;
		played = m_Played;
		Print();
	}

    #region Properties

    public bool Played
    {
        get { return played; }
    }

    public bool Completed
    {
        get { return completed; }
    }

    public float BestTime
    {
        get { return bestTime; }
    }

    public LevelInfo.AwardType Award
    {
        get { return award; }
    }

    #endregion

    public void Print()
    {
	}

	public String GetDataText(){
        // Example: a played, completed level 3 named Intro with no award and best time 12.5 gives
        // 3_Intro_True_True_None_12.5; the award is the enum member's name.
        return (number).ToString() +"_"+ (levelName).ToString() + "_" + Played.ToString() +"_"+ Completed.ToString() + "_" + (Award).ToString() + "_" + (BestTime).ToString();
	}
}
