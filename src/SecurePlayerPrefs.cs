/*
 * Stores ints, floats and strings in PlayerPrefs in plain form, each with a check entry. A getter
 * returns the stored value only while that check still matches. The check entry's key and value
 * are Base64 SHA-256 hashes of the original key or value plus a per-type salt and the device
 * identifier. The setters write both entries, and the getters recompute the value hash and fall
 * back to the default on any mismatch.
 */
using UnityEngine;
using System.Security.Cryptography;
using System.Text;
using System;

public class SecurePlayerPrefs
{
	public static void Save()
	{
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Separate salts per type put the int, float and string check entries for the same key under
	/// different hashed names.
	/// </summary>
	private const string intKeySalt = "INT_KEY_SALT_PLACEHOLDER";
	private const string intValueSalt = "INT_VALUE_SALT_PLACEHOLDER";
	private const string floatKeySalt = "FLOAT_KEY_SALT_PLACEHOLDER";
	private const string floatValueSalt = "FLOAT_VALUE_SALT_PLACEHOLDER";
	private const string stringKeySalt = "STRING_KEY_SALT_PLACEHOLDER";
	private const string stringValueSalt = "STRING_VALUE_SALT_PLACEHOLDER";
	
	public static void SetInt(string key, int value)
	{
		// Add a salted hash of the correct non hashed key,
		// to compare agains on GetInt. We add salt to that hashed key.
		PlayerPrefs.SetString(GetHash(key + intKeySalt), GetHash(value + intValueSalt));
		// Add the encrypted value
		PlayerPrefs.SetInt(key, value);
	}
	
	public static void SetFloat(string key, float value)
	{
		PlayerPrefs.SetString(GetHash(key + floatKeySalt), GetHash(value + floatValueSalt));
		PlayerPrefs.SetFloat(key, value);
	}
	
	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(GetHash(key + stringKeySalt), GetHash(value + stringValueSalt));
		PlayerPrefs.SetString(key, value);
	}
	
	/// <summary>
	/// If the key was never set through SetInt, or either entry was edited, the hashes differ and
	/// defaultValue is returned.
	/// </summary>
	public static int GetInt(string key, int defaultValue = 0)
	{
		int value = PlayerPrefs.GetInt(key, defaultValue);
		return PlayerPrefs.GetString(GetHash(key + intKeySalt)) == GetHash(value + intValueSalt) ? value : defaultValue;
	}
	
	public static float GetFloat(string key, float defaultValue = 0)
	{
		float value = PlayerPrefs.GetFloat(key, defaultValue);
		return PlayerPrefs.GetString(GetHash(key + floatKeySalt)) == GetHash(value + floatValueSalt) ? value : defaultValue;
	}
	
	public static string GetString(string key, string defaultValue = "")
	{
		string value = PlayerPrefs.GetString(key, defaultValue);
		return PlayerPrefs.GetString(GetHash(key + stringKeySalt)) == GetHash(value + stringValueSalt) ? value : defaultValue;
	}
	
	/// <summary>
	/// Removes only the plain entry; the hashed check entry stays in PlayerPrefs.
	/// </summary>
	public static void DeleteKey(string key)
	{
		PlayerPrefs.DeleteKey(key);
	}
	
	public static bool HasKey(string key)
	{
		return PlayerPrefs.HasKey(key);
	}
	
	/// <summary>
	/// Because the device identifier is appended, check entries written on one device do not match
	/// on another, so copied prefs read back as defaults.
	/// </summary>
	private static string GetHash(string saltedString)
	{
		// SystemInfo.deviceUniqueIdentifier will supposely still be the same the next day
		return GetShaHash(saltedString + SystemInfo.deviceUniqueIdentifier);
	}

    public static string GetShaHash(string saltedString)
    {
        SHA256 sha = SHA256.Create();
        byte[] value = Encoding.UTF8.GetBytes(saltedString);
        byte[] hashedValue = sha.ComputeHash(value);
        sha.Clear();
        string hashedStringValue = Convert.ToBase64String(hashedValue);
        return hashedStringValue;
    }
}
