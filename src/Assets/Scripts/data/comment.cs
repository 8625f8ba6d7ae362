using System.Collections.Generic;
using UnityEngine;

// おすもうさんの発言。シートごとに1行1発言
public class comment : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet> ();

	[System.Serializable]
	public class Sheet
	{
		/// <summary>シート名（commentSheetNameと同じ名前）</summary>
		public string name;
		public List<Param> list = new List<Param> ();
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>発言ID（同じidが並んでいたらランダム）</summary>
		public int id;
		public string comment;
		/// <summary>文字色（commentManager.txtColorのindex）</summary>
		public int commentChara;
		/// <summary>アイコン（commentManager.spritesのindex、-1は無し）</summary>
		public int commentImg;
	}
}
