using System.Collections.Generic;
using UnityEngine;

// おすもうさんの発言（1行で何発言か続けて出す）
public class comment_maltiple : ScriptableObject
{
	public List<Sheet> sheets = new List<Sheet> ();

	[System.Serializable]
	public class Sheet
	{
		/// <summary>シート名（commentSheetName_maltipleと同じ名前）</summary>
		public string name;
		public List<Param> list = new List<Param> ();
	}

	[System.Serializable]
	public class Param
	{
		/// <summary>キャラIDやアイテムID</summary>
		public int id;
		/// <summary>空の文字列が来たらそこで終わり</summary>
		public string[] comment;
		/// <summary>文字色（commentManager.txtColorのindex）</summary>
		public int[] commentChara;
		/// <summary>アイコン（commentManager.spritesのindex、-1は無し）</summary>
		public int[] commentImg;
	}
}
