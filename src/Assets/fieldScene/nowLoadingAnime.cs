/*
 * Spins its object 80 degrees per second about the negative z axis.
 */
using UnityEngine;

public class nowLoadingAnime : MonoBehaviour {

	private void Update(){
		transform.Rotate (Vector3.back * 80 * Time.deltaTime);
	}
}
