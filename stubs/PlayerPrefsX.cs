// Stand-in for PlayerPrefsX, an add-on that keeps bools and arrays in PlayerPrefs.
using System;
using System.Linq;
using UnityEngine;

public static class PlayerPrefsX {
	public static void SetBool(string key, bool value) {
		PlayerPrefs.SetInt(key, value ? 1 : 0);
	}

	public static bool GetBool(string key, bool defaultValue) {
		return PlayerPrefs.GetInt(key, defaultValue ? 1 : 0) == 1;
	}

	public static void SetBoolArray(string key, bool[] values) {
		PlayerPrefs.SetString(key, string.Join(",", values));
	}

	public static bool[] GetBoolArray(string key, bool defaultValue, int defaultSize) {
		return GetArray(key, defaultValue, defaultSize, bool.Parse);
	}

	public static void SetIntArray(string key, int[] values) {
		PlayerPrefs.SetString(key, string.Join(",", values));
	}

	public static int[] GetIntArray(string key, int defaultValue, int defaultSize) {
		return GetArray(key, defaultValue, defaultSize, int.Parse);
	}

	// A missing key gives defaultSize copies of the default; a saved array keeps its saved length.
	private static T[] GetArray<T>(string key, T defaultValue, int defaultSize, Func<string, T> parse) {
		if (!PlayerPrefs.HasKey(key)) {
			return Enumerable.Repeat(defaultValue, defaultSize).ToArray();
		}
		return PlayerPrefs.GetString(key).Split(',').Select(parse).ToArray();
	}
}
