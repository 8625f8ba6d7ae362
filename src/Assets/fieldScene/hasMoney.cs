/*
 * Displays the player's coins. ShowMoney adds to the target and counts the shown value up in a
 * coroutine, while loadMoney sets the value immediately.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class hasMoney : MonoBehaviour {


	[SerializeField]
	private UnityEngine.UI.Text moneyUI;
	[SerializeField]
	private Animator anim;

	private int showMoney;
	private int tempMoney;
	private bool isLoop;
	readonly private int anim_money_txt = Animator.StringToHash ("money_txt");
	private System.Text.StringBuilder sb = new System.Text.StringBuilder ();
	private WaitForSeconds
	countAnimWaitTime = new WaitForSeconds(0.01f);

	/// <summary>
	/// A coroutine already running picks up the raised target, so only one count-up runs at a time.
	/// </summary>
	public void ShowMoney(int _money){
		showMoney += _money;

		anim.SetTrigger (anim_money_txt);

		if (!isLoop) {
			StartCoroutine (countAnim ());
		}
	}

	public void loadMoneyAndAnim (int addMoney){
		anim.SetTrigger (anim_money_txt);
		loadMoney (addMoney);
	}

	//ロード時など　起動時一回だけの呼び出し
	public void loadMoney(int _money){

		// Both the target and the shown value move together, so nothing counts up.
		showMoney += _money;
		tempMoney = showMoney;
		sb.AppendFormat ("{0:#,0}",showMoney);
		moneyUI.text = sb.ToString ();
		sb.Length = 0;
	}

	private IEnumerator countAnim(){
		isLoop = true;

		while(true){
			if(showMoney > tempMoney){
				// Steps of 3 every 0.01 s: 100 → 110 shows 103, 106, 109, 112 and then settles on
				// 110. A lower target skips straight to the else branch.
				tempMoney += 3;
				sb.AppendFormat ("{0:#,0}",tempMoney);
				moneyUI.text = sb.ToString ();
				sb.Length = 0;
			} else {
				tempMoney = showMoney;

				sb.AppendFormat ("{0:#,0}",showMoney);

				moneyUI.text = sb.ToString ();

				sb.Length = 0;

				break;
			}

			yield return countAnimWaitTime;
		}

		isLoop = false;
	}
}
