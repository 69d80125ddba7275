// Runs a value from one number to another over some seconds, calling back each frame and at the
// end; the object it returns is destroyed when the animation ends.
using System;
using UnityEngine;

public class FloatAnimator : MonoBehaviour
{
    private Action<float> onValue;
    private Action onEnd;
    private float from;
    private float to;
    private float seconds;
    private bool unscaled;
    private float elapsed;

    public static GameObject CreateNewAnimation(Action<float> onValue, float from, float to, float seconds, Action onEnd, bool unscaled = false)
    {
        GameObject go = new GameObject("FloatAnimator");
        FloatAnimator animator = go.AddComponent<FloatAnimator>();
        animator.onValue = onValue;
        animator.onEnd = onEnd;
        animator.from = from;
        animator.to = to;
        animator.seconds = seconds;
        animator.unscaled = unscaled;
        return go;
    }

    private void Update()
    {
        elapsed += unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
        float progress = seconds > 0f ? Mathf.Clamp01(elapsed / seconds) : 1f;
        onValue(Mathf.Lerp(from, to, progress));
        if (progress >= 1f)
        {
            if (onEnd != null)
            {
                onEnd();
            }
            Destroy(gameObject);
            enabled = false;
        }
    }
}
