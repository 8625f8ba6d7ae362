/*
 * Holds level-up popup and button references, with no behavior.
 */
using UnityEngine;

public class clickLevelBtn : MonoBehaviour {

	[SerializeField]
	private levelUpPopUp levelUpPopUp;
	[SerializeField]
	private UnityEngine.UI.Button levelUpBtn;
}
