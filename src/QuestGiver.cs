/*
 * Asset holding a quest giver's name and portrait prefab, created from the Player menu.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "QuestGiver", menuName = "Player/QuestGiver", order = 1)]
public class QuestGiver : ScriptableObject
{
    public GameObject portraitPrefab;
    public string questGiverName;
}
