using System;
using System.Collections;
using UnityEngine;

//端末の時計で時間のイベントを呼ぶ
public class timeManager : MonoBehaviour
{
	public static timeManager instance { get; private set; }

	//時計を見る間隔
	WaitForSeconds checkTime = new WaitForSeconds(1f);

	void Awake()
	{
        //シングルトン
		if((instance != null) && (instance != this)) 
			Destroy(gameObject);
		else
			instance = this;
	}

    //時間が変わったら、その時間(0~23)を渡して呼ぶ
	public void hourly(Action<int> callBack)
	{
		StartCoroutine(_hourly(callBack));
	}

	IEnumerator _hourly(Action<int> callBack)
	{
		int lastHour = DateTime.Now.Hour;
		while(true)
		{
			yield return checkTime;
			if(DateTime.Now.Hour != lastHour){
				lastHour = DateTime.Now.Hour;
				callBack(lastHour);
			}
		}
	}

    //今日の時:分:秒
	public DateTime createDate(int hour, int minute, int second)
	{
		return DateTime.Today.AddHours(hour).AddMinutes(minute).AddSeconds(second);
	}

    //毎日、開始から終了の時間に入ったら呼ぶ（入っている時に開始したらすぐ呼ぶ）
	public void setTimer(DateTime sDate, DateTime eDate, Action callBack)
	{
		StartCoroutine(_setTimer(sDate.TimeOfDay, eDate.TimeOfDay, callBack));
	}

	IEnumerator _setTimer(TimeSpan start, TimeSpan end, Action callBack)
	{
		bool isIn = false;
		while(true)
		{
			TimeSpan now = DateTime.Now.TimeOfDay;
			bool nowIn = start <= end ? (start <= now && now <= end) : (start <= now || now <= end);
			if(nowIn && !isIn){
				callBack();
			}
			isIn = nowIn;
			yield return checkTime;
		}
	}
}
