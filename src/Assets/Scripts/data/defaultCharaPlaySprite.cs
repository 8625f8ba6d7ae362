using System.Collections.Generic;
using UnityEngine;

// デフォルトキャラ（キャラID 0）がアイテムで遊ぶ画像名とアニメ設定（画像はResources/chara/）
public class defaultCharaPlaySprite : ScriptableObject
{
	/// <summary>indexはアイテムID</summary>
	public List<Param> play = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		public string[] spriteImgName;
		public float playAnimeSpeed;
		public int playMaxIntervalCount;
		public float playInterval;
	}
}
