/*
 * Lets the player gather a resource structure. Interact checks the collectable's cooldown, looked
 * up by structure id, and passes the collection to a GatherAction together with the on-screen
 * interaction button. OnInteractionStart equips the tool, starts the animation and sounds, saves
 * the player position, dismounts a riding player and moves the player beside the resource.
 * OnInteractionEnd gives the item, counts the gather, plays a pickup icon animation, puts the
 * player back on the mount and restores the saved position, so it relies on OnInteractionStart
 * having run first.
 */
using System.Collections;
using Common.Managers;
using UnityEngine;
using UnityEngine.UI;

public class CollectableInteractable : Interactable
{
    public Equipment.Collectable collectable;
    private Vector3 savedPlayerPos;
    private Vector3 lastHitPoint;
    private GatherAction gatherAction;
    public Vector3 positionPivotOffset = new Vector3(0f, 1f, 0f);

    private void Start()
    {
        // Init comes from the Interactable base class and is called before the gather action is
        // created.
        Init();
        gatherAction = new GatherAction();
    }

    public override void Interact()
    {
        base.Interact();
        if (CanInteract())
        {
            PerformCollection();
        }
    }

    public override bool ShouldShow()
    {
        return Manager.Get<Equipment.ItemManager>().resourcesGatherable;
    }

    private void PerformCollection()
    {
        GameObject interactionButton = FindObjectOfType<Menu.InteractionModule>().interactionButton.gameObject;
        gatherAction.PerformAction(interactionButton, this, WorldSupervisor.instance.GetPlayerScript());
    }

    public override bool OnInteractionStart()
    {
        PlayerController player = WorldSupervisor.instance.GetPlayerScript();
        player.EquipTool(collectable.toolToGather);
        player.animator.SetTrigger("Use");
        StartCoroutine(InteractionSounds());
        // The position is saved before the player is moved, so OnInteractionEnd can put the player
        // back exactly where they were.
        savedPlayerPos = player.playerObject.transform.position;
        if (player.currentMovementMode == PlayerMovement.MovementMode.Riding)
        {
            savedPlayerPos = player.playerObject.transform.position;
            player.currentMovementModeInformation.mountedAnimal.TakePlayerOffMob(player.playerGraphic);
            player.animator.enabled = true;
        }
        SetPlayerPosition(player.playerObject);
        return true;
    }

    /// <summary>
    /// Plays the tool effect four times, at about 1, 1.6, 2.8 and 3.4 seconds of scaled game time
    /// after the start.
    /// </summary>
    private IEnumerator InteractionSounds()
    {
        PlayerController player = WorldSupervisor.instance.GetPlayerScript();
        yield return new WaitForSeconds(1f);
        player.soundSource.PlayEffect(collectable.toolToGather.ToString(), null);
        yield return new WaitForSeconds(0.6f);
        player.soundSource.PlayEffect(collectable.toolToGather.ToString(), null);
        yield return new WaitForSeconds(1.2f);
        player.soundSource.PlayEffect(collectable.toolToGather.ToString(), null);
        yield return new WaitForSeconds(0.6f);
        player.soundSource.PlayEffect(collectable.toolToGather.ToString(), null);
    }

    /// <summary>
    /// Places the target on the line from the resource towards it, at the collection distance. For
    /// example, a resource at the origin, a player at (4,0,3) and a distance of 2 give (1.6,0,1.2).
    /// A target standing exactly on the resource gives a zero direction and ends up at the
    /// resource's position.
    /// </summary>
    private void SetPlayerPosition(GameObject target)
    {
        float distance = Manager.Get<Equipment.ItemManager>().GetCollectionDistance();
        Vector3 direction = target.transform.position - transform.position;
        direction.Normalize();
        target.transform.position = transform.position + distance * direction;
    }

    public override bool OnInteractionEnd()
    {
        GameplayAnimation();
        Manager.Get<Equipment.ItemManager>().CollectItem(this, Equipment.Collectable.ToItem(collectable), 1);
        Manager.Get<StatsManager>().ResourceGathered();
        PlayerController player = WorldSupervisor.instance.GetPlayerScript();
        player.ClearTool();
        player.animator.SetTrigger("UseFinished");
        if (player.currentMovementMode == PlayerMovement.MovementMode.Riding)
        {
            player.animator.enabled = false;
            player.currentMovementModeInformation.mountedAnimal.SetPlayerGraphicTransformsToRide(player.playerGraphic, "Human_root");
            player.currentMovementModeInformation.mountedAnimal.SitPlayerOnMob(player.playerGraphic);
        }
        player.playerObject.transform.position = savedPlayerPos;
        return true;
    }

    /// <summary>
    /// If the current state is not a gameplay state, or it has no Map button, nothing is shown.
    /// Otherwise the collectable's icon flies from the resource to the Map button, and
    /// notifications are checked when the flight ends.
    /// </summary>
    private void GameplayAnimation()
    {
        Menu.GameplayState state = Manager.Get<StateMachineManager>().currentState as Menu.GameplayState;
        if (state == null)
        {
            return;
        }
        GameObject mapButton = state.GetButton(Menu.GameplayButtons.Map);
        if (mapButton == null)
        {
            return;
        }
        RectTransformPositionAnimation.SpawnPickup(transform.position, mapButton, collectable.graphic, image =>
        {
            image.preserveAspect = true;
            image.color = Color.white;
        }, 1.2f, false, 1f, () =>
        {
            if (state != null)
            {
                state.CheckNotifications();
            }
        }, false);
    }

    public int GetDistrict()
    {
        return WorldSupervisor.instance.sectorKeeper.GetResourceDistric(GetId());
    }

    public override void OnVisible(bool becameVisible)
    {
    }

    public override Sprite GetInteractIcon()
    {
        if (collectable == null)
        {
            return null;
        }
        return collectable.GetToolSprite();
    }

    public override Vector3 GetInterationsPosition()
    {
        return transform.position + positionPivotOffset;
    }

    /// <summary>
    /// The cooldown is looked up by the position-based id, so the resource can be gathered once its
    /// remaining time is zero or less.
    /// </summary>
    public override bool CanInteract()
    {
        return Manager.Get<Equipment.ItemManager>().collectableKeeper.GetTimeLeft(GetId()) <= 0d;
    }

    public override string GetInteractionInfo()
    {
        return string.Empty;
    }
}
