/*
 * Tracks one plate's remaining servings and its sprite, both read from dataManager's food table by
 * foodID. A click goes through clcikFood, which refills an empty plate to two servings and fires
 * userClick. eat counts servings down. showEmptyFood switches to the empty sprite and raises
 * emptyFoodEvent, and outside of loading it also reports level-up progress and a tutorial. The
 * animator's startMove flag also marks the plate as empty and waiting for a click.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

// ご飯に関する処理
public class field_food : MonoBehaviour, IPointerClickHandler{

	[SerializeField]
	protected int foodID;
	// Inspector上で画像を設定することになる
	[SerializeField]
	protected GameObject countion;
	[SerializeField]
	protected SpriteRenderer render;
	[SerializeField]
	protected Animator anim;

	/// <summary>
	/// Servings left. It only drops through eat and is set again by clcikFood or showEmptyFood.
	/// </summary>
	private int nowEatCount;	// 食べられる数
	// クリックで食べられるようになる処理
	[HideInInspector]
	public UnityEvent userClick;
	// 食べられる数が0以下になった時の処理
	[HideInInspector]
	public UnityEvent emptyFoodEvent;

	// 次の移動アニメーションの処理
	private readonly int anim_startMove = Animator.StringToHash("startMove");

	// 値段。
	public int Money{
		get{
			return dataManager.instance.foodState.param[foodID].money;
		}
	}

	// コインボックスに表示するご飯の画像
	public Sprite Food{
		get{
			return dataManager.instance.loadSprite(contentsType.food, dataManager.instance.foodState.param[foodID].foodImgName);
		}
	}

	// ご飯探索
	public bool hasFood{ get; private set; }

	// [ ex: 0: coinBox_top, 1: coinBox_mid, 2: coinBox_bottom ]
	public int myposition{ get; set; }

	private void OnEnable(){
		setFoodID(foodID);
	}

	public void setFoodID(int id){
		foodID = id;
		// While inactive only the ID is stored; OnEnable calls this again to apply the sprite.
		if(!gameObject.activeInHierarchy){
			return;
		}
		// hasFood is false until the first click, so a plate that has never been filled gets the
		// empty look right after this.
		render.sprite = dataManager.instance.loadSprite(contentsType.food, dataManager.instance.foodState.param[foodID].foodImgName);
		// 0になったとき処理違いが生じる可能性があるので初期化時には処理関数を飛ばす。
		showEmptyFood(true);
	}

	// 食べた数を減らす処理
	public bool eat(){
		// Two servings go 2→1 (true) and then 1→0 (false). Further calls drive the count below
		// zero.
		nowEatCount -= 1;
		hasFood = nowEatCount > 0;
		return hasFood;
	}

	// 食べられる数を取得する処理
	public int getEatCount(){
		return nowEatCount;
	}

	// 食べられる数が0以下になたら呼ばれて、空の皿の表示にする処理。
	public void showEmptyFood(bool isLoad = false){
		// Returns at once while servings remain, so a plate turns empty only after eat has
		// reported false.
		if(hasFood){
			return;
		}
		nowEatCount = 0;
		hasFood = false;
		emptyFoodEvent.Invoke();
		// ロードということは新規でごはん設置みたいな誰かがタップした処理ではないということ。 満たされた時に二重にタスク進行しちゃうのを防ぐ。
		if(!isLoad){
			dataManager.instance.checkLevelUp(levelDataGoal.food, 1, true);
			gameManager.instance.tutorial(tutorialType.noGohan, 0);
		}
		// Setting startMove marks the plate as empty and clickable, which clcikFood checks.
		anim.SetBool(anim_startMove, true);
		countion.SetActive(true);
		render.sprite = dataManager.instance.loadSprite(contentsType.food, dataManager.instance.foodState.param[foodID].foodEmptyImg);
	}

	// インスペクター上で設定をして、設定したコンポーネントがイベントシステムからクリックが呼ばれた時に呼び出す処理。
	public void OnPointerClick(PointerEventData eventData){
		// The sound plays only when the click will actually refill the plate.
		if(anim.GetBool(anim_startMove)){
			soundManager.instance.PlaySe("table", soundManger_clipState.SE_PRELOAD);
		}
		clcikFood(2);
	}

	// ご飯をクリックして食べられるようにする処理。
	public void clcikFood(int foodCount = 2){
		// Ignores clicks on a plate that still has food, and counts of zero or less.
		if(!anim.GetBool(anim_startMove) || foodCount <= 0){
			return;
		}
		countion.SetActive(false);
		anim.SetBool(anim_startMove, false);
		nowEatCount = foodCount;
		hasFood = true;
		render.sprite = dataManager.instance.loadSprite(contentsType.food, dataManager.instance.foodState.param[foodID].foodImgName);
		userClick.Invoke();
	}

	public void setFoodCount(int foodCount){
		// Caps the count at two, so 5 becomes 2. Zero or negative counts are then rejected by
		// clcikFood.
		if(foodCount > 2){
			foodCount = 2;
		}
		clcikFood(foodCount);
	}
}
