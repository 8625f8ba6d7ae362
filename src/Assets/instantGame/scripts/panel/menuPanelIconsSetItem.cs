/*
 * Icon slot for the item-setting panel that passes taps on through a UnityEvent and holds a marker
 * object for the item currently set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


[Serializable]
public class tapIconEventSetItem : UnityEvent<menuPanelIconsSetItem> {}

public class menuPanelIconsSetItem : MonoBehaviour
{
	public int myID;
	public GameObject iconWrap;
	public menuPanelIconsSetItem script;
	public GameObject item;
	public Button btn;
	public Image ItemSprite;
	public tapIconEventSetItem tapIcon;
	public GameObject setNowItem;

	/// <summary>
	/// The id argument is ignored, and listeners receive the script field, which need not be this
	/// component.
	/// </summary>
	public void clickIcon (int id)
	{
		tapIcon.Invoke (script);
	}
}
