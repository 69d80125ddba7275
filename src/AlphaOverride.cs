/*
 * Sets the alpha of an Image, or failing that a Text, on this object after a short real-time wait.
 * The static helper applies an alpha to an object and all its descendants.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;

public class AlphaOverride : MonoBehaviour
{
    public float alpha = 1f;
    public bool atStart = true;

    void Start()
    {
        if(atStart)
            StartCoroutine(ChangeMainAlpha());
    }

    IEnumerator ChangeMainAlpha()
    {
        // Real-time waiting still finishes when the time scale is 0.
        yield return new WaitForSecondsRealtime(0.01f);
        ChangeAlpha(gameObject, alpha);
    }

    public static void ChangeAlphaOfThisAndChildren(GameObject target, float alpha)
    {
        ChangeAlpha(target, alpha);
        foreach (Transform o in target.transform)
        {
            // Recurses depth-first through every descendant.
            ChangeAlphaOfThisAndChildren(o.gameObject, alpha);
        }
    }

    static void ChangeAlpha(GameObject target, float alpha)
    {
        var img = target.GetComponent<Image>();
        var txt = target.GetComponent<Text>();
        // An object with both an Image and a Text only has the Image changed.
        if (img != null)
            img.color = img.color.WithAlpha(alpha);
        else if (txt != null)
            txt.color = txt.color.WithAlpha(alpha);
    }
}
