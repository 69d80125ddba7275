/*
 * Extends the teleport panel with a separate scroll counter. Init spawns the counter prefab beside
 * this panel under the same parent, and every Refresh, show and hide is mirrored onto it so its
 * text always equals the current scroll count.
 */
using UnityEngine;
using Common.Managers;
using Menu;

public class TeleportWithCounterMapModule : TeleportMapModule {
    public GameObject TeleportCounterSubModule;
    private TeleportCounterMapModule teleportCounterMapModule;
    public override void Init() {
        base.Init();

        GameObject teleportCounterMapGO = Instantiate(TeleportCounterSubModule);
        teleportCounterMapGO.transform.SetParent(transform.parent, false);
        // As first sibling, the counter is drawn first, behind the panel's other UI.
        teleportCounterMapGO.transform.SetAsFirstSibling();
        this.teleportCounterMapModule = teleportCounterMapGO.GetComponent<TeleportCounterMapModule>();

        // base.Init already ran Refresh before the counter existed, so the count is set here
        // explicitly.
        if (this.teleportCounterMapModule != null) {
            this.teleportCounterMapModule.text.text = teleportNum.ToString();
        }
    }
    public override void Refresh(int polygonId) {
        base.Refresh(polygonId);
        if (this.teleportCounterMapModule != null) {
            this.teleportCounterMapModule.text.text = teleportNum.ToString();
        }
    }
    public override void OnShow() {
        base.OnShow();
        this.teleportCounterMapModule.gameObject.SetActive(true);
    }
    public override void OnHide() {
        base.OnHide();
        this.teleportCounterMapModule.gameObject.SetActive(false);
    }
}
