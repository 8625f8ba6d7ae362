/*
 * Turns taps on the add button into new characters. Each tap advances a progress bar from the
 * healthBar base, and passing the click limit spawns a character that is shown in a small popup. A
 * flyer switches to automatic mode: a coroutine calls add on a timer, shows the saved remaining
 * time on the button, and restores the button once that time drops below zero. While the field is
 * full, add instead starts a coroutine that warns once and keeps the buttons locked until there is
 * room.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// クリックで新しいキャラを追加します
/// </summary>
public class clickAddChara : healthBar
{
	[SerializeField]
	private GameObject progressBarParent;
	[SerializeField]
	private miniObj_clickAddChara miniObj;
	[SerializeField]
	private UnityEngine.UI.Button addCharaBtn;
	[SerializeField]
	private UnityEngine.UI.Image addCharaBtnRender;
	[SerializeField]
	private Sprite[] freeAutoClcikSprite;
	[SerializeField]
	private Sprite[] buyAutoClcikSprite;
	[SerializeField]
	private UnityEngine.UI.Button flyerBtn;
	[SerializeField]
	private UnityEngine.UI.Text timeTxt;
	[SerializeField]
	private float btnAnimateTime;

	/// <summary>
	/// Taps toward the next spawn, shared by manual taps and both automatic loops.
	/// </summary>
	private int clickCount;
	private Vector2 rectDefaultSize = Vector2.zero;
	[HideInInspector]
	public bool isStartAutoSpown{ get; private set;} //フライヤーでのautoスポーン中ならtrue
	private Sprite defaultSprite;
	/// <summary>
	/// The last remaining time written to the text, so the text is rewritten only when the saved
	/// value changes. Both loops share it.
	/// </summary>
	private int currentAddCharaTime;
	//自動クリックのコルーチン
	private Coroutine animeCorutine;
	private RectTransform spriteRect;
	private bool maxFieldCharaStartColutine;

	protected override void Awake()
	{	
		spriteRect = addCharaBtnRender.gameObject.GetComponent<RectTransform>();
		// The default size is captured before any flyer enlarges the button, so the loops can
		// restore it.
		rectDefaultSize = spriteRect.sizeDelta;

		isStartAutoSpown = false;
		maxHelth = fieldSean.instance.CharaSpownMaxClickCount;
		base.Awake ();
		progressBarParent.SetActive (false);
		addCountAndMoveBar (clickCount, true);

		defaultSprite = addCharaBtnRender.sprite;

		// Resumes a flyer still running in saved data. The free flyer wins if both have time left.
		if (dataManager.instance.systemSaveObj.freeAddCharaTime > 0) {
			showCountDownObj (flyerType.free);
		} else if (dataManager.instance.systemSaveObj.buyAddCharaTime > 0) {
			showCountDownObj (flyerType.buy);
		}
	}

	public void startCountDown(flyerType type){
		showCountDownObj (type);
		addCharaBtn.interactable = false; //自動キャラスポーン中はクリックしてスポーンキャラを追加できないように
		gameManager.instance.addCharaCountDown (type,-1);
	}

	//フライヤーで自動クリック時のボタンアニメ
	private void showCountDownObj(flyerType type){

		flyerBtn.interactable = false;

		int count = 0;
		int Length = type == flyerType.free ? freeAutoClcikSprite.Length : buyAutoClcikSprite.Length;

		//渡されてきたタイプは 0→freeのフライヤー 1→buyのフライヤー に利用しているので
		//それに対応するSpriteを読み込む

		//ボタンを大きくしてアニメーション早目に
		spriteRect.sizeDelta *= 1.3f;

		// The button was just scaled by 1.3, e.g. 100×100 to 130×130. The end of either loop
		// restores the captured default.
		animeCorutine = StartCoroutine(fieldSean.instance.loop (btnAnimateTime,()=>{
			if(type == flyerType.free){
				addCharaBtnRender.sprite = freeAutoClcikSprite[count];
			} else {
				addCharaBtnRender.sprite = buyAutoClcikSprite[count];
			}
			count++;

			// Frames wrap around, so with four sprites the order is 0, 1, 2, 3, 0, and so on.
			if(count == Length) count = 0;
		}));
		timeTxt.gameObject.SetActive (true);
		timeTxt.text = gameManager.instance.secondToTimeFormat(type == flyerType.free ? gameManager.instance.StartFreeAddCharaTime : gameManager.instance.StartBuyAddCharaTime);

		// If a spawn loop is already running it keeps going, and only the animation and timer text
		// start again.
		if(isStartAutoSpown) return;

		if(type == flyerType.free){
			StartCoroutine (loopFree());
		} else {
			StartCoroutine (loopBuy());
		}
	}

	//無料フライヤーでの自動スポーン
	IEnumerator loopFree(){

		// The delay is read once below, so a change to the click speed applies only to the next
		// loop started.
		isStartAutoSpown = true;
		//タップ間隔を可変に
		WaitForSeconds waitTime = new WaitForSeconds (gameManager.instance.AutoClickCharaAddSpeed);

		while(true){

			yield return waitTime;

			if(dataManager.instance.systemSaveObj.freeAddCharaTime == -2){
				//stopを押していた時は中断
				continue;
			} else {

				add ();

				// Because unchanged ticks skip ahead, the end check runs only on a tick where the
				// saved time has just changed. add has already run on that tick.
				if (currentAddCharaTime == dataManager.instance.systemSaveObj.freeAddCharaTime)
					continue;

				currentAddCharaTime = dataManager.instance.systemSaveObj.freeAddCharaTime;
				timeTxt.text = gameManager.instance.secondToTimeFormat(dataManager.instance.systemSaveObj.freeAddCharaTime);

				//フライヤー効果終了
				if(currentAddCharaTime <= -1){

					addCharaBtn.interactable = true;
					timeTxt.gameObject.SetActive (false);

					if(animeCorutine != null){
						StopCoroutine(animeCorutine);
					}

					addCharaBtnRender.sprite = defaultSprite;
					spriteRect.sizeDelta = rectDefaultSize;

					// Leaving 0 stored means Awake finds no running free flyer next time.
					dataManager.instance.systemSaveObj.freeAddCharaTime = 0;

					isStartAutoSpown = false;
					flyerBtn.interactable = true;

					yield break;
				}

			}
		}
	}

	//購入フライヤーでの自動スポーン
	IEnumerator loopBuy(){

		isStartAutoSpown = true;

		WaitForSeconds waitTime = new WaitForSeconds (gameManager.instance.AutoClickCharaAddSpeed);

		while(true){

			yield return waitTime;



			if(dataManager.instance.systemSaveObj.buyAddCharaTime == -2){
				//stopを押していた時は中断
				continue;
			} else {
				add ();


				if (currentAddCharaTime == dataManager.instance.systemSaveObj.buyAddCharaTime)
					continue;

				currentAddCharaTime = dataManager.instance.systemSaveObj.buyAddCharaTime;
				timeTxt.text = gameManager.instance.secondToTimeFormat(dataManager.instance.systemSaveObj.buyAddCharaTime);

				//フライヤー効果終了
				if(currentAddCharaTime <= -1){

					addCharaBtn.interactable = true;
					timeTxt.gameObject.SetActive (false);

					if(animeCorutine != null){
						StopCoroutine(animeCorutine);
					}

					addCharaBtnRender.sprite = defaultSprite;
					spriteRect.sizeDelta = rectDefaultSize;


					dataManager.instance.systemSaveObj.buyAddCharaTime = 0;

					isStartAutoSpown = false;
					flyerBtn.interactable = true;

					yield break;
				}
			}
		}
	}

	//frieldのキャラが上限値まで行ったとき アラートを使って通知
	IEnumerator maxFieldChara(){

		// The flag keeps add from starting a second warning coroutine while this one runs.
		maxFieldCharaStartColutine = true;
		flyerBtn.interactable = false;
		NativeMessenger.ShowToast ("おすもうさんがいっぱいでこれ以上よべません");


		WaitForSeconds watTime = new WaitForSeconds (3);

		int count = 0;

		while(true){
			count++;
			flyerBtn.interactable = !fieldSean.instance.isCharaMax() && !isStartAutoSpown;
			addCharaBtn.interactable = !fieldSean.instance.isCharaMax() && !isStartAutoSpown;
			// Buttons are re-checked every 3 seconds. The coroutine can end no earlier than the
			// 14th pass, about 39 seconds in, and only once the field has room.
			if(count > 13 && !fieldSean.instance.isCharaMax()){
				maxFieldCharaStartColutine = false;
				yield break;
			}
			yield return watTime;
		}
	}

	//クリックで呼び出される
	public void add(){

		// A tap on a full field is neither counted nor spawned.
		if (fieldSean.instance.isCharaMax ()) {
			if(!maxFieldCharaStartColutine)
				StartCoroutine (maxFieldChara ());
			return;
		}

		if (clickCount == 0) {
			progressBarParent.SetActive(true);
		}

		clickCount++;

		addCountAndMoveBar (clickCount,true);

		// The count must exceed the limit, so with maxHelth at 10 the 11th tap spawns.
		if (clickCount > maxHelth) {
			
			clickCount = 0;

			progressBarParent.SetActive (false);

			fieldSean.chooseCharaID chara = fieldSean.instance.outSideSpownChara (null);

			miniObj.setCharaID (chara.charaID,chara.isNew);
			soundManager.instance.PlaySe ("add_osumousan",soundManger_clipState.SE_PRELOAD);
		}
	}
}
