using System.Collections.Generic;
using UnityEngine;

// レベル（目標）情報。エクセルから読み込んだデータ
// 1レベル = 目標の行がいくつか + complete の行
public class status_level : ScriptableObject
{
	public List<Param> param = new List<Param> ();

	[System.Serializable]
	public class Param
	{
		/// <summary>この行がふくまれるレベル</summary>
		public int level;
		/// <summary>目標の種類（completeならレベルのまとめ）</summary>
		public levelDataGoal goal;
		/// <summary>目標の数</summary>
		public int count;
		/// <summary>報酬の種類（emptyは無し）</summary>
		public levelDataGoal[] release;
		/// <summary>報酬のID（moneyならコイン数）</summary>
		public int[] release_count;
	}
}
