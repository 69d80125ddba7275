/*
 * Tracks which alert strings are active and hangs badge objects on interface or world targets
 * while a matching alert exists. A badge is made only when the alert check passes. It is parented
 * to the target and recorded both by the target's instance id and under its alert string.
 * Deactivating an alert destroys every badge recorded under that string. ClearNulls then drops
 * entries whose objects Unity reports as destroyed.
 */
using System;
using System.Collections.Generic;
using Common.Managers;
using UnityEngine;
using System.Linq;

public class UINotificationManager : Manager {
  /// <summary>
  /// Exact alert strings; lookups match them whole or by substring, depending on the contains flag.
  /// </summary>
  public HashSet<string> activeNotifications;
  public GameObject notificationPrefab;
  public GameObject notificationPrefabSprite;
  
  /// <summary>
  /// Maps a target instance id to the last badge spawned on it; a later badge for a different alert
  /// on the same target overwrites the entry.
  /// </summary>
  private Dictionary<int, GameObject> spawnedNotifications;
  /// <summary>
  /// Maps a target instance id to the alert string of its last badge, used to avoid spawning the
  /// same badge twice.
  /// </summary>
  private Dictionary<int, string> notificationReason;
  /// <summary>
  /// Maps an alert string to every badge spawned for it, which is what DeactivateNotification
  /// destroys.
  /// </summary>
  private Dictionary<string, List<GameObject>> spawnedByReason;

  public override void Init() {
    activeNotifications = new HashSet<string>();
    spawnedNotifications = new Dictionary<int, GameObject>();
    spawnedByReason = new Dictionary<string, List<GameObject>>();
    notificationReason = new Dictionary<int, string>();
  }

  public void DestroyNotificationAt(int id){
    if (spawnedNotifications.ContainsKey(id)) {
      Destroy(spawnedNotifications[id]);
      // The spawnedNotifications entry stays until ClearNulls finds its object destroyed.
      notificationReason.Remove(id);
    }
  }

  public GameObject TryToAddNotification(string whatNotification, GameObject onWhat, Vector3 scale, Vector3 localPos, bool contains = true) {
    if (!NotificationCheck(whatNotification, contains) || onWhat == null) {
      return null;
    }
    var go = CreateNoti(whatNotification, onWhat.gameObject, scale, true);
    if(go == null){
      return null;
    }
    // World badges are placed by a local offset from the target, while the interface overload
    // below uses anchors instead.
    go.transform.localPosition = localPos;
    return go; 
  }

  public GameObject TryToAddNotification(string whatNotification, RectTransform onWhat, Vector2 point, bool contains) {
    if(!NotificationCheck(whatNotification, contains) || onWhat == null) {
      return null;
    }

    var go = CreateNoti(whatNotification, onWhat.gameObject, Vector3.one, false);
    if(go==null) {
      return null;
    }
    var rt = go.GetComponent<RectTransform>();
    
    // Setting both anchors to the same normalized point and zeroing the offset pins the badge to
    // that spot of the target rect; for example, (1,1) is its top-right corner.
    rt.anchorMin = point;
    rt.anchorMax = point;
    rt.anchoredPosition = Vector2.zero;
    
    return go;
  }

  public GameObject CreateNoti(string whatNotification, GameObject onWhat, Vector3 scale, bool realWorld) {

    // Only a repeat of the same alert on the same target is refused; a different alert spawns a
    // second badge on that target.
    if (spawnedNotifications.ContainsKey(onWhat.GetInstanceID()) &&
        CheckIfNotifcationReasonIsSame(onWhat.GetInstanceID(), whatNotification)) {
      return null;
    }

    var go = realWorld
        ? Instantiate(notificationPrefabSprite)
        : Instantiate(notificationPrefab);
    go.transform.SetParent(onWhat.transform);
    go.transform.localScale = scale;
    AddSpawnedNoti(whatNotification, onWhat.gameObject.GetInstanceID(), go);
    return go;
  }

  public bool CheckIfNotifcationReasonIsSame(int id, string reason){
    if(!notificationReason.ContainsKey(id)){
      return false;
    }
    return notificationReason[id].Equals(reason);
  }

  private void AddSpawnedNoti(string whatNotification, int id, GameObject noti) {
    spawnedNotifications[id] = noti;
    if (!spawnedByReason.ContainsKey(whatNotification)) {
      spawnedByReason[whatNotification] = new List<GameObject>();
    }
    spawnedByReason[whatNotification].Add(noti);
    notificationReason[id] = whatNotification;
  }

  public bool NotificationCheck(string notification, bool contains=true){
    // With contains true, a query of "shop" passes for an active "shop.upgrade"; with false, only
    // the exact string passes.
    return !contains ? ExplicitNotification(notification) : ContainsNotification(notification);
  }

  public bool ExplicitNotification(string notification){
    foreach(var active in activeNotifications){
      if(active.Equals(notification)){
        return true;
      }
    }
    return false;
  }
  public bool ContainsNotification(string partOfNotification) {
    foreach(var active in activeNotifications) {
       if(active.Contains(partOfNotification)) {
         return true;
       } 
     }
    return false;
  }
  
  public void ActivateNotification(string whatNotification) {
    activeNotifications.Add(whatNotification);
  }

  public void DeactivateNotificationContrains(string part) {
    // The set is copied because DeactivateNotification removes entries from it during the loop.
    foreach(var active in activeNotifications.ToList()) {
      if(active.Contains(part)) {
        DeactivateNotification(active);
      }
    }
  }

  public void DeactivateNotification(string whatNotification) {
    activeNotifications.Remove(whatNotification);
    var list = new List<GameObject>();
    var toRemoveKeys = new List<int>();
    // Every target whose recorded reason matches loses its reason entry.
    foreach (var reason in notificationReason) {
      if (reason.Value.Equals(whatNotification)) {
        toRemoveKeys.Add(reason.Key);
      }
    }
    toRemoveKeys.ForEach(key => { notificationReason.Remove(key); });
    if (spawnedByReason.ContainsKey(whatNotification)) {
      list.AddRange(spawnedByReason[whatNotification]);
      // The list is emptied rather than removed, so the key stays ready for later badges.
      spawnedByReason[whatNotification] = new List<GameObject>();
    }
    
    list.ForEach(obj => {Destroy(obj);});
    
    ClearNulls();
  }

  public void ClearNulls() {
    foreach (var pair in spawnedByReason) {
      spawnedByReason[pair.Key].RemoveAll(obj => obj == null);
    }

    var keyToRemove = new List<int>();
    foreach (var noti in spawnedNotifications) {
      if (noti.Value == null) {
        keyToRemove.Add(noti.Key);
      }
    }
    keyToRemove.ForEach(key => { spawnedNotifications.Remove(key); });
  }
}
