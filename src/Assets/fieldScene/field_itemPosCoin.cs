using UnityEngine;

// お金のオブジェクト。
// タップしたときにこのコンポーネントの処理が呼ばれ、座標が入ってくる。
// すると、コインが座標に移動して消える。数字は処理側で。
public class field_itemPosCoin : MonoBehaviour{
	
	private Vector2 scorePos;

	public bool isMove{ get; private set;}

	private void Awake(){
		gameManager.instance.myUpdate.AddListener(myUpdate);
		isMove = false;
	}

	public void moveToPos(Vector2 _scorePos){
		scorePos = _scorePos;
		isMove = true;
	}

	// 動かすためのアップデート処理
	private void myUpdate(){
		if(!isMove){
			return;
		}
		Vector3 newNamePos = objectToRectPosition(new Vector3(scorePos.x-0.05f, scorePos.y + 0.05f, 0.0f));
		float distanceDrag = Vector2.Distance(transform.position, newNamePos);
		if(distanceDrag < 1f){
			gameObject.SetActive(false);
			isMove = false;
		}
		float angle = Mathf.Atan2(newNamePos.y - transform.position.y, newNamePos.x - transform.position.x);
		transform.Translate(Time.deltaTime * 35 * Mathf.Cos (angle), Time.deltaTime * 35 * Mathf.Sin (angle), 0 );
	}

	private Vector3 objectToRectPosition(Vector3 WorldObject){
		Vector3 localScreen = Camera.main.ViewportToWorldPoint(WorldObject);
		return new Vector3(localScreen.x+0.3f, localScreen.y, 0f);
	}
}
