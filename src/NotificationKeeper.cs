/*
 * Schedules local "building done" and "bank full" notifications through LocalNotificationsManager,
 * with the text taken from TranslationsManager. Each returned notification id is stored in
 * PlayerPrefs under a key, and that id is cancelled before a new one is scheduled under the same
 * key, so each key has at most one pending notification. Building notifications get a key per
 * building name, so different buildings can be pending at once. Bank notifications share one key
 * and are also rate-limited by lastBankNotificationScheduled in unscaled time.
 */
using Common.Managers;
using FMP;
using StringOperations;
using System;
using UnityEngine;

public static class NotificationKeeper
{
    private const string BANK_FULL_KEY = "notifcation.bank.full";
    private const string BUILDING_DONE_KEY = "notifcation.building.done";

    // A full interval back at the start, so the first request of a session schedules.
    public static float lastBankNotificationScheduled = -TIME_BETWEENBANK_NOTI;

    /// <summary>
    /// 30 minutes in seconds; for example, after scheduling at time 100, a request at time 1000 is
    /// ignored because 1900 &gt; 1000.
    /// </summary>
    private const float TIME_BETWEENBANK_NOTI = 30 * 60f;

    //Building notifications CAN overlap. 
    public static void ScheduleBuildingNotification(string building, int seconds)
    {
        string key = GetBuildingKey(building);
        CancelGenericNotification(key);
        // Callback data is the shared building key, not the per-building key, so the callback does
        // not carry which building finished.
        ScheduleGenericNotification(key, BUILDING_DONE_KEY, Application.productName, Manager.Get<TranslationsManager>().GetText(BUILDING_DONE_KEY, "Your building is done!"), DateTime.Now.AddSeconds(seconds));
    }

    public static void ScheduleBankNotification(int seconds)
    {
        if (seconds <= 0) // bank is empty :(
            return;

        // Throttle on unscaled time, so pausing or time scaling does not change the wait.
        if (lastBankNotificationScheduled + TIME_BETWEENBANK_NOTI > Time.unscaledTime)
            return;

        CancelGenericNotification(BANK_FULL_KEY);
        ScheduleGenericNotification(BANK_FULL_KEY, BANK_FULL_KEY, Application.productName, Manager.Get<TranslationsManager>().GetText(BANK_FULL_KEY, "Your bank is full!"), DateTime.Now.AddSeconds(seconds));
        lastBankNotificationScheduled = Time.unscaledTime;
    }

    private static void CancelGenericNotification(string key)
    {
        int notificationId = GetNotificationId(key);
        // -1 is the default from GetNotificationId when nothing has been stored yet, and then
        // there is nothing to cancel.
        if (notificationId != -1)
        {
            Manager.Get<LocalNotificationsManager>().CancelNotificationQuick(notificationId);
        }
    }

    private static void ScheduleGenericNotification(string key, string callbackData, string name, string body, DateTime time)
    {
        int notificationId = Manager.Get<LocalNotificationsManager>().ScheduleNotificationQuick(callbackData, name, body, time, string.Empty);
        PlayerPrefs.SetInt(key, notificationId);
    }

    private static int GetNotificationId(string key)
    {
        return PlayerPrefs.GetInt(key, -1);
    }

    private static string GetBuildingKey(string building)
    {
        // For example, building "farm" yields "notifcation.building.done.farm".
        return string.Format("{0}.{1}", BUILDING_DONE_KEY, building);
    }
}
