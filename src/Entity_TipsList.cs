/*
 * Holds the navigator tips for NaviManager. Row 0 of sheet 0 is a fixed message, Text may hold
 * |NAME|, and ImageNum selects the sprite Images/navi_N.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Entity_TipsList : ScriptableObject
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
		public int ID;
		public string Text;
		public int ImageNum;
	}
}
