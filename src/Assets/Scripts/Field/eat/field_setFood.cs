/*
 * Keeps the field's dining tables and their food in step with saved data. Awake sizes the table
 * set and picks the food, Start refills tables from the food total left at the last save, and load
 * settles eating done while away, then checks whether every table is empty. Clicks on food are
 * queued as coroutines with their positions, and one driver coroutine runs them one at a time,
 * leftmost first. nowEmptyFood counts empty active tables; when it reaches tableCount, EmptyFood
 * is set and chikuwa is told, and the first queued click after that clears it again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class field_setFood : MonoBehaviour {

    [SerializeField]
    private GameObject food = default;
    [SerializeField]
    private field_table[] table = default;
    [SerializeField]
    private field_chikuwa chikuwa = default;

    private Coroutine clickStockCoroutine;

    /// <summary>
    /// Parallel lists: the coroutine at an index belongs to the click position at the same index,
    /// so they are added and removed together.
    /// </summary>
    private List<IEnumerator> clickStockIEnumerator = new List<IEnumerator>();
    private List<Vector2> clickStockPos = new List<Vector2>();

    private int nowEmptyFood;
    private bool EmptyFood;

    private WaitForSeconds waitUserClickTime = new WaitForSeconds(1.0f);
    private WaitForSeconds waitLoopTime = new WaitForSeconds(3.0f);

    int _tableCount;
    public int tableCount {
        private set { _tableCount = value; }
        get { return _tableCount; }
    }

    private void Awake () {
        // CPで準備中にアップデートした時用
        setTable(dataManager.instance.saveObj.tableCount, true);

        // 食べ物を配置
        int lastFoodID = 0;
        // Keeps the key of the last entry, in dictionary enumeration order, whose situation is
        // anything but unAchived; stays 0 if there is none.
        foreach (KeyValuePair<int, itemSituation> row in dataManager.instance.saveObj.foodSituation) {
            if (row.Value != itemSituation.unAchived) {
                lastFoodID = row.Key;
            }
        }
        setFood(lastFoodID);
    }

    private IEnumerator Start () {
        // 食事をからにしたことを加算する
        if (fieldSean.instance.CTP_eatFoodCount > 0) {
            table[0].loadEatAddCoin(fieldSean.instance.CTP_eatFoodCount);
        }

        // 食事を配置する
        nowEmptyFood = dataManager.instance.saveObj.tableCount;
        int setFoodCount = dataManager.instance.saveObj.beforeHasFoodCount - fieldSean.instance.CTP_eatFoodCount;
        if (setFoodCount > 0) {
            int remainderFoodCount = setFoodCount % 2;
            // Each table holds up to two, so this is a ceiling division: 5 foods gives remainder
            // 1, (5-1)/2 = 2, bumped to 3 tables filled 2, 2, 1.
            int n_setTableCount = (setFoodCount - remainderFoodCount) / 2;
            if (remainderFoodCount > 0) {
                n_setTableCount++;
            }
            // Capped at the active table count; food beyond what those tables hold is not placed.
            if (n_setTableCount > dataManager.instance.saveObj.tableCount) {
                n_setTableCount = dataManager.instance.saveObj.tableCount;
            }
            for (int i = 0; i < n_setTableCount; i++) {
                // Only the last filled table gets a single food, and only when the count was odd.
                if (n_setTableCount - 1 == i && remainderFoodCount > 0) {
                    table[i].loadSetFoodCount(1);
                } else {
                    table[i].loadSetFoodCount(2);
                }
            }
        } else {
            EmptyFood = true;
            chikuwa.allEmptyFood();
        }

        yield break;
    }

    void OnApplicationPause ( bool isPause ) {
        if (isPause) {
            save();
        }
    }

    private void save () {
        // 食事の数。椅子の数。シーンロード時にをセット
        dataManager.instance.saveObj.beforeHasFoodCount = 0;
        // Sums only active tables, the indexes below tableCount.
        for (int i = 0; i < dataManager.instance.saveObj.tableCount; i++) {
            dataManager.instance.saveObj.beforeHasFoodCount += table[i].getEatCount();
        }
    }

    // 他シーンから持ってきた時に食べの巡回帰営を使用
    public IEnumerator load () {

        // クリックストックメソッドが動いていれば、止める。
        if (clickStockCoroutine != null) {
            // Stopping and clearing first means clicks queued earlier are discarded, not replayed.
            StopCoroutine(clickStockCoroutine);
        }
        // クリックしたストックを殺す
        if (clickStockPos.Count > 0) {
            clickStockPos.Clear();
            clickStockIEnumerator.Clear();
        }

        // 閉じている時間で食べたてきにアレ。
        if (gameManager.instance.closeToOpenSeconds > fieldSean.instance.EatTime) {
            // Each EatTime of closed time lets one character finish: 100 s closed with EatTime 30
            // gives floor(3.33) = 3, spread over the tables in order until it is used up.
            int n_maxDestroyChara = Mathf.FloorToInt(gameManager.instance.closeToOpenSeconds / fieldSean.instance.EatTime);
            int n_remainingMaxDestroyChara = n_maxDestroyChara;
            for (int i = 0; i < dataManager.instance.saveObj.tableCount; i++) {
                n_remainingMaxDestroyChara -= table[i].destroyIfHasCharaCharaAndEatFood(n_remainingMaxDestroyChara);
                if (n_remainingMaxDestroyChara <= 0) {
                    break;
                }
            }
        }

        yield return null;

        // 食事ラン気ング用
        if (fieldSean.instance.CTP_eatFoodCount > 0) {
            int n_maxDestroyChara = fieldSean.instance.CTP_eatFoodCount;
            for (int i = 0; i < dataManager.instance.saveObj.tableCount; i++) {
                // Each table returns how many it handled, and that is subtracted from the budget
                // still to spread.
                n_maxDestroyChara -= table[i].destroyCharaAndEatFood(n_maxDestroyChara);
                if (n_maxDestroyChara <= 0) {
                    break;
                }
            }
        }

        yield return null;

        bool[] n_hasFoodCheck = new bool[dataManager.instance.saveObj.tableCount];
        // Recounted from scratch here, so earlier decrements from clicks do not carry over.
        nowEmptyFood = 0;

        // テーブル毎の食事が
        for (int i = 0; i < dataManager.instance.saveObj.tableCount; i++) {
            n_hasFoodCheck[i] = table[i].ifHasFoodAddCorutine();
            if (n_hasFoodCheck[i] == false) {
                nowEmptyFood++;
            }
        }

        // 全テーブルに食事があるか
        for (int i = 0; i < n_hasFoodCheck.Length; i++) {
            // One table with food is enough to end the check without raising the empty event.
            if(n_hasFoodCheck[i]) {
                yield break;
            }
        }

        // Reached only when no active table has food.
        nowEmptyFood = dataManager.instance.saveObj.tableCount;
        EmptyFood = true;
        chikuwa.allEmptyFood();
        yield break;
    }

    public List<int> getHasCharaID() {
        List<int> dammyIntList = new List<int>();
        // Walks every table in the array, including inactive ones past tableCount.
        for (int i = 0; i < table.Length; i++) {
            List<int> eatPosHasRealChara = table[i].getHasCharaID();
            if (eatPosHasRealChara.Count > 0) {
                dammyIntList.AddRange(eatPosHasRealChara);
            }
        }
        return dammyIntList;
    }

    public void emtyFoodEvet () {
        nowEmptyFood++;
        // もしnowEmptyFoodが全テーブルならイベント
        if (nowEmptyFood == dataManager.instance.saveObj.tableCount) {
            EmptyFood = true;
            chikuwa.allEmptyFood();
        }
    }

    //クリックされた時に食事が無ければどっかが元気になる
    public void stockClickFoodCorutine ( IEnumerator clickCorutine, Vector2 foodPos ) {
        // クリックした食べものの座標とコルチーンをストック
        clickStockPos.Add(foodPos);
        clickStockIEnumerator.Add(clickCorutine);
        // 終了コルチーンが予約中ならアウト
        if (clickStockCoroutine != null) {
            // Restarts the driver so its one-second wait runs again from this click, and stops the
            // stocked coroutines so that only the new driver runs them.
            StopCoroutine(clickStockCoroutine);
            foreach (IEnumerator stock in clickStockIEnumerator) {
                StopCoroutine(stock);
            }
        }
        clickStockCoroutine = StartCoroutine(_stockClickFoodCorutine());

        // ストックが一つのとき chickenMove
        if (clickStockPos.Count == 1 && EmptyFood) {
            chikuwa.userClickHasFood();
            EmptyFood = false;
        }

        // nowEmptyFood を減算
        nowEmptyFood--;
    }

    /// <summary>
    /// After one second it repeatedly runs the leftmost queued coroutine to completion, removes it
    /// and waits three seconds, ending when the queue is empty.
    /// </summary>
    private IEnumerator _stockClickFoodCorutine () {
        yield return waitUserClickTime;
        while (true) {
            // ストックの数を調べて動かす順番に並び替える
            int leftObjIndex = 0;
            float nowLeftX = 0;
            if (clickStockIEnumerator.Count > 0) {
                nowLeftX = clickStockPos[0].x;
                for (int j = 0; j < clickStockIEnumerator.Count; j++) {
                    // With <= a tie on x goes to the later entry: for x values 2, 1, 1, index 2 is
                    // chosen.
                    if (clickStockPos[j].x <= nowLeftX) {
                        nowLeftX = clickStockPos[j].x;
                        leftObjIndex = j;
                    }
                }

                // 終了を待つ
                yield return StartCoroutine(clickStockIEnumerator[leftObjIndex]);
                // オブジェクトを参照しているので
                clickStockIEnumerator.RemoveAt(leftObjIndex);
                clickStockPos.RemoveAt(leftObjIndex);
            } else {
                yield break; // 無限ループ終了
            }

            yield return waitLoopTime;
        }
    }

    // クリックされた食事を出す
    public void setFood ( int foodID ) {
        // Every table in the array, active or not, is given the food.
        for (int i = 0; i < table.Length; i++) {
            table[i].setFood(foodID);
        }
    }
    public void setTable ( int count, bool isSave = true ) {
     
        // テーブルの移動おｈ始める
        if (count > 3) {
            // 新に４つ以上になる場合
            for (int i = 0; i < table.Length; i++) {
                table[i].changeTableCount_before(true);
            }
        }
        if (count >= 4) {
            // 本当に４つ以上だったら
            table[0].changeTableCount(true);
            table[1].changeTableCount(true);
            table[2].changeTableCount(true);
        }

        // 無い場所を非表示
        for (int i = dataManager.instance.saveObj.tableCount; i < table.Length; i++) {
            table[i].gameObject.SetActive(i < count);
        }
        // Written only after the loop, which reads the old value as its start.
        dataManager.instance.saveObj.tableCount = count;
        fieldSean.instance.setMaxAutoCharaCount(dataManager.instance.saveObj.tableCount);

        if (isSave) {
            dataManager.instance.checkLevelUp(levelDataGoal.table, dataManager.instance.saveObj.tableCount, false);
        }

    }
}
