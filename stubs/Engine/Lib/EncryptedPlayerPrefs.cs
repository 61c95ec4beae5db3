// Stand-in for EncryptedPlayerPrefs as this project uses it: values in PlayerPrefs with a check value made with keys.
using System;
using System.Security.Cryptography;
using System.Text;
using UnityEngine;

public static class EncryptedPlayerPrefs
{
	public static string[] keys;

	static string CheckKey(string key) { return "check." + key; }

	static string Check(string key, string value)
	{
		string text = key + "\n" + value + "\n" + string.Join("\n", keys ?? new string[0]);
		return Convert.ToHexString(MD5.HashData(Encoding.UTF8.GetBytes(text))).ToLowerInvariant();
	}

	public static bool HasKey(string key) { return PlayerPrefs.HasKey(key) && PlayerPrefs.HasKey(CheckKey(key)); }

	public static void SetString(string key, string value)
	{
		PlayerPrefs.SetString(key, value);
		PlayerPrefs.SetString(CheckKey(key), Check(key, value));
	}

	public static string GetString(string key) { return GetString(key, ""); }

	public static string GetString(string key, string defaultValue)
	{
		if (!HasKey(key)) return defaultValue;
		string value = PlayerPrefs.GetString(key);
		return PlayerPrefs.GetString(CheckKey(key)) == Check(key, value) ? value : defaultValue;
	}
}
