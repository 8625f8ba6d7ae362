/*
 * Marks a spot a character walks to and records which character it expects. loadingInit stores the
 * character and its id, and reading MyID there also marks the character focused. When a collider
 * tagged "chara" with that same id enters the trigger, the character is stopped and isMoveFinish
 * becomes true.
 */
using UnityEngine;

public class fieldPos : MonoBehaviour {
    
    public bool isMoveFinish {
        get;
        private set;
    }
    public int orderLayer;
    public GameObject chara;
    public string charaID;
	public virtual void Awake(){
        init();
	}
    public void init(){
        this.chara = null;
        this.charaID = null;
        isMoveFinish = false;
    }
    public virtual void loadingInit(GameObject _chara){
        this.chara = _chara;
        chara charaScript = this.chara.GetComponent<chara>();
        charaID = charaScript.MyID;
        charaScript.loadingInit();
    }
    public virtual void startMoveChara(GameObject _chara,Vector2 pos){
        if(_chara == null){
            return;
        }
        _chara.GetComponent<chara>().startMove(pos);
    }
    protected virtual void OnTriggerEnter2D(Collider2D collider) {
        if(collider.tag == "chara")
        {
            // Uses checkMyID so the comparison leaves the character's focus unchanged.
            if (collider.gameObject.GetComponent<chara>().checkMyID == charaID) {
                this.chara = collider.gameObject;
                var charaInstance = this.chara.GetComponent<chara>();
                charaInstance.stopMove();
                isMoveFinish = true;
            }
        }
    }

}
