/*
 * Base class for menu panels: it connects the optional back button to close, which asks
 * animateMenuPanels to close the panel matching this panel's type.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Random = UnityEngine.Random;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using UnityEngine.EventSystems;



public class menuPanel : MonoBehaviour
{
	[SerializeField] protected GameObject wrap;
	[SerializeField] protected Button backBtn;
	[SerializeField] protected animateMenuPanels animateMenuPanels;
	//@for check
	public panelName type;
	/// <summary>
	/// Virtual, so subclasses that override it must call base.Awake to keep the back button
	/// connected.
	/// </summary>
	public virtual void Awake ()
	{
		if (backBtn != null) {
			backBtn.onClick.AddListener (close);
		}
	}

	public virtual void close ()
	{
		animateMenuPanels.close (type);
	}
}
