/*
 * One scrolling text item. setContetnsAndsow places it at a vertical offset and computes two x
 * thresholds. Update then moves it left at 100 units per second, fires the center callback once
 * when it passes the first threshold, and ends it past the second. endAnim returns it to its start
 * and idle state so the pool can reuse it.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class nikonikoTextPrefab : MonoBehaviour {

	public enum AnimState{
		idle,
		move,
		center
	}

	public UnityEvent centerCallBack;
	public UnityEvent endCallBack;
	[SerializeField]
	private RectTransform rect;
	[SerializeField]
	private Image imgRender;
	[SerializeField]
	private Text txtRender;
	[SerializeField]
	private Outline outLine;

	private Vector3 defaultPos = Vector3.zero;
	private Vector3 moveSpeed = new Vector3(100,0,0);

	private AnimState animeState;
	private float targetX;
	private float targetXForCenter;

	private void Update(){
		if (animeState == AnimState.idle)
			return;

		//進む
		rect.localPosition -=  (Time.deltaTime * moveSpeed);

		// Zero marks the center callback as already fired, so it fires once per run.
		if(targetXForCenter != 0){
			if(targetXForCenter > rect.localPosition.x){
				centerAnim ();
				targetXForCenter = 0f;
			}
		}


		//右辺と判定
		if (targetX > rect.localPosition.x) {
			// This also runs after the text has fully left the screen.
			endAnim ();
		}
	}

	/// <summary>
	/// The first call records the resting position that every later run starts from.
	/// </summary>
	public void setContetnsAndsow(float canvasWidth,string txt,float y,UnityAction centerCallBack = null,Sprite sprite = null,Color color = new Color(),UnityAction endCallBack = null){
		if (defaultPos == Vector3.zero)
			defaultPos = rect.localPosition;

		gameObject.SetActive (true);

		this.centerCallBack.RemoveAllListeners ();
		this.endCallBack.RemoveAllListeners ();

		imgRender.sprite = sprite;

		//spriteがなければ非表示
		imgRender.gameObject.SetActive (sprite != null);

		//フォントのアウトラインカラー
		Color c = Color.black;
		c.a = 0.8f;
		outLine.effectColor = c;

		txtRender.text = txt;

		//色が指定されていなかったら白い色
		if (color == new Color ()) {
			// The all-zero default color means no color was given.
			txtRender.color = Color.white;
		} else {

			//フォントが黒の時黒いアウトラインはみにくいので白に
			if (color == Color.black) {
				c = Color.white;
				c.a = 0.8f;
				outLine.effectColor = c;
			}

			txtRender.color = color;
		}

		Vector3 pos = defaultPos;
		pos.y += y;
		rect.localPosition = pos;

		if (centerCallBack != null)
			this.centerCallBack.AddListener (centerCallBack);

		if (endCallBack != null)
			this.endCallBack.AddListener (endCallBack);

		//文字数を考慮して画面外に行くようにしておく
		targetX = 60f + txtRender.preferredWidth + canvasWidth;
		// The end point is the start minus the margin, text width and canvas width. A start of 0
		// with 200-wide text on a 1080 canvas gives -1340, reached in about 13.4 s.
		targetX = rect.localPosition.x - targetX;
		//真ん中
		targetXForCenter = rect.localPosition.x - 60;

		// A single short line counts as centered at its midpoint, e.g. -160 for 200-wide text. A
		// wrapped or wide text counts as centered at its end.
		if (txtRender.preferredHeight < 70 && txtRender.preferredWidth < 650f) {
			//文字の真ん中で真ん中扱い
			targetXForCenter -= (txtRender.preferredWidth * 0.5f);

		} else {

			//改行された時は　その行の最後を中央扱いに
			targetXForCenter -= txtRender.preferredWidth;
		}

		animeState = AnimState.move;
	}

	public AnimState animState(){
		return animeState;
	}

	//ちょうど真ん中に来ました
	public void centerAnim(){
		animeState = AnimState.center;
		centerCallBack.Invoke ();
	}

	public void endAnim(){

		// Ending an idle item is a no-op, so it is safe to call on every pooled item.
		if (animeState == AnimState.idle)
			return;

		//説明と違いますがstop代わりに位置を戻して非表示
		rect.localPosition = defaultPos;
		txtRender.text = null;
		gameObject.SetActive (false);
		// The state becomes idle before the end callback runs, so the listener already sees this
		// item as reusable.
		animeState = AnimState.idle;
		endCallBack.Invoke ();
		centerCallBack.RemoveAllListeners ();
		endCallBack.RemoveAllListeners ();
	}
}
