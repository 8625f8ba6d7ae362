/*
 * Runs one eating seat, from taking a waiting character to sending it on. comChara takes the
 * character from beforeObj, uses one serving and walks the character here. When the character with
 * the matching ID touches the seat, the eat animation and the loop coroutine start. The loop waits
 * out the eating time, or stops early after nextMoveChara. It then hands the character to nextPos,
 * pays through coinBox, lowers the field count and resets the seat. eatCorutine is shared with
 * stopTime, which pauses and resumes that same enumerator. destroyCharaAndEatFood uses it too, to
 * stop eating early.
 */
using UnityEngine;
using System.Collections;

// キャラがご飯に座り何かしらの処理から次の処理をさせる処理
public class field_eat : fieldPos {
	
	// 待機用の次のポジションになる。
	[SerializeField]
	public waitingPos beforeObj;
	// Inspector上から設定を行う。
	[SerializeField]
	private string changeLayer;
	[SerializeField]
	private field_itemManager nextPos;
	[SerializeField]
	private field_coinBox coinBox;
	[SerializeField]
	private GameObject beforeTransitPos;
	[SerializeField]
	private GameObject[] goItemTransitPos;
	[SerializeField]
	private GameObject[] finishTransitPos;
	// 食べ終わったら次に行くときに、UIを表示せず一度次の相対座標にずらしてから次の場所へ行くかどうか
	public bool isNextGoTransit_before;
	// 食べ終わったら次に行くUIが表示される処理をするか。
	public bool isNextGoTransit; 

	// foodの実装。
	public field_food food;

	/// <summary>
	/// Detour offset, 0.3 right and 1 up from this seat, used when isNextGoTransit_before is set.
	/// </summary>
	private Vector3 addNextPos = new Vector3(0.3f, 1, 0f);

	// コルーチン用
	private WaitForSeconds waitTime = new WaitForSeconds(1);
	private IEnumerator eatCorutine;
	/// <summary>
	/// Set by nextMoveChara so the loop skips the rest of its wait.
	/// </summary>
	private bool justGoNext = false;

	// ご飯食べるのを再実行するかどうか
	private bool hasFood = true;

	public override void Awake(){
		base.Awake();
		// The array needs at least one element; an empty first slot falls back to this seat as the
		// final stop.
		if(finishTransitPos[0] == null){
			finishTransitPos[0] = gameObject;
		}

		// Subscribes stopTime so the time-stop event can pause and resume the eating coroutine.
		gameManager.instance.stopTimeEvent.AddListener(stopTime);
	}

	// 自分の持ち場から次の場所にお客さんを進める処理
	public override void startMoveChara(GameObject _chara, Vector2 pos){
		if(_chara == null){
			return;
		}
		chara charaScript = _chara.GetComponent<chara>();
		// レイヤー設定
		charaScript.changeSprite(changeLayer);
		// With the detour, the character goes to pos, then to the offset point, then to the seat.
		// Without it, pos is ignored and the character goes straight to the seat.
		if(isNextGoTransit_before){
			// isNextGoTransit_before が  true だとちょっと違う位置を挟んでから進む
			base.startMoveChara(_chara, pos);
			charaScript.addNextPosition((Vector2)(transform.position + addNextPos));
			charaScript.addNextPosition((Vector2)transform.position);
		}else{
			base.startMoveChara(_chara, transform.position);
		}
	}
	// 食べる処理
	protected override void OnTriggerEnter2D(Collider2D collider){
		base.OnTriggerEnter2D(collider);
		// ご飯に座った時の処理
		if(collider.tag == "chara"){
			// Only the character assigned by comChara starts eating; any other character passing
			// through is ignored.
			if(collider.gameObject.GetComponent<chara>().checkMyID == charaID){
				chara charaScript = chara.GetComponent<chara>();
				// 食べるアニメーションを開始する
				charaScript.startAnime(charaMoveState.eat);
				// The enumerator is kept so stopTime can pause and resume it and
				// destroyCharaAndEatFood can stop it.
				StartCoroutine(eatCorutine = loop(charaScript));
			}
		}
	}

	// 次に何をみるかを指定する。
	private IEnumerator loop(chara script){
		// Each pass waits one second and then counts down. For EatTime 3 the count goes 3→2→1→0
		// over three waits, and a fourth wait ends the loop, so eating takes about 4 seconds.
		float waitSecons = fieldSean.instance.EatTime;
		while(true){
			if(!justGoNext){
				yield return waitTime;
				if(waitSecons > 0){
					waitSecons--;
					continue;
				}
			}
			// 食べ終わり次の場所に進む処理 charaScript.next(); の処理のかなり簡易化している処理。
			if(chara != null){
				// 指定したフィールドから離れるキャラがどこにいくかの処理。
				GameObject[] goTransit = isNextGoTransit && goItemTransitPos.Length > 0 ? goItemTransitPos : null;
				nextPos.setCharaAndMoveToPosition(chara, charaID, orderLayer, goTransit, finishTransitPos);
				// 値段をコインボックスにセットする。
				coinBox.setAndShowCoins(food.Money, food.myposition);
				// キャラ数を減らす処理
				fieldSean.instance.charaDecrement(script.CharaID);
			}
			// Reached even when the character is already gone, so the seat is reset in both cases.
			init();
			// hasFood was set false in comChara when that serving was the last one. The empty
			// plate appears only after the character has left.
			if(!hasFood){
				hasFood = true;
				food.showEmptyFood();
			}
			// Cleared so the next character waits the full time and stopTime has nothing left to
			// resume.
			justGoNext = false;
			eatCorutine = null;
			break;
		}
	}

	public void nextMoveChara(){
		if(chara != null){
			justGoNext = true;
		}
	}

	/// <summary>
	/// Returns -1 while the seat is empty.
	/// </summary>
	public int getHasCharaID(){
		return chara == null ? -1 : chara.GetComponent<chara>().CharaID;
	}

	public bool comChara(){
		// キャラが待機場所に来ていって少なくとも座っている状態
		if(food.hasFood && chara == null && beforeObj.isMoveFinish){
			if(beforeObj != null){
				if(beforeObj.chara != null){
					// ご飯が空かどうか
					hasFood = food.eat();
					// ご飯に向かわせる
					chara = beforeObj.chara;
					// Taking over the ID lets the trigger check in OnTriggerEnter2D match this
					// character.
					charaID = beforeObj.charaID;
					// Frees the waiting spot so it can take the next character.
					beforeObj.init();
					// beforeTransitPos is used as the first stop only when isNextGoTransit_before
					// is on.
					startMoveChara(chara, beforeTransitPos.transform.position);
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// With a character present, this stops eating, destroys the character, pays, lowers the count
	/// and uses one more serving. With no character, it pays and uses a serving only when
	/// ifNobodyDestroyFood is true. showEmpty decides whether an emptied plate switches to the
	/// empty look now.
	/// </summary>
	public void destroyCharaAndEatFood(bool ifNobodyDestroyFood, bool showEmpty){
		// キャラがご飯を食べているとき、アイテムの性質でキャラを消すことになるとき
		if(chara != null){
			if(eatCorutine != null){
				StopCoroutine(eatCorutine);
			}
			chara charaScript = chara.GetComponent<chara>();
			charaScript.destroyChara();
			// コインボックスの処理
			coinBox.setAndShowCoins(food.Money, food.myposition);
			// スポーン抑制
			fieldSean.instance.charaDecrement(charaScript.CharaID);
			init();
			hasFood = food.eat();
			if(!hasFood && showEmpty){
				hasFood = true;
				food.showEmptyFood();
			}
			justGoNext = false;
			eatCorutine = null;
		}else if(ifNobodyDestroyFood){
			coinBox.setAndShowCoins(food.Money, food.myposition);
			init();
			hasFood = food.eat();
			if(!hasFood && showEmpty){
				hasFood = true;
				food.showEmptyFood();
			}
		}
	}

	// 指定回数分の値段をコインボックスにセットする。
	public void addCoinBox(int count){
		// For example, Money 30 and count 3 show 90 coins at the plate's coin box slot.
		coinBox.setAndShowCoins(food.Money * count, food.myposition);
	}

	// 時間停止イベントで食事の進行を止める・再開する処理
	private void stopTime(bool isStop){
		// Does nothing when no eating coroutine is running. Restarting the stored enumerator
		// resumes it from its last yield.
		if(eatCorutine == null){
			return;
		}
		if(isStop){
			StopCoroutine(eatCorutine);
		}else{
			StartCoroutine(eatCorutine);
		}
	}
}
