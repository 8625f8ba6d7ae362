/*
 * Makes a waiting spot one link in a queue. Every half second it either pulls a character forward
 * from beforeObj or, when finalPos is set, claims the unfocused character tagged chara that is
 * nearest to that object. A claimed character's ID is stored in the slot and the character is sent
 * to this spot; destroyChara empties the slot and reports the ID.
 */
using UnityEngine;

public class waitingPos : fieldPos {
    [SerializeField]
    public waitingPos beforeObj;
    [SerializeField]
    protected GameObject finalPos;

    // 座席移動中は
    public bool hasChara {
        get {
            return chara != null;
        }
    }

    // キャラクター破棄時のキャラクターid返却
    public int destroyChara () {
        // Returns -1 for an empty slot, so callers can tell that no character was removed.
        if (chara == null) {
            return -1;
        }

        int answer = 0;

        chara charaScript = chara.GetComponent<chara>();
        charaScript.destroyChara();
        answer = charaScript.CharaID;
        // The ID is read before init resets the slot.
        init();
        return answer;
    }

    //扉の場所に移動する。
    public override void Awake () {
        base.Awake();

        // 他のwaitPosにいく場合と最後の
        if (finalPos == null) {
            // 通常の待機場の場合で0.5秒置き
            StartCoroutine(fieldSean.instance.loop(0.5f, () => { myUpdate(); }));
        } else {
            // 最終的に移動する場所の更新
            StartCoroutine(fieldSean.instance.loop(0.5f, () => { finalPosUpdate(); }));
        }
    }
    // クリックを信用しないで手動更新
    private void myUpdate () {
        if (chara != null) {
            return;
        }

        // 前方に目的地にここに来るキャラクターが入れば初期化して
        if (beforeObj.chara == null) {
            return;
        } else {
            // The slot ahead is reset after its character and ID are copied, handing the character
            // over rather than sharing it.
            chara = beforeObj.chara;
            charaID = beforeObj.charaID;
            beforeObj.init();
        }
        // キャラクターの移動
        startMoveChara(chara, transform.position);
    }
    private void finalPosUpdate () {

        // このオブジェクトにいれば行かをしないのいが
        if (chara != null) {
            return;
        }

        //　0で座っている距離が近いものを
        chara = closeDistanceObjWithTag(finalPos, "chara");
        if (chara != null) {
            charaID = chara.GetComponent<chara>().MyID;
            startMoveChara(chara, transform.position);
        }
    }

    private GameObject closeDistanceObjWithTag ( GameObject target, string tagName ) {
        float dammyDistance = 0;
        float closeDistance = 0;
        GameObject closeObj = null;

        // Linear scan; each tagged object is expected to carry a chara component, and focused ones
        // are skipped. Returns null when none qualify, leaving the slot empty.
        foreach (GameObject dammy in GameObject.FindGameObjectsWithTag(tagName)) {
            if (dammy.GetComponent<chara>().isFocus) {
                continue;
            }
            dammyDistance = Vector2.Distance(dammy.transform.position, target.transform.position);
            if (closeObj == null || closeDistance > dammyDistance) {
                closeDistance = dammyDistance;
                closeObj = dammy;
            }
        }

        return closeObj;
    }
}
