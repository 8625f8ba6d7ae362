/*
 * Runs one dining table: a food object shared by several eating positions and the characters that
 * come to eat it. Awake hands the food to each position and routes food clicks to the setFood
 * manager as a coroutine. That coroutine retries setChara every second until each position has
 * called a character or the food runs out. eatPosComplete records which positions are done in the
 * current round and is reset when food is gone or the round finishes. The destroy methods finish
 * eating at up to a given number of positions and return how many they handled.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class field_table : MonoBehaviour {
   [SerializeField]
    private field_eat[] eatPos = default;
    [SerializeField]
    private field_setFood setFoodManager = default;
    [SerializeField]
    private field_food foodscript = default;
    /// <summary>
    /// Holds one flag per eating position, set to true once that position is settled for the
    /// current round.
    /// </summary>
    private bool[] eatPosComplete;
    private WaitForSeconds waitTime = new WaitForSeconds(1);
    /// <summary>
    /// getHasCharaID returns this same list instance, so later calls change what earlier callers
    /// hold.
    /// </summary>
    private List<int> eatPosHasReaChara = new List<int>();

	/// <summary>
	/// z is derived from y, so a table higher up gets a larger z. For example, y 10 gives z 0.2.
	/// </summary>
	private void Awake () {
		// 場所の調整
		transform.position = new Vector3(transform.position.x, transform.position.y, transform.position.y * 0.02f);
		// food
		foodscript.emptyFoodEvent.AddListener(setFoodManager.emtyFoodEvet);

		// eatposにもfoodをセットコルチーんすると参照がめんどくて
		for (int i = 0; i < eatPos.Length; i++) {
			// Each position shares the table's single food object.
			eatPos[i].food = foodscript;
		}
		eatPosComplete = new bool[eatPos.Length];
		for (int i = 0; i < eatPosComplete.Length; i++) {
			eatPosComplete[i] = false;
		}
		// クリックイベントをstockクリックイベント
		foodscript.userClick.AddListener(userClickFood);
	}

    /// <summary>
    /// Sets isNextGoTransit_before on each position, while changeTableCount sets isNextGoTransit.
    /// </summary>
    public void changeTableCount_before(bool isShowTable) {
        for (int i = 0; i < eatPos.Length; i++) {
            eatPos[i].isNextGoTransit_before = isShowTable;
        }
    }

    // テーブルに関係あるキャラクターのキャラクターIDをリストにかえしてくれる
    public List<int> getHasCharaID() {
        // An inactive table returns the list from its last active call without rebuilding it.
        if (!gameObject.activeInHierarchy) {
            return eatPosHasReaChara;
        }

        eatPosHasReaChara.Clear();
        for (int i = 0; i < eatPos.Length; i++) {
            // Only IDs above zero are collected. Zero or less counts as no character.
            if (eatPos[i].getHasCharaID() > 0) {
                eatPosHasReaChara.Add(eatPos[i].getHasCharaID());
            }
        }
        return eatPosHasReaChara;
    }

    //　食卓の数を 変化
    public void changeTableCount(bool isShowTable) {
        for (int i = 0; i < eatPos.Length; i++) {
            eatPos[i].isNextGoTransit = isShowTable;
        }
    }

    // 食事をしてきた数だけコイン入手
    public void loadEatAddCoin ( int count ) {
        // All coins go to the first position's box, so there must be at least one position.
        eatPos[0].addCoinBox(count);
    }
    public int getEatCount () {
        return foodscript.getEatCount();
    }

    //クリックコルチーンを押し付けるメソッド
    private void userClickFood () {
        // A new setCharaToPos coroutine and the table position are handed to the manager, which
        // decides when to run it.
        setFoodManager.stockClickFoodCorutine(setCharaToPos(), transform.position);
    }

    // 食事の後ろにキャラクターが配置されるのを待つ
    public IEnumerator setCharaToPos ( ) {
        // Waits one second between tries and ends only when setChara returns true.
        while (true) {
            if (setChara() == true) {
                yield break; // 無限ループ終了
            } else {
                // trueが帰ってくるまで待って再度確認
                yield return waitTime;
            }
        }
    }

    // 食べ物だけ出現
    public void setFood ( int foodID ) {
        foodscript.setFoodID(foodID);
        // After new food is placed, each waiting position's queue moves forward.
        nextMoveChara();
    }

    // 食べ待ちの順番を動かす
    public void nextMoveChara ( ) {
        if (gameObject.activeInHierarchy == false) {
            return;
        }
        for (int i = 0; i < eatPos.Length; i++) {
            eatPos[i].nextMoveChara();
        }
    }

    // キャラクターに対して食べる後ろ　かつ　食事が無ければtrue をかえす
    public bool setChara () {
        // With no food the round is over, so the flags are cleared and the coroutine can stop.
        if (foodscript.hasFood == false) {
            // 食事がなかったら食事の位置のbool配列を初期化
            for (int i = 0; i < eatPosComplete.Length; i++) {
                eatPosComplete[i] = false;
            }
            return true;
        }

        for (int i = 0; i < eatPos.Length; i++) {
            // Positions that already have a character but no flag stay false, and the round keeps
            // retrying until a destroy method marks them or the food runs out.
            if (eatPosComplete[i] == true) {
                continue;
            }
            // キャラクターが居なかったらcharaを呼ぶ
            if (eatPos[i].chara == null) {
                // The flag takes comChara's result, so a position whose call fails is tried again
                // on the next second.
                eatPosComplete[i] = eatPos[i].comChara();
            }
        }

        // 最終確認
        for (int i = 0; i < eatPosComplete.Length; i++) {
            if (eatPosComplete[i] == false) {
                return false;
            }
        }

        // trueが帰らずにここまで来た場合　終了状態完了
        // こんかい以外で初期化されてないのは状況的に心配いらんと思う
        for (int i = 0; i < eatPosComplete.Length; i++) {
            // Every position is settled, so the flags are cleared for the next round and true ends
            // the coroutine.
            eatPosComplete[i] = false;
        }
        return true;
    }
    /// <summary>
    /// Works through positions in order until maxDestroy is reached. For example, with maxDestroy 1
    /// and food on the table, only position 0 is handled and 1 is returned. Food is checked on each
    /// iteration because eating can empty it.
    /// </summary>
    public int destroyCharaAndEatFood(int maxDestroy) {
        if (maxDestroy <= 0) {
            return 0;
        }
        int answer = 0;

        for (int i = 0; i < eatPos.Length; i++) {
            // The same as answer >= maxDestroy.
            if (answer > maxDestroy - 1 ) {
                return answer; // 無限ループ終了
            }

            if (foodscript.hasFood == false) {
                continue;
            }

            // にゃんが配置されていないスペースでのきゃらじゃない
            bool isEmptyTransitionCharaFromTable = (i == 0 && eatPos[1].chara == null) || (i == 1 && eatPos[0].chara == null);

            // The second argument is true for position 0 or 1 when the other one of that pair has
            // no character. This needs at least two positions.
            eatPos[i].destroyCharaAndEatFood(true, isEmptyTransitionCharaFromTable);
            eatPosComplete[i] = true;
            answer++;
        }
        return answer;
    }
    /// <summary>
    /// Like destroyCharaAndEatFood, but it handles only positions with a character, ignores whether
    /// food remains, and passes false as the first argument.
    /// </summary>
    public int destroyIfHasCharaCharaAndEatFood(int maxDestroy) {
        if (maxDestroy <= 0) {
            return 0;
        }

        int answer = 0;

        for (int i = 0; i < eatPos.Length; i++) {
            if(answer > maxDestroy -1) {
                return answer; // 無限ループ終了
            }

            if(eatPos[i].chara == null) {
                continue;
            }

            // にゃんが配置されていないスペースでのきゃらじゃない
            bool isEmptyTransitionCharaFromTable = (i == 0 && eatPos[1].chara == null) || (i == 1 && eatPos[0].chara == null);

            eatPos[i].destroyCharaAndEatFood(false, isEmptyTransitionCharaFromTable);
            eatPosComplete[i] = true;
            answer++;
        }
        return answer;
    }
    // return 残に子がいれば勧めて　falseが帰るまでループ
    public bool ifHasFoodAddCorutine () {
        // 食事がされたならクリックイベントを走らす
        if (foodscript.hasFood) {
            // While food remains, another click coroutine is queued and true tells the caller to
            // call again. With no food the flags are cleared and false ends the caller's loop.
            userClickFood();
            return true;
        } else {
            // 食事が無かったら食事の位置のbool配列を初期化
            for (int i = 0; i < eatPosComplete.Length; i++) {
                eatPosComplete[i] = false;
            }
            return false;
        }
    }

    // 他シーンから食事を持ち込むイベント
    public void loadSetFoodCount ( int foodCount ) {
        // 食事を置く
        foodscript.setFoodCount(foodCount);
    }
}
