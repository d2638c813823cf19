/*
 * A ScriptableObject asset of ending-scene rows in named sheets. Each row has a text, the eventID
 * of the following row, image names, choice data and a speaker name.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity_EndSet : ScriptableObject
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
		public string text;
		public int nextID;
		public string imgName;
		public string selectID;
		public string selectText;
		public string charName;

	}

}
