/*
 * A dropped coin falls under physics until it lands on an object tagged coin_box, then flies
 * toward a viewport point and hides itself. The game manager's shared update event drives its
 * movement each frame, and calling moveToPos is what switches it from resting to flying.
 */
using UnityEngine;

public class field_coin : MonoBehaviour{

	[SerializeField]
	private Rigidbody2D rigid;
	[SerializeField]
	private BoxCollider2D col;

	private bool isKinematic;
	private Vector2 scorePos;

	public bool isMove{ get; private set;}


	private void Awake(){
		gameManager.instance.myUpdate.AddListener (myUpdate);
		isMove = false;
	}

	// Use this for initialization
	private void OnEnable(){
		// Each time the pool reuses the coin, it gets a dynamic, solid body again and a small
		// upward push, so it pops up and falls.
		isKinematic = false;
		rigid.bodyType = RigidbodyType2D.Dynamic;
		col.isTrigger = false;
		rigid.AddForce(new Vector3(0.3f, 2, 0f));
	}

	private void OnCollisionEnter2D(Collision2D coll){
		if(coll.gameObject.tag != "coin_box"){
			return;
		}
		if(isKinematic){
			return;
		}
		// The flag is set before the one-second delay, so further contacts during that second
		// start no second coroutine.
		isKinematic = true;
		StartCoroutine(fieldSean.instance.delay(1, () => {
			rigid.bodyType = RigidbodyType2D.Kinematic;
			col.isTrigger = true;
		}));
	}

	public void moveToPos(Vector2 _scorePos){
		scorePos = _scorePos;
		rigid.bodyType = RigidbodyType2D.Kinematic;
		col.isTrigger = true;
		isMove = true;
	}

	private void myUpdate(){
		if(!isMove){
			return;
		}
		// scorePos is in viewport units from 0 to 1, and it is converted to world space every
		// frame.
		Vector3 targetPos = objectToRectPosition(new Vector3(scorePos.x, scorePos.y, 0.0f));
		float distance = Vector2.Distance(transform.position, targetPos);
		if(distance < 1f){
			gameObject.SetActive(false);
			isMove = false;
		}
		float angle = Mathf.Atan2(targetPos.y - transform.position.y, targetPos.x - transform.position.x);
		// The coin moves 35 world units per second along the direction to the target.
		transform.Translate(Time.deltaTime * 35 * Mathf.Cos (angle), Time.deltaTime * 35 * Mathf.Sin (angle), 0 );
	}

	private Vector3 objectToRectPosition(Vector3 viewportPos){
		Vector3 worldPos = Camera.main.ViewportToWorldPoint(viewportPos);
		return new Vector3(worldPos.x, worldPos.y, 0f);
	}
}
