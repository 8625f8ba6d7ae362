using System.Collections.Generic;
using UnityEngine;

// キャラ（おすもうさん）情報。エクセルから読み込んだデータ
public class status_chara : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		/// <summary>キャラID（chara_spriteData.charaのindex）</summary>
		public int sprite;
		public string name;
		/// <summary>説明文</summary>
		public string disc;
		public int money;
	}
}
