using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Trophies, sorted by ascending day: each one is won when the best day count reaches its day.
/// </summary>
public class Entity_TrophyList : ScriptableObject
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
		public string Text;
		public int day;
	}
}
