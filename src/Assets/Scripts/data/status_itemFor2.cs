using System.Collections.Generic;
using UnityEngine;

// テーブル、部屋、敷地拡張の情報。エクセルから読み込んだデータ
public class status_itemFor2 : ScriptableObject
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
		/// <summary>1=テーブル 2=部屋 3=敷地拡張</summary>
		public int type;
		/// <summary>テーブルならテーブル数、敷地拡張ならmoveAndZoomの値</summary>
		public int count;
		/// <summary>Resources/item2/の画像名（部屋の画像）</summary>
		public string spriteImg;
		/// <summary>Resources/item2/icon/の画像名</summary>
		public string spriteImgIcon;
	}
}
