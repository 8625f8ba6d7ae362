using System.Collections.Generic;
using UnityEngine;

// アイテム（おもちゃ）情報。エクセルから読み込んだデータ
public class status_item : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		/// <summary>アイテムID（paramのindexと同じ）</summary>
		public int sprite;
		public string name;
		/// <summary>説明文</summary>
		public string disc;
		/// <summary>値段</summary>
		public int price;
		/// <summary>遊んだおすもうさんが置いていくコイン</summary>
		public int money;
		/// <summary>Resources/item/の画像名</summary>
		public string spriteImg;
		/// <summary>1=室内用 0=室外用</summary>
		public int inOrOut;
		/// <summary>このアイテムで遊ぶキャラID</summary>
		public int[] playCharaID;
	}
}
