/*
 * Icon slot for a menu panel that passes taps on to listeners through a UnityEvent carrying a
 * menuPanelIcons.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


[Serializable]
public class tapIconEvent : UnityEvent<menuPanelIcons> {}

public class menuPanelIcons : MonoBehaviour
{
	public int myID;
	public GameObject iconWrap;
	public menuPanelIcons script;
	public GameObject item;
	public Button btn;
	public Image ItemSprite;
	public GameObject completeObj;
	public tapIconEvent tapIcon;
	public Text price;
	/// <summary>
	/// The id argument is ignored, and listeners receive the script field, which need not be this
	/// component.
	/// </summary>
	public void clickIcon (int id)
	{
		tapIcon.Invoke (script);
	}
}
