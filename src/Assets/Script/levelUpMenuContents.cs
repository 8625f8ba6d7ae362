/*
 * Holds inspector-set references to level-up menu icons, completion texts and number images.
 */
using UnityEngine;
using UnityEngine.UI;

public class levelUpMenuContents : MonoBehaviour
{
  public levelUpMenuPanelIcon[] contetns;
  public Text[] completeTxt;
  public Image[] numSprite;
  
}
