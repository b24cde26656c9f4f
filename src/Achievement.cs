/*
 * Tracks one achievement's progress in PlayerPrefs under the key's name, plus a sync flag under
 * that name with "isSynced" appended. Progress only rises and stays within zero to the target.
 */
using UnityEngine;
public class Achievement
{
    public uint Id;
    public string Name = string.Empty;
    public string Description = string.Empty;
    private AchievementKey key;
    private int target;
    public Achievement(AchievementKey key, int target, string name, string description, uint id)
    {
        // make sure the string keys are in our playerpref list, if not, set them to 0
        bool hasKey = PlayerPrefs.HasKey(key.ToString());
        if (!hasKey)
        {
            PlayerPrefs.SetInt(key.ToString(), 0);
        }

        // Both entries are seeded to 0 only when absent, so saved progress survives constructing
        // the object again each run.
        hasKey = PlayerPrefs.HasKey(key.ToString() + "isSynced");
        if (!hasKey)
        {
            PlayerPrefs.SetInt(key.ToString() + "isSynced", 0);
        }

        this.key = key;
        this.target = target;
        this.Name = name;
        this.Description = description;
        this.Id = id;
    }


    public AchievementKey Key
    {
        get { return this.key; }
    }

    public int Value
    {
        get { return PlayerPrefs.GetInt(this.key.ToString(), 0); }
        set
        {
            // Example: target 25, stored 10; setting 30 clamps to 25 and is stored, while setting
            // 5 is ignored because it does not exceed 10. Any stored increase marks the value
            // unsynced.
            var actualValue = Mathf.Clamp(value, 0, this.target);
            if (actualValue > PlayerPrefs.GetInt(this.key.ToString()))
            {
                PlayerPrefs.SetInt(this.key.ToString(), actualValue);
                PlayerPrefs.SetInt(this.key.ToString() + "isSynced", 0);
            }
        }
    }

    public int Target
    {
        get { return target; }
    }

    public bool isSynced
    {
        get { return PlayerPrefs.GetInt(this.key.ToString() + "isSynced") > 0; }
        set { PlayerPrefs.SetInt(this.key.ToString() + "isSynced", value ? 1 : 0); }
    }

    public bool completed
    {
        get { return PlayerPrefs.GetInt(this.key.ToString()) >= target; }
    }
}
