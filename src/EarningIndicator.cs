/*
 * Shows the soft currency and the count of one managed resource at a time, rotating through all
 * resources. Every timeToShowResource seconds of unscaled time, a coroutine slides the resource
 * icon left to xmin, jumps it to xmax, swaps in the next resource from the queue, and slides it to
 * desiredx. The changing flag keeps a second switch from starting while one runs.
 */
using Common.Managers;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EarningIndicator : MonoBehaviour
{
    public Text resourceValueText;
    public Text earningsText;
    public Image resourceImage;
    public Image softCurrencyImage;
    Queue<ManagedResource> resourceQueue = new Queue<ManagedResource>();
    ManagedResource currentResourceShowing;
    RectTransform resourceTransf;
    public float timeToShowResource = 5;
    float timerShowing;
    Dictionary<ManagedResource, int> resources;

    // Start is called before the first frame update
    void Start()
    {
        // Start dequeues the first key, so at least one resource is required; Dequeue on an empty
        // queue throws InvalidOperationException.
        resources = Manager.Get<PlaceableManager>().GetResourceValues();
        resourceTransf = resourceImage.gameObject.GetComponent<RectTransform>();
        foreach (var resource in resources)
        {
            resourceQueue.Enqueue(resource.Key);
        }
        // The resource being shown is kept out of the queue and goes back in at the next switch.
        currentResourceShowing = resourceQueue.Dequeue();
        timerShowing = timeToShowResource;
    }

    // Update is called once per frame
    void Update()
    {
        // Refreshed every frame; the shown resource must still be a key, or the lookup below
        // throws KeyNotFoundException.
        resources = Manager.Get<PlaceableManager>().GetResourceValues();

        if(resourceValueText) resourceValueText.text = "" + resources[currentResourceShowing];
        if(resourceImage) resourceImage.sprite = currentResourceShowing.resourceIcon;
        if (earningsText) earningsText.text = "" + Manager.Get<SoftCurrencyManager>().softCurrency;
        // Unscaled time keeps the rotation going when the time scale is 0.
        timerShowing -= Time.unscaledDeltaTime;
        if(timerShowing <= 0 && !changing)
        {
            timerShowing = timeToShowResource;
            SwitchResource();
        }
    }

    public float xmin = -310;
    public float desiredx = -65;
    public float xmax =  150;
    bool changing;

    private void SwitchResource()
    {
        // With a single resource the queue is empty after Start, so no switch ever runs.
        if( resourceQueue.Count > 0 && resourceQueue.Peek() != currentResourceShowing)
        {
            StartCoroutine(SwitchResourceCoroutine());
        }
    }

    IEnumerator SwitchResourceCoroutine()
    {
        changing = true;
        float t;
        float steps;
        float dx;

        t = 0.3f;
        // The step count comes from this frame's delta time; at 0.3 s and 0.02 s per frame there
        // are 15 steps, so moving from -65 to -310 gives a dx of about 16.3 per frame.
        steps = t / Time.unscaledDeltaTime;
        dx = (resourceTransf.anchoredPosition.x - xmin) / steps;
        while (t > 0)
        {
            resourceTransf.anchoredPosition = new Vector2(resourceTransf.anchoredPosition.x - dx, resourceTransf.anchoredPosition.y);
            t -= Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Snaps past the left edge, then jumps to the right side so the new resource enters from
        // the right.
        resourceTransf.anchoredPosition = new Vector2(xmax, resourceTransf.anchoredPosition.y);
        resourceQueue.Enqueue(currentResourceShowing);
        currentResourceShowing = resourceQueue.Dequeue();

        t = 0.3f;
        steps = t / Time.unscaledDeltaTime;
        // From xmax 150 to desiredx -65 over the same 15 steps, dx is about 14.3.
        dx = (resourceTransf.anchoredPosition.x - desiredx) / steps;
        while (t>0)
        {
            resourceTransf.anchoredPosition = new Vector2(resourceTransf.anchoredPosition.x - dx, resourceTransf.anchoredPosition.y);
            t -= Time.unscaledDeltaTime;
            yield return new WaitForEndOfFrame();
        }
        // Snaps to the exact target, which absorbs any rounding left over from the per-frame
        // steps.
        resourceTransf.anchoredPosition = new Vector2(desiredx, resourceTransf.anchoredPosition.y);

        changing = false;
    }
}
