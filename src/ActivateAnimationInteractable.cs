/*
 * Plays a one-shot animation on an interactable and then hands control back to the player.
 * Interact gives the listed hand renderers the player's torso materials and starts the SetTrigger
 * coroutine. The coroutine finds an Animator, records the player's mode, switches the state
 * machine to EmptyState and fires the trigger. It can also swap the view to a cloned camera and
 * hide the player. It then waits for the current clip's length and calls OnInteractionEnd, which
 * undoes those steps in reverse. newCam and playerModeToReturn are the state shared between the
 * coroutine and OnInteractionEnd.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Common.Managers;
using Menu;

public class ActivateAnimationInteractable : Interactable
{
    public Vector3 positionPivotOffset = new Vector3(0, 1, 0);

    public string triggerName = "Activate";

    /// <summary>
    /// When set, the coroutine clones the main camera under cameraParentToSet and hides the player
    /// while the animation plays.
    /// </summary>
    public bool spawnsCamera;
    public Transform cameraParentToSet;
    /// <summary>
    /// The camera clone made by SetTrigger, which OnInteractionEnd destroys.
    /// </summary>
    GameObject newCam;

    public List<Renderer> opaqueHands = new List<Renderer>();
    public List<Renderer> handOverlays = new List<Renderer>();

    /// <summary>
    /// Captured by SetTrigger so OnInteractionEnd can restore the mode the player had before the
    /// interaction.
    /// </summary>
    PlayerMode playerModeToReturn;

    IEnumerator SetTrigger()
    {
        // Looks for the Animator on this object or its parents first, then in its children, and
        // stops the whole interaction if neither has one.
        Animator animator = GetComponentInParent<Animator>();
        if (animator == null)
        {
            animator = GetComponentInChildren<Animator>();
        }
        if (animator == null)
        {
            yield break;
        }

        // The mode is read before the switch to EmptyState, so the value restored later is the one
        // from before the interaction.
        playerModeToReturn = WorldSupervisor.instance.GetPlayerScript().currentPlayerMode;
        Manager.Get<StateMachineManager>().SetState<EmptyState>(null);
        // Waits one frame after the state change before firing the trigger.
        yield return new WaitForEndOfFrame();
        animator.SetTrigger(triggerName);

        if (spawnsCamera) {
            newCam = Instantiate(CameraCache.mainCamera.gameObject);
            newCam.transform.SetParent(cameraParentToSet);
            newCam.transform.localPosition = Vector3.zero;
            // Zeroing the local pose places the clone exactly on cameraParentToSet's position and
            // orientation.
            newCam.transform.localRotation = Quaternion.identity;

            SkyCamera.instance.SetTarget(newCam.transform);
            CameraCache.mainCamera.gameObject.SetActive(false);
            WorldSupervisor.instance.GetPlayerObject().SetActive(false);
        }
        // Waiting a frame lets the animator enter the triggered state, so the clip info read next
        // describes the new clip rather than the previous one.
        yield return new WaitForEndOfFrame();
        Debug.LogError("Waiting for " + animator.GetCurrentAnimatorClipInfo(0)[0].clip.length);
        yield return new WaitForSeconds(animator.GetCurrentAnimatorClipInfo(0)[0].clip.length);

        OnInteractionEnd();
        yield break;
    }

    public override void Interact()
    {
        base.Interact();

        if (opaqueHands != null) { 
            foreach (Renderer renderer in opaqueHands)
            {
                renderer.material = WorldSupervisor.instance.GetPlayerScript().playerGraphic.GetMaterial(PlayerGraphic.BodyPart.Torso);
            }
        }
        if (handOverlays != null) { 
            foreach(Renderer renderer in handOverlays)
            {
                renderer.material = WorldSupervisor.instance.GetPlayerScript().playerGraphic.GetAlphaMaterial(PlayerGraphic.BodyPart.Torso);
            }
        }

        StartCoroutine(SetTrigger());
    }

    public override bool OnInteractionStart()
    {
        return base.OnInteractionStart();
    }

    public override bool OnInteractionEnd()
    {
        // Restores gameplay: the state machine returns to GameplayState without a wait screen, the
        // player is shown again with its saved mode, and the main camera becomes the SkyCamera
        // target again.
        Destroy(newCam);
        Manager.Get<StateMachineManager>().SetState<GameplayState>(new GameplayStateStartParameter() { showWait = false});
        WorldSupervisor.instance.GetPlayerObject().SetActive(true);
        WorldSupervisor.instance.GetPlayerScript().ChangePlayerMode(playerModeToReturn);
        CameraCache.mainCamera.gameObject.SetActive(true);
        SkyCamera.instance.SetTarget(CameraCache.mainCamera.transform);
        return true;
    }

    public override bool CanInteract()
    {
        return true;
    }

    public override Vector3 GetInterationsPosition()
    {
        // With the default offset, the interaction point is one unit above the object's pivot.
        return transform.position + positionPivotOffset;
    }

    public override string GetInteractionInfo()
    {
        return base.GetInteractionInfo();
    }

}
