/*
 * Centres a top notification in its parent by zeroing its local position after the base
 * preparation.
 */
using Common.Managers;
using Common.Managers.Localization;
using DG.Tweening;
using TMPro;
using UnityEngine;

public class Toast : TopNotification
{
    public override void PrepareToShow(bool setAtTop)
    {
        base.PrepareToShow(setAtTop);

        transform.localPosition = Vector3.zero;
    }
}
