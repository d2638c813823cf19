/*
 * A ScriptableObject asset that holds ending rows in named sheets. ResultManager shows the info of
 * the row at list index id on sheet 0, so an ending's id is its row position.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity_EndList : ScriptableObject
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
		/// <summary>
		/// The bounds come in min and max pairs for parameters 0 to 3.
		/// </summary>
		public int param0_min;
		public int param0_max;
		public int param1_min;
		public int param1_max;
		public int param2_min;
		public int param2_max;
		public int param3_min;
		public int param3_max;
		public string imgName;
		public int success;

	}
}
