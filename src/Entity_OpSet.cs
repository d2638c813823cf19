/*
 * Holds the opening-sequence rows that OpEdManager steps through. The text splits into pages at
 * '#', and imgName, selectID and selectText split at '|'. When a choice lands on a row, param0 to
 * param3 are added to the parameters.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity_OpSet : ScriptableObject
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
		public int random;
		public int param0;
		public int param1;
		public int param2;
		public int param3;
		public string charName;
		public int dayCondi;
		public int groupCondi;
		public int addGroup;
	
	}
}
