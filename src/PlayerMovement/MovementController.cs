// The base of the player's movement controllers: a plain object, not a component, that the
// PlayerController initialises for a movement mode and ticks with the input of each frame.
using UnityEngine;

namespace PlayerMovement
{
    // What a controller reads each frame; MovementInput is the one the InputReader builds.
    public abstract class InputInfo
    {
    }

    // What a controller is initialised with.
    public abstract class InitValues
    {
    }

    // The body a rigidbody controller moves, the animator it feeds, the transform whose forward
    // steers it and whether gravity is added.
    public class RigidbodyControllerInit : InitValues
    {
        public GameObject target;
        public Animator animator;
        public Transform forwardGenerator;
        public bool addGravity;

        public RigidbodyControllerInit(GameObject target, Animator animator, Transform forwardGenerator, bool addGravity)
        {
            this.target = target;
            this.animator = animator;
            this.forwardGenerator = forwardGenerator;
            this.addGravity = addGravity;
        }
    }

    public abstract class MovementController
    {
        // Whether the last input moved the body.
        public bool moving;

        public abstract void Init(InitValues values);

        public abstract void EnableMovement(bool enable);

        public abstract void AtFixedUpdate(InputInfo info);

        public abstract void AtUpdate(InputInfo info);

        public abstract void SetSpeedMultipler(float multipler);

        public abstract void IfInCollsion();
    }
}
