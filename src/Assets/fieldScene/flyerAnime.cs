/*
 * Plays the flyer cut-in: it loads named sprites through dataManager, shows only the renderer for
 * the flyer type, and cycles frames on fieldSean's timed loop. The animation stops by itself after
 * a set number of frames. Calling startAnime again, or with isStart false, stops the previous run
 * first.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class flyerAnime : MonoBehaviour {
	[SerializeField]
	private string[] freeSprites;
	[SerializeField]
	private string[] buySprites;
	[SerializeField]
	private float animeSpeed;
	[SerializeField]
	private int loopCount;
	[SerializeField]
	private UnityEngine.UI.Image freeRender;
	[SerializeField]
	private UnityEngine.UI.Image buyRender;
	[SerializeField]
	private GameObject blackBg;
	//「やめる」が押された時におわるように
	private Coroutine animeCorutine;



	public void startAnime(flyerType type,bool isStart = true){
		//終了
		if(animeCorutine != null)
			StopCoroutine(animeCorutine);

		blackBg.SetActive (isStart);


		// isStart false cancels the animation: the background is already hidden, and both
		// renderers are hidden too.
		if(!isStart){
			allObjectVisible (false);
			return;
		}

		int count = 0;
		int totalCount = 0;
		// The wrap length comes from the name list, and the loaded array is indexed with it.
		int Length = type == flyerType.free ? freeSprites.Length : buySprites.Length;

		showSwitchObject (type);

		//オートクリックしておすもうさんを追加した音
		soundManager.instance.PlaySe ("auto_add_osumousan",soundManger_clipState.SE);

		Sprite[] currentSprite = dataManager.instance.loadSprites (contentsType.flyer, 
			type == flyerType.free ? freeSprites : buySprites);

		animeCorutine = StartCoroutine (fieldSean.instance.loop (animeSpeed, ()=>{

			showSprite(type,currentSprite[count]);

			count++;

			if(count == Length) count = 0;

			//決められたループ回数
			totalCount++;
			// loopCount counts single frames, not whole cycles, so 12 with four sprites is three
			// cycles. A value of zero or less never matches, and the loop runs until stopped. The
			// lines below expect at least two loaded sprites.
			if(totalCount == loopCount && animeCorutine != null){
				objectVisible(type,false);
				//このメソッドが呼ばれたとき　spriteをnullにすると
				//おわりのモーションで透明状態になってくれる
				currentSprite[0] = null;
				currentSprite[1] = null;
				blackBg.SetActive(false);
				StopCoroutine(animeCorutine);
			}

		}));
	}

	private void allObjectVisible(bool isShow){
		freeRender.gameObject.SetActive (isShow);
		buyRender.gameObject.SetActive(isShow);
	}

	private void showSwitchObject(flyerType type){
		bool isFree = type == flyerType.free;
		freeRender.gameObject.SetActive (isFree);
		buyRender.gameObject.SetActive (!isFree);
	}


	private void objectVisible(flyerType type,bool isShow){
		if (type == flyerType.free) {
			freeRender.gameObject.SetActive (isShow);
		} else {
			buyRender.gameObject.SetActive (isShow);
		}
	}

	private void showSprite(flyerType type,Sprite sprite){
		if(type == flyerType.free){
			freeRender.sprite = sprite;
		} else {
			buyRender.sprite = sprite;
		}
	}

}
