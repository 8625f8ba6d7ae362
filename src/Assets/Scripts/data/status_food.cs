using System.Collections.Generic;
using UnityEngine;

// 食品（りょうり）情報。エクセルから読み込んだデータ
public class status_food : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		/// <summary>食品ID（paramのindexと同じ）</summary>
		public int sprite;
		public string name;
		/// <summary>説明文</summary>
		public string disc;
		/// <summary>値段</summary>
		public int price;
		/// <summary>一皿食べるとコインボックスに入るコイン</summary>
		public int money;
		/// <summary>Resources/food/の画像名（ごはんあり）</summary>
		public string foodImgName;
		/// <summary>Resources/food/の画像名（からのお皿）</summary>
		public string foodEmptyImg;
	}
}
