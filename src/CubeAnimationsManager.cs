/*
 * Plays a trigger-driven animation on a game object. It does this by reparenting the object under
 * the first child of a freshly instantiated prefab that carries an Animator. After a real-time
 * wait it puts the object back and destroys the prefab. The type-to-animation map is built once
 * from availableAnimations, in Init or lazily on the first animate call, and supplies the wait
 * duration. The world and UI variants differ only in the prefab used and in whether the object's
 * local scale is restored afterwards.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class CubeAnimationsManager : Common.Managers.Manager {

    public List<GenericCubeAnimation> availableAnimations;
    public Dictionary<GenericAnimationType, GenericCubeAnimation> typeToAnimation = new Dictionary<GenericAnimationType, GenericCubeAnimation>();
    private bool dictInitialized = false;

    public GameObject animationCubePrefab;
    public GameObject animationUIPrefab;

    public override void Init() {
        InitializeDict();
    }

    /// <summary>
    /// Later entries with the same animationType overwrite earlier ones, so the last one in
    /// availableAnimations wins.
    /// </summary>
    private void InitializeDict(){
        if (dictInitialized) return;
        foreach (var animation in availableAnimations){
            typeToAnimation[animation.animationType] = animation;
        }
        dictInitialized = true;
    }

    public void AnimateObject(GameObject toAnimate, GenericAnimationType animationType){
        // Builds the map here too, so durations are available even if Init has not run yet.
        InitializeDict();
        StartCoroutine(AnimateObjectCoroutine(toAnimate, animationType));
    }

    public void AnimateObjectOnUI(GameObject toAnimate, GenericAnimationType animationType) {
        InitializeDict();
        StartCoroutine(AnimateObjectOnUICoroutine(toAnimate, animationType));
    }

    public IEnumerator AnimateObjectCoroutine(GameObject toAnimate, GenericAnimationType animationType) {
        // SetParent keeps the world transform by default, so localScale is recomputed on each
        // reparent; the scale saved here is put back at the end.
        var baseScale = toAnimate.transform.localScale;
        var parent = toAnimate.transform.parent;
        var animCube = Instantiate(animationCubePrefab, toAnimate.transform.position, toAnimate.transform.rotation);
        var animator = animCube.transform.GetChild(0).gameObject.GetComponent<Animator>();
        // Unscaled time keeps the animation playing while Time.timeScale is zero, matching the
        // real-time wait below.
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (parent != null)
            animCube.transform.SetParent(parent);
        toAnimate.transform.SetParent(animCube.transform.GetChild(0));

        // The trigger name is the enum name, for example Grow gives "Grow", so the Animator
        // controller needs a trigger of that exact name.
        animator.SetTrigger(animationType.ToString());
        // Waits 1.2 times the configured duration, e.g. 0.5 becomes 0.6 real seconds; the type
        // must have an entry in availableAnimations or this lookup throws.
        yield return new WaitForSecondsRealtime(typeToAnimation[animationType].duration * 1.2f);
        // The object may have been destroyed during the wait; Unity's null check covers that.
        if (toAnimate != null)
            toAnimate.transform.SetParent(parent);
        yield return new WaitForEndOfFrame();
        // Destroying the cube also destroys anything still parented under it, which is why the
        // object is moved out first.
        Destroy(animCube);
        if (toAnimate != null)
            toAnimate.transform.localScale = baseScale;
    }

    public IEnumerator AnimateObjectOnUICoroutine(GameObject toAnimate, GenericAnimationType animationType) {
        
        var parent = toAnimate.transform.parent;
        var animCube = Instantiate(animationUIPrefab, toAnimate.transform.position, toAnimate.transform.rotation);
        var animator = animCube.transform.GetChild(0).gameObject.GetComponent<Animator>();
        animator.updateMode = AnimatorUpdateMode.UnscaledTime;
        if (parent != null)
            animCube.transform.SetParent(parent);
        toAnimate.transform.SetParent(animCube.transform.GetChild(0));

        animator.SetTrigger(animationType.ToString());
        yield return new WaitForSecondsRealtime(typeToAnimation[animationType].duration * 1.2f);
        if (toAnimate != null)
            toAnimate.transform.SetParent(parent);
        yield return new WaitForEndOfFrame();
        Destroy(animCube);
    }

    public enum GenericAnimationType { Grow, Shrink, GrowUI, Harvest, Jump, }

    [System.Serializable]
    public class GenericCubeAnimation{
        public GenericAnimationType animationType;
        public float duration;
    }
}
