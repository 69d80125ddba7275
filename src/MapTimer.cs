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
		int timeLeftNormal = Mathf.FloorToInt(Manager.Get<TimerManager>().GetTimeLeft("refresh.resources.global"));
		TimeSpan t = new TimeSpan(0,0,timeLeftNormal);
		var mapRefreshText = Manager.Get<TranslationsManager>().GetText("map.refreshTimer", "Map refresh in: "); 
		mapText.text = string.Format("{0} {1:00}:{2:00}:{3:00}", mapRefreshText, t.Hours, t.Minutes, t.Seconds);
	}
}
