// Stand-in for PlayerPrefsUtility, an add-on that keeps lists in PlayerPrefs.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsUtility {
	public static void SaveList<T>(string key, List<T> value) {
		PlayerPrefs.SetString(key, string.Join(",", value));
	}

	public static List<T> LoadList<T>(string key) {
		string saved = PlayerPrefs.GetString(key, string.Empty);
		return saved == string.Empty ? new List<T>() : saved.Split(',').Select(s => (T)Convert.ChangeType(s, typeof(T))).ToList();
	}
}
