/*
 * Shows a money change as text and plays its animation.
 */
using UnityEngine;

public class field_howGetMoney : MonoBehaviour {
	[SerializeField]
	private Animator anim;
	[SerializeField]
	private UnityEngine.UI.Text getMoneyUI;


	readonly private int anim_how_getMoney = Animator.StringToHash ("how_getMoney");
	private System.Text.StringBuilder sb = new System.Text.StringBuilder();

	public void howGetMoney(int money){

		// Only positive amounts get an explicit plus: 1500 shows "+1,500", -200 shows "-200", and
		// 0 shows "0".
		string signTxt = money > 0 ? "+" : string.Empty;

		sb.Append (signTxt);
		sb.AppendFormat ("{0:#,0}",money);

		getMoneyUI.text = sb.ToString ();

		sb.Length = 0;

		anim.SetTrigger (anim_how_getMoney);

	}
}
