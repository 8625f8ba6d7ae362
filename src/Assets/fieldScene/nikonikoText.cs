/*
 * Queues scrolling text messages and gives each one to a pooled item moving across one of three
 * horizontal lanes. A new message waits while any item is still moving, unless the previous one
 * has already passed the center. Each item reports reaching the center through centerEnd, which
 * releases the next queued message. setActive(false) drops the queue and stops every item.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class nikonikoText : MonoBehaviour {

	[SerializeField]
	private GameObject prefab;
	[SerializeField]
	private RectTransform myTransForm;
	[SerializeField]
	private Canvas canvas;

	private int posCounter;
	private bool isStandByOk;
	/// <summary>
	/// One queued message. A default Color is all zeros, which the item treats as white.
	/// </summary>
	private struct content{
		public string txt;
		public Sprite sprite;
		public Color color;
	}

	private float canvasWidth;

	[SerializeField]
	private List<nikonikoTextPrefab> prefabScripts = new List<nikonikoTextPrefab>();

	private List<content> contents = new List<content> ();
	private float[] targetY = new float[3];
	private bool activity = true;



	private void Awake(){
		foreach(Transform child in gameObject.transform){
			nikonikoTextPrefab script = child.GetComponent<nikonikoTextPrefab> ();
			prefabScripts.Add (script);
		}
	}

	/// <summary>
	/// Turning off also clears pending messages, so nothing resumes when it is turned back on.
	/// </summary>
	public void setActive(bool isShow){
		if (isShow) {
			activity = true;
		} else {
			activity = false;
			contents.Clear ();
			for(int i = 0; i < prefabScripts.Count;i++){
				prefabScripts [i].endAnim ();
			}
		}
	}

	private void Start(){
		//スケールでスクリーンの横幅を除算して最大値
		canvasWidth = Screen.width / canvas.scaleFactor;

		//スクリーンの縦を５で割り3箇所の予定位置決定
		float height = Screen.height / - canvas.scaleFactor / 5;
		// The lanes sit at negative offsets of a fifth of the scaled height. A 1000-pixel screen
		// at scale 1 gives -200, -400 and -600.
		float current = 0;

		for(int i = 0; i < targetY.Length;i++){
			current += height;
			targetY[i] = current;
		}
	}

	/// <summary>
	/// Sets the and show.
	/// 
	/// 第一引数→テキスト
	/// 第二引数→スプライト
	/// 第三引数→カラー
	///  
	/// 　色をしていしなかった時は白色にしておく
	/// </summary>
	/// <param name="txt">Text.</param>
	/// <param name="sprite">Sprite.</param>
	/// <param name="color">Color.</param>
	public void setAndShow (string txt,Sprite sprite = null,Color color = new Color()){
		// Messages arriving while inactive are discarded, not queued.
		if (!activity)
			return;

		content c;
		c.txt = txt;
		c.sprite = sprite;
		c.color = color;

		contents.Add (c);

		setAndShow ();
	}

	private void setAndShow(){
		// Without the standby flag, any non-idle item makes the message wait in the queue until
		// centerEnd drains it.
		if (prefabScripts.Count > 0) {
			if(!isStandByOk){
				//アニメーションしている数だけ繰り返す
				for (int i = 0; i < prefabScripts.Count; i++) {
					if (prefabScripts [i].animState () != nikonikoTextPrefab.AnimState.idle)
						return;
				}
			}
		} 
		show ();
	}

	private void show(){
		if (contents.Count == 0)
			return;

		// The standby flag is used up here, so the next message waits again until this item
		// reaches the center.
		isStandByOk = false;

		nikonikoTextPrefab obj = createInstance ();

		obj.setContetnsAndsow (canvasWidth,contents[0].txt, targetY [posCounter],centerEnd,contents[0].sprite,contents[0].color,animeEnd);

		//使ったリストは削除
		contents.RemoveAt (0);

		//他のオブジェクトに被さらないように上から順番に
		posCounter++;
		// Lanes rotate 0, 1, 2, 0, so consecutive messages do not overlap.
		if (posCounter == targetY.Length)
			posCounter = 0;
	}

	/// <summary>
	/// Runs when an item reaches the center. It either shows the next queued message or lets the
	/// next arrival show at once.
	/// </summary>
	private void centerEnd(){
		if (contents.Count == 0){
			isStandByOk = true;
		}
		else
			show ();
	}

	private void animeEnd(){
	}

	/// <summary>
	/// Reuses the first idle item. Otherwise it instantiates a new one under this object and adds
	/// it to the pool, so the pool only grows.
	/// </summary>
	private nikonikoTextPrefab createInstance(){
		if (prefabScripts.Count > 0) {
			for(int i = 0; i < prefabScripts.Count;i++){
				if (prefabScripts [i].animState () == nikonikoTextPrefab.AnimState.idle) {
					return prefabScripts [i];
				}
			}
		}

		GameObject baseObj = Instantiate (prefab, Vector3.zero,Quaternion.identity);
		baseObj.transform.SetParent (gameObject.transform,false);
		nikonikoTextPrefab script = baseObj.GetComponent<nikonikoTextPrefab> ();

		prefabScripts.Add (script);
		return script;
	}

}
