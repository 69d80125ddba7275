/*
 * Lets the player ride a mob. Mount saves the player's movement mode and switches to riding
 * movement and mode. It freezes the mob's navigation, colliders and physics, reparents the mob
 * under the player graphic, seats the human model and poses its bones from humanConfig. Dismount
 * and SoftDismount both undo the seating and lift the player clear of the mob. Only SoftDismount
 * restores the saved bone pose, and only Dismount resets the camera, movement type and player
 * mode. isMounted stops each of these from running twice, and FixedUpdate drives the mob's walk
 * animation while it is ridden.
 */
using Menu;
using PlayerMovement;
using System.Linq;
using UnityEngine;

public class Rideable : MonoBehaviour
{
    public Mobs.Mob mob;

    public RideableHumanConfig humanConfig;
    /// <summary>
    /// Filled by SetPlayerGraphicTransformsToRide with each configured bone's pre-ride local pose,
    /// indexed like the bone list. Slots for bones with no config entry stay null.
    /// </summary>
    public RideableBodyPart[] defaultPositions;
    public Transform humanPosition;

    public CameraConfiguration cameraConfig;
    public bool isMounted;
    /// <summary>
    /// The child named human, placed under humanPosition while mounted. It is set only by
    /// SitPlayerOnMob, which must run before TakePlayerOffMob.
    /// </summary>
    private Transform humanGraphic;
    /// <summary>
    /// The mob's parent before mounting, restored by TakePlayerOffMob.
    /// </summary>
    private Transform prevParent;

    private PlayerMode previousPlayerMode;
    private MovementModeInformation previousMovementMode;

    /// <summary>
    /// Applied to the player's movement controller while mounted. Both dismounts reset it to 1.
    /// </summary>
    public float speedMultiplier = 1.2f;

    public void Mount()
    {
        if (isMounted)
            return;

        isMounted = true;

        PlayerController playerController = WorldSupervisor.instance.GetPlayerScript();

        previousPlayerMode = WorldSupervisor.instance.GetPlayerScript().currentPlayerMode;
        // A return mode already recorded on the current mode is kept. Otherwise the current mode
        // is saved unless it is riding, so the mode to return to is never riding. If neither
        // applies, the value from the previous mount stays.
        if (playerController.currentMovementModeInformation.movementModeToReturn != null)
        {
            previousMovementMode = playerController.currentMovementModeInformation.movementModeToReturn;
        }else if(playerController.currentMovementMode != MovementMode.Riding)
        {
            previousMovementMode = playerController.currentMovementModeInformation;
        }
        playerController.ChangeMovementType(MovementModeInformation.GetRidingMovementMode(this, previousMovementMode));

        // Saved before SitPlayerOnMob reparents this object under the player graphic.
        prevParent = transform.parent;
        // The mob's navigation, colliders and physics are switched off so it can travel as a
        // kinematic child of the player graphic.
        mob.shouldChangeKinematic = false;
        mob.DisableLodFunctions(true);
        mob.navigator.enabled = false;
        mob.EnableAllColliders(false);
        mob.body.isKinematic = true;
        // The player's animator is stopped so it does not drive the bones that are posed below.
        playerController.animator.enabled = false;

        playerController.cameraConfig = cameraConfig;
        playerController.ChangePlayerMode(PlayerMode.GetRidingMode(gameObject));


        playerController.movementController.SetSpeedMultipler(speedMultiplier);
        playerController.TryToUpdateGameplay();

        // Seating records humanGraphic, which both dismount paths need later.
        SitPlayerOnMob(playerController.playerGraphic);

        SetPlayerGraphicTransformsToRide(playerController.playerGraphic);

    }

    private void FixedUpdate()
    {
        if (!isMounted)
            return;

        // Copies the player's moving flag to the mob's walking animator parameter every physics
        // step while ridden.
        mob.animator.SetBool("walking", WorldSupervisor.instance.GetPlayerScript().movementController.moving);
    }

    public void Dismount()
    {
        if (!isMounted)
            return;

        isMounted = false;
        var playerController = WorldSupervisor.instance.GetPlayerScript();

        // Unlike SoftDismount, this does not restore the bone pose saved in defaultPositions.
        TakePlayerOffMob(playerController.playerGraphic);

        var player = WorldSupervisor.instance.GetPlayerScript().playerObject.transform;
        // Lifts the player by the mob's BiggestAxis bounds size so they land clear of it.
        player.position += Vector3.up * mob.relativeBounds.size.BiggestAxis();

        playerController.cameraConfig = CameraConfiguration.DefaultPlayerCameraConfig();
        playerController.animator.enabled = true;
        // Switches to the current mode's movementModeToReturn, the same field Mount reads to
        // remember the mode from before riding.
        playerController.ChangeMovementType(playerController.currentMovementModeInformation.movementModeToReturn);
        playerController.movementController.SetSpeedMultipler(1f);

        WorldSupervisor.instance.GetPlayerScript().ChangePlayerMode(new PlayerMode());
        playerController.TryToUpdateGameplay();

        mob.EnableAllColliders(true);
        mob.shouldChangeKinematic = true;
        mob.DisableLodFunctions(false);
        // Only Dismount clears disableChunkColliderCheck and re-parents the mob by chunk.
        mob.disableChunkColliderCheck = false;
        mob.navigator.enabled = true;
        mob.CheckChunkAndChangeParent();
        
    }


    /// <summary>
    /// A lighter exit: it restores the bone pose and mob physics but keeps the camera
    /// configuration, movement type and player mode, and does not re-parent the mob by chunk.
    /// </summary>
    public void SoftDismount()
    {
        if (!isMounted)
            return;

        isMounted = false;
        var playerController = WorldSupervisor.instance.GetPlayerScript();

        TakePlayerOffMob(playerController.playerGraphic);
        SetPlayerGraphicTransformsToDefault(playerController.playerGraphic);

        var player = WorldSupervisor.instance.GetPlayerScript().playerObject.transform;
        player.position += Vector3.up * mob.relativeBounds.size.BiggestAxis();
        playerController.movementController.SetSpeedMultipler(1f);

        playerController.animator.enabled = true;

        mob.EnableAllColliders(true);
        mob.shouldChangeKinematic = true;
        // Unlike Dismount, this path makes the rigidbody non-kinematic directly.
        mob.body.isKinematic = false;
        mob.DisableLodFunctions(false);
        mob.navigator.enabled = true;
    }

    /// <summary>
    /// Moves the graphic onto the mob, then makes the mob a child of the graphic at zero local
    /// offset and rotation. Moving the graphic to the seat point then carries the mob along, and
    /// the human child is placed at the seat.
    /// </summary>
    public void SitPlayerOnMob(PlayerGraphic graphic)
    {
        graphic.transform.position = gameObject.transform.position;

        gameObject.transform.SetParent(graphic.gameObject.transform);
        transform.localPosition = Vector3.zero;
        transform.localRotation = Quaternion.identity;

        graphic.gameObject.transform.position = humanPosition.position;

        // Takes the first child found with the name human.
        humanGraphic = graphic.gameObject.GetChildrenWithName("human")[0];

        humanGraphic.transform.SetParent(humanPosition);
        humanGraphic.transform.localPosition = Vector3.zero;
        humanGraphic.transform.localRotation = Quaternion.identity;
    }

    public void TakePlayerOffMob(PlayerGraphic graphic)
    {
        // Puts human back under the player graphic at zero local position. Its local rotation is
        // not reset.
        humanGraphic.transform.SetParent(graphic.gameObject.transform);
        humanGraphic.transform.localPosition = Vector3.zero;

        // Returns the mob to its pre-mount parent, keeping its current world pose.
        transform.SetParent(prevParent);
    }

    /// <summary>
    /// For every transform under the root, the root included, that has a matching entry in
    /// humanConfig: saves its current local pose into defaultPositions, then applies the configured
    /// riding pose. First throws if no transform has the root name.
    /// </summary>
    public void SetPlayerGraphicTransformsToRide(PlayerGraphic graphic, string rootTransformName = "Human_root")
    {
        var rootTransform = graphic.gameObject.GetComponentsInChildren<Transform>().First(x => x.name.Equals(rootTransformName));
        var children = rootTransform.GetComponentsInChildren<Transform>();

        // Each call overwrites the saved poses with the bones' state at that moment.
        defaultPositions = new RideableBodyPart[children.Length];

        for (int i = 0; i < children.Length; i++)
        {
            //find transform in config
            for(int j = 0; j < humanConfig.bodyparts.Length; j++)
            {
                // Names must match exactly. Bones with no entry keep their pose and leave a null
                // slot.
                if(humanConfig.bodyparts[j].transformName.Equals(children[i].name))
                {
                    var cfg = humanConfig.bodyparts[j];

                    defaultPositions[i] = new RideableBodyPart();
                    defaultPositions[i].transformName = children[i].name;
                    defaultPositions[i].positionOnRide = children[i].localPosition;
                    defaultPositions[i].rotationOnRide = children[i].localRotation;
                    
                    children[i].localPosition = cfg.positionOnRide;
                    children[i].localRotation = cfg.rotationOnRide;
                }
            }
        }
    }
    /// <summary>
    /// Gives each bone whose name matches a saved entry its pre-ride local pose back, skipping null
    /// slots. Matching is by name, not index.
    /// </summary>
    public void SetPlayerGraphicTransformsToDefault(PlayerGraphic graphic, string rootTransformName = "Human_root")
    {
        var rootTransform = graphic.gameObject.GetComponentsInChildren<Transform>().First(x => x.name.Equals(rootTransformName));
        var children = rootTransform.GetComponentsInChildren<Transform>();

        for (int i = 0; i < children.Length; i++)
        {
            for (int j = 0; j < defaultPositions.Length; j++)
            {
                if (defaultPositions[j] != null && defaultPositions[j].transformName.Equals(children[i].name))
                {
                    var cfg = defaultPositions[j];

                    // The saved defaults reuse the OnRide fields of RideableBodyPart to hold the
                    // pose from before riding.
                    children[i].localPosition = cfg.positionOnRide;
                    children[i].localRotation = cfg.rotationOnRide;
                }
            }
        }
    }
    
}
