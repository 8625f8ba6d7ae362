/*
 * Forwards this object's enable and disable events to wrap's myOnEnable and myOnDisable.
 */
using UnityEngine;

public class levelPanel_Inner : MonoBehaviour {

//ゲームオブジェクトがアクティブ化された時に呼ばれる
    [SerializeField] private levelUpPanel wrap;
    void OnEnable()
    {
        wrap.myOnEnable();
    }
    //ゲームオブジェクトがディアクティブ化された時に呼ばれる
    void OnDisable()
    {
        wrap.myOnDisable();
    }
}
