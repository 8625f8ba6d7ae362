/*
 * Keeps at most one menu panel open, tracked in nowOpen, over a shared black background. show
 * closes whatever is open before activating the requested panel. It hides the ad icon for the
 * store, chara, story and level panels, reports the view to analytics and counts store and chara
 * openings toward interstitial ads. close hides the panel and the background, and restores the
 * icon for those same four panels.
 */
using UnityEngine;
using UnityEngine.UI;

public class animateMenuPanels : MonoBehaviour {

	[SerializeField]
	private Animator anim;
	[SerializeField]
	private Image blackBg;
	[SerializeField]
	private GameObject store;
	[SerializeField]
	private GameObject charaPanel;
	[SerializeField]
	private GameObject storyPanel;
	[SerializeField]
	private GameObject flyerPanel;
	[SerializeField]
	private GameObject levelPanel;
	[SerializeField]
	private GameObject infoPanel;
	[SerializeField]
	private GameObject buyCoinPanel;


	private int showForInterCount;
	/// <summary>
	/// Chooses the ad action on the next even count: false shows, true loads.
	/// </summary>
	private bool loadOrShowAd;
	private panelName nowOpen = panelName.empty;
	private System.Text.StringBuilder sb = new System.Text.StringBuilder ();

	public panelName nowOpenPage{
		get{
			return nowOpen;
		}
	}

	/// <summary>
	/// Passing panelName.empty closes the open panel and opens nothing, since no case or analytics
	/// call matches empty. Asking for the panel that is already open does nothing.
	/// </summary>
	public void show(panelName name){

		//名前が同じであれば何もない
		if (nowOpen != name) {
			//名前が違かった時　とじないと次開けないので
			close (nowOpen);
		} else if (nowOpen == name) {
			//名前が同じなら何もない
			return;
		}

		nowOpen = name;



		//何もないとき以外は黒背景の表示
		if (nowOpen != panelName.empty) {
			blackBg.gameObject.SetActive (true);
		}

		//二回なら広告表示
		countEndShowInterstitial(name);



		switch (name) {
		case panelName.store:
			adsManager.instance.iconSetActive (false);
			store.SetActive (true);
			break;
		case panelName.chara:
			adsManager.instance.iconSetActive (false);
			charaPanel.SetActive (true);
			break;
		case panelName.story:
			adsManager.instance.iconSetActive (false);
			storyPanel.SetActive (true);
			break;
		case panelName.flyer:
			flyerPanel.SetActive (true);
			break;
		case panelName.level:
			adsManager.instance.iconSetActive (false);
			levelPanel.SetActive (true);
			break;
		case panelName.info:
			infoPanel.SetActive (true);
			break;
		case panelName.buyCoin:
			buyCoinPanel.SetActive (true);
			break;
		}

		// The coin and flyer panels are reported as purchase pages, and every other panel by its
		// enum name.
		if (nowOpen != panelName.empty) {
			if(nowOpen == panelName.buyCoin){
				googleAnalytics.showIAPPage ("coin");
			} else if (nowOpen == panelName.flyer){
				googleAnalytics.showIAPPage ("ticket");
			} else {
				googleAnalytics.openPanel (nowOpen.ToString ());
			}
		}
	}

	/// <summary>
	/// Only the store and chara panels count. From a fresh start, the 2nd such opening shows an
	/// interstitial, the 4th loads one, the 6th shows again, and so on.
	/// </summary>
	public void countEndShowInterstitial (panelName panel){
		
		switch(panel){
		case panelName.store:
		case panelName.chara:

			showForInterCount++;

			//2回目ごとに広告のロードと表示を交互に行う
			if(showForInterCount % 2 == 0){

				//ロード
				if(loadOrShowAd){
					admobManager.instance.loadInterstitial ();
					loadOrShowAd = false;
				} 
				//表示
				else
				{
					admobManager.instance.showInterstitial ();
					loadOrShowAd = true;
				}
			}
			break;
		}

	}

	/// <summary>
	/// nowOpen is cleared whatever name is passed, and the black background is always hidden.
	/// </summary>
	public void close(panelName name){

		nowOpen = panelName.empty;

		switch (name) {
		case panelName.store:
			store.SetActive (false);

			//アイコン表示
			adsManager.instance.iconSetActive (true);
			break;
		case panelName.chara:
			charaPanel.SetActive (false);

			//アイコン表示
			adsManager.instance.iconSetActive (true);
			break;
		case panelName.story:
			storyPanel.SetActive (false);

			//アイコン表示
			adsManager.instance.iconSetActive (true);
			break;
		case panelName.flyer:
			flyerPanel.SetActive (false);
			break;
		case panelName.level:
			levelPanel.SetActive (false);
			adsManager.instance.iconSetActive (true);
			break;
		case panelName.info:
			infoPanel.SetActive (false);
			break;
		case panelName.buyCoin:
			buyCoinPanel.SetActive (false);
			break;
		}

		blackBg.gameObject.SetActive (false);
	}

	//ストアを誘導するメッセージ表示
	public void showMoneyRecommend(){

		// The coin count is grouped in thousands, e.g. 1234567 becomes 1,234,567. The shared
		// builder is emptied once its text is handed to the box.
		sb.Append ("<size=18>現在の所持コイン\n<b>");
		sb.AppendFormat ("{0:#,0}",gameManager.instance.money);
		sb.Append ("</b></size>\nコインが足りないようです。\n購入しますか？");
		yesNobox.instance.setText (sb.ToString (), "購入する", "購入しない");
		sb.Length = 0;
		// Only the yes button gets a handler, and it opens the coin purchase panel.
		yesNobox.instance.setEvent (() => {
			show (panelName.buyCoin);
		}, null);
		yesNobox.instance.setActive (true);

	}

}
