// The quests' views: the QuestTracker on the HUD (the new-quest notification with its button, the
// tracking panel with its holder and the two goal row prefabs), QuestState with its dialogue view
// (portrait camera rig whose first child holds the giver's portrait, the victory effect), and
// GiftState, the claim of a district's gather goal, with its view.
using Menu;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Quests
    {
        public static void AddStates(Transform states)
        {
            QuestState quest = Scenes.AddState<QuestState>(states, QuestView());
            quest.victoryEffectPrefab = EngineHost.NewPrefab("VictoryEffect", typeof(ParticleSystem));
            Scenes.AddState<GiftState>(states, Views.Make<GiftStateConnector>());
        }

        // The tracker, on the right of the HUD under the menu buttons; both panels start hidden.
        public static QuestTracker AddTracker(Transform hud)
        {
            GameObject go = new GameObject("QuestTracker", typeof(RectTransform));
            go.transform.SetParent(hud, false);
            RectTransform rect = (RectTransform)go.transform;
            rect.anchorMin = rect.anchorMax = Vector2.zero;
            rect.sizeDelta = new Vector2(240, 200);
            rect.anchoredPosition = new Vector2(1160, 500);
            QuestTracker tracker = go.AddComponent<QuestTracker>();

            tracker.newQuestNotification = (GameObject)Views.Part(go.transform, "newQuestNotification", typeof(GameObject));
            tracker.newQuestButton = (Button)Views.Part(tracker.newQuestNotification.transform, "newQuestButton", typeof(Button));
            tracker.newQuestButton.GetComponentInChildren<Text>().text = "New quest";
            tracker.currentQuestTracking = (GameObject)Views.Part(go.transform, "currentQuestTracking", typeof(GameObject));
            tracker.questTrackingHolder = (Transform)Views.Part(tracker.currentQuestTracking.transform, "questTrackingHolder", typeof(Transform));
            tracker.newQuestNotification.SetActive(false);
            tracker.currentQuestTracking.SetActive(false);

            tracker.collectGoalItemPrefab = Views.Make<CollectGoalTrackingItem>();
            tracker.actionGoalItemPrefab = Views.Make<ActionGoalTrackingItem>();
            Views.Part(tracker.actionGoalItemPrefab.transform, "showQuestButton", typeof(Button));
            return tracker;
        }

        // The dialogue: the giver's text, OK, the "quest complete" popup; the portrait rig is its own prefab.
        static GameObject QuestView()
        {
            GameObject view = Views.Make<QuestStateConnector>();
            QuestStateConnector connector = view.GetComponent<QuestStateConnector>();
            connector.portraitCameraPrefab.transform.SetParent(null, false);
            GameObject rig = new GameObject("PortraitCamera", typeof(Camera));
            GameObject holder = new GameObject("PortraitHolder");
            holder.transform.SetParent(rig.transform, false);
            holder.transform.localPosition = new Vector3(0f, 0f, 2f);
            connector.portraitCameraPrefab = EngineHost.MakePrefab(rig);
            connector.questGiverHolder.SetParent(null, false);
            connector.questGiverHolder = null;
            connector.dialogText.transform.SetParent(connector.textObject.transform, false);
            connector.questCompletePopup.AddComponent<Text>().text = "Quest complete!";
            connector.okButton.GetComponentInChildren<Text>().text = "OK";
            return view;
        }
    }
}
