/*
 * Swaps a map fragment's sprite, keeping its colours when unlocked and tinting it black when
 * locked.
 */
using UnityEngine;
using Common.Managers;
using UnityEngine.UI;


public class WorldFragment : MonoBehaviour {
    Image image;
    void Awake() {
        image = GetComponent<Image>();
    }

    public void ChangeRepresentation(Sprite sprite, bool isUnlocked) {
        image.sprite = sprite;
        image.color = isUnlocked ? Color.white : Color.black;
    }
}
