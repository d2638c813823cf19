/*
 * A ScriptableObject asset that lists events by eventID in named sheets. Each row has a
 * description and a dayMin and dayMax pair.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity_EventList : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet> ();

	[Serializable]
	public class Sheet
	{
		public string name = string.Empty;
		public List<Param> list = new List<Param>();
	}

	[Serializable]
	public class Param
	{
		public int eventID;//ここがこのテキストデータファイルのメインキー
		public string info;
		public int dayMin;
		public int dayMax;
	}
}
