// Stand-in for the device's local-notification service: it records what is scheduled and prints
// each schedule and cancel; nothing is ever delivered.
using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;

public class LocalNotificationsManager : Manager
{
    public class ScheduledNotification
    {
        public int id;
        public string data;
        public string title;
        public string body;
        public DateTime time;
        public string icon;
    }

    public Dictionary<int, ScheduledNotification> scheduled = new Dictionary<int, ScheduledNotification>();
    private int nextId = 1;

    public int ScheduleNotificationQuick(string data, string title, string body, DateTime time, string icon)
    {
        var notification = new ScheduledNotification
        {
            id = nextId++,
            data = data,
            title = title,
            body = body,
            time = time,
            icon = icon
        };
        scheduled[notification.id] = notification;
        Console.WriteLine("notification " + notification.id + " scheduled for " + time.ToString("yyyy-MM-dd HH:mm:ss") + ": " + title + ": " + body + " (" + data + ")");
        return notification.id;
    }

    public void CancelNotificationQuick(int id)
    {
        if (scheduled.Remove(id))
        {
            Console.WriteLine("notification " + id + " cancelled");
        }
    }
}
