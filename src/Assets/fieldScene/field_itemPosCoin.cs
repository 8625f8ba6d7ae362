/*
 * A coin left at an item position. Once moveToPos is called, it flies toward a viewport point on
 * each tick of the game manager's shared update and hides itself on arrival. Unlike the box coin,
 * it has no physics.
 */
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
		// The target is moved from scorePos, 0.05 viewport units left and up and then 0.3 world
		// units right, so it differs from the point the box coins use.
		Vector3 targetPos = objectToRectPosition(new Vector3(scorePos.x-0.05f, scorePos.y + 0.05f, 0.0f));
		float distance = Vector2.Distance(transform.position, targetPos);
		if(distance < 1f){
			gameObject.SetActive(false);
			isMove = false;
		}
		float angle = Mathf.Atan2(targetPos.y - transform.position.y, targetPos.x - transform.position.x);
		transform.Translate(Time.deltaTime * 35 * Mathf.Cos (angle), Time.deltaTime * 35 * Mathf.Sin (angle), 0 );
	}

	private Vector3 objectToRectPosition(Vector3 viewportPos){
		Vector3 worldPos = Camera.main.ViewportToWorldPoint(viewportPos);
		return new Vector3(worldPos.x+0.3f, worldPos.y, 0f);
	}
}
