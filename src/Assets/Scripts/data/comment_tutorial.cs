using System.Collections.Generic;
using UnityEngine;

// チュートリアル中のおすもうさんの発言
public class comment_tutorial : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		public string[] comment;
		/// <summary>文字色（commentManager.txtColorのindex）</summary>
		public int[] commentChara;
		/// <summary>アイコン（tutorialControler.spritesのindex、-1は無し）</summary>
		public int[] commentImg;
	}
}
