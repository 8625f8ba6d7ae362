using System.Collections.Generic;
using UnityEngine;

// キャラごとの画像名とパラパラアニメの設定（画像はResources/chara/）
public class chara_spriteData : ScriptableObject
{
	/// <summary>indexはキャラID</summary>
	public List<Param> chara = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		public string idleImgName;

		public string[] walkImgName;
		public float walkAnimeSpeed;

		public string[] eatImgName;
		public float eatAnimeSpeed;
		public int eatMaxIntervalCount;
		public float eatInterval;

		public string[] playImgName;
		public float playAnimeSpeed;
		public int playMaxIntervalCount;
		public float playInterval;
	}
}
