using System.Collections.Generic;
using UnityEngine;

// ストーリー。同じidの行が1話分（最初の行がタイトル、そのあとがページ）
public class osumousan_main : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		/// <summary>ストーリーID</summary>
		public int id;
		/// <summary>文章（"none"なら表示しない）</summary>
		public string txt;
		/// <summary>Resources/story/の画像名</summary>
		public string imgName;
		/// <summary>0=ナレーション 1=ふきだし</summary>
		public int who;
		/// <summary>ふきだしの種類 1_a 2_a ... 4_d</summary>
		public string balloonType;
	}
}
