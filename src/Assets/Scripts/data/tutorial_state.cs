/*
 * A ScriptableObject asset whose param list Unity serializes field by field; Param needs
 * [System.Serializable] for its entries to be saved.
 */
using System.Collections.Generic;
using UnityEngine;

// チュートリアルのページ（"_STRING_INT"は無し）
public class tutorial_state : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		/// <summary>ページの文章</summary>
		public string commentChara;
		/// <summary>Resources/other/tutorial/の画像名（無しなら大きい文字だけのページ）</summary>
		public string commentImg;
	}
}
