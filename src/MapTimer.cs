/*
 * Each frame, floors the seconds left on the global resource refresh timer and shows the
 * translated label followed by an hh:mm:ss countdown in mapText.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Common.Managers;

public class MapTimer : MonoBehaviour 
{
	public Text mapText;
	
	// Update is called once per frame
	void Update () 
	{
		int secondsLeft = Mathf.FloorToInt(Manager.Get<TimerManager>().GetTimeLeft("refresh.resources.global"));
		TimeSpan timeLeft = new TimeSpan(0,0,secondsLeft);
		var mapRefreshText = Manager.Get<TranslationsManager>().GetText("map.refreshTimer", "Map refresh in: "); 
		// Hours wraps at 24, so 90000 seconds shows as 01:00:00.
		mapText.text = string.Format("{0} {1:00}:{2:00}:{3:00}", mapRefreshText, timeLeft.Hours, timeLeft.Minutes, timeLeft.Seconds);
	}
}
