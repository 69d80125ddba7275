/*
 * Moves a flying or swimming body through forces on its Rigidbody. FlyingInitValues bundles the
 * tuning values and offers flying and swimming presets. Init copies them in and hooks up the
 * target's ColliderBridge. AtFixedUpdate turns each MovementInput into force, then damping, a
 * speed cap, optional gravity and vertical thrust. Unity's own gravity is switched off, so any
 * downward pull comes from the manual force. Init must run before the other calls.
 */
using UnityEngine;

namespace PlayerMovement
{
    /// <summary>
    /// Tuning data for the controller. The four-argument constructor leaves every float at 0 until
    /// SetValues is called.
    /// </summary>
    public class FlyingInitValues : RigidbodyControllerInit
    {
        //Forward movement velocity
        public float speed;
        //Strifing movement velocity
        public float strifeSpeed;
        //MAx velocity object can have
        public float maxVelocity;
        //Inertia factor of the objcet
        public float dumpVelocityValue;
        //Gravity value applied to object, set it to 0 for no gravity, > 0 to get object not  floating
        public float gravity;

        public FlyingInitValues(GameObject target, Animator animator, Transform forwardGenerator, bool addGravity, float speed, float strifeSpeed, float maxVelocity, float dumpVelocityValue, float gravity) : base(target, animator, forwardGenerator, addGravity)
        {
            SetValues(speed, strifeSpeed, maxVelocity, dumpVelocityValue, gravity);
        }

        public FlyingInitValues(GameObject target, Animator animator, Transform forwardGenerator, bool addGravity) : base(target, animator, forwardGenerator, addGravity)
        {
        }

        /// <summary>
        /// Returns default flying init values
        /// </summary>
        /// <param name="target"></param>
        /// <param name="animator"></param>
        /// <param name="forwardGenerator"></param>
        /// <param name="addGravity"></param>
        /// <returns></returns>
        public static FlyingInitValues GetBasicFlying(GameObject target, Animator animator, Transform forwardGenerator, bool addGravity)
        {
            // Flying preset: speed 50, strafe 60, max velocity 15, damping 0.95 and a gravity
            // value of 0.
            return new FlyingInitValues(target, animator, forwardGenerator, addGravity, 50, 60, 15, 0.95f, 0);
        }

        /// <summary>
        /// Returns default swiming init values
        /// </summary>
        /// <param name="target"></param>
        /// <param name="animator"></param>
        /// <param name="forwardGenerator"></param>
        /// <param name="addGravity"></param>
        /// <returns></returns>
        public static FlyingInitValues GetBasicSwiming(GameObject target, Animator animator, Transform forwardGenerator, bool addGravity)
        {
            // Swimming preset: speeds 38 and 50, a cap of 12, damping 0.999 and a gravity value of
            // 3, which is applied only when addGravity is true.
            return new FlyingInitValues(target, animator, forwardGenerator, addGravity, 38, 50, 12, 0.999f, 3);
        }

        public void SetValues(float speed, float strifeSpeed, float maxVelocity, float dumpVelocityValue, float gravity)
        {
            this.speed = speed;
            this.strifeSpeed = strifeSpeed;
            this.maxVelocity = maxVelocity;
            this.dumpVelocityValue = dumpVelocityValue;
            this.gravity = gravity;
        }
    }

    public class FlyingRigidbodyFPSController : MovementController, ColliderListener
    {
        GameObject target;
        Transform forwardTransform;

        Rigidbody rigidbody;
        Transform transform;

        FlyingInitValues initValues;
        /// <summary>
        /// Scales the movement forces; 1 leaves them unchanged. SetSpeedMultipler sets it.
        /// </summary>
        float multipler = 1;

        float _speed = 50f;
        /// <summary>
        /// Reading returns the base speed times the multiplier, e.g. 50 × 1.5 = 75, while writing
        /// stores only the base.
        /// </summary>
        public float speed
        {
            get
            {
                return _speed * multipler;
            }
            set
            {
                _speed = value;
            }
        }
        /// <summary>
        /// These defaults match the flying preset and are overwritten by Init.
        /// </summary>
        float strifeSpeed = 60f;

        float maxVelocity = 15;
        float dumpVelocityValue = 0.95f;

        public override void Init(InitValues values)
        {
            // values must be a FlyingInitValues, because the lines below read from the cast
            // result.
            initValues = values as FlyingInitValues;

            target = initValues.target;
            forwardTransform = initValues.forwardGenerator;
            // The setter stores only the base speed, so the multiplier is not baked in. Gravity is
            // not copied here; AtFixedUpdate reads it from initValues every step.
            speed = initValues.speed;
            strifeSpeed = initValues.strifeSpeed;
            maxVelocity = initValues.maxVelocity;
            dumpVelocityValue = initValues.dumpVelocityValue;

            rigidbody = target.GetComponent<Rigidbody>();

            // Rotation is frozen so that forces only translate the body, and Unity gravity is off
            // in favour of the manual force in AtFixedUpdate.
            rigidbody.freezeRotation = true;
            rigidbody.useGravity = false;

            transform = target.transform;

            // Registers this controller with the target's ColliderBridge so that collision
            // messages reach the callbacks below.
            target.GetComponent<ColliderBridge>().Initialize(this);

            // The target needs a YPositionKeeper, which Init switches on.
            target.GetComponent<YPositionKeeper>().enabled = true;

            ResetAnimator();
        }

        void ResetAnimator()
        {
            initValues.animator.SetFloat("strafe", 0);
            initValues.animator.SetFloat("forward", 0);
        }

        /// <summary>
        /// Disabling freezes every position axis and makes the body kinematic, so it stops and
        /// ignores forces. Enabling keeps only rotation frozen.
        /// </summary>
        public override void EnableMovement(bool enable)
        {
            if (enable)
            {
                rigidbody.constraints = RigidbodyConstraints.FreezeRotation;
            }
            else
            {
                rigidbody.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            }
            rigidbody.isKinematic = !enable;
        }

        public override void AtFixedUpdate(InputInfo info)
        {
            if (rigidbody == null)
            {
                // Returns until Init has cached the Rigidbody.
                return;
            }

            // The cast yields null unless info is a MovementInput.
            MovementInput inputInfo = info as MovementInput;
            moving = inputInfo.moving;

            // Forward movement follows forwardTransform, and strafing follows the body's own right
            // axis. Both use base speeds, and the multiplier is applied once to their sum.
            Vector3 forward = (forwardTransform.forward * inputInfo.axisY) * _speed;
            Vector3 right = transform.right * inputInfo.axisX * strifeSpeed;
            var v = forward + right;
            // In the editor, forward comes from the player object instead of forwardTransform.
            if (Application.isEditor)
                v = ((WorldSupervisor.instance.GetPlayerObject().transform.forward * inputInfo.axisY) * _speed) + (transform.right * inputInfo.axisX * strifeSpeed);

            // Example: axisY 1, axisX 0, base speed 50 and multiplier 2 give a force of 100 along
            // forward.
            rigidbody.AddForce(v * multipler, ForceMode.Force);

            //Dumpering velocity
            rigidbody.velocity *= dumpVelocityValue;

            //Setting max velocity
            if (rigidbody.velocity.magnitude > maxVelocity)
            {
                // Damping runs before this cap: 0.95 turns a velocity of 10 into 9.5 each step.
                // The cap then keeps the direction, so a speed of 20 with a maximum of 15 becomes
                // 15.
                rigidbody.velocity = rigidbody.velocity.normalized * maxVelocity;
            }

            //Adding gravity
            if (initValues.addGravity)
            {
                // The force scales with mass, so every body gets the same downward acceleration. A
                // gravity value of 0 adds nothing.
                rigidbody.AddForce(new Vector3(0, -initValues.gravity * rigidbody.mass, 0));
            }

            // Up wins when both are pressed. The vertical thrust uses the speed property, which
            // already includes the multiplier.
            if (inputInfo.up)
            {
                rigidbody.AddForce(new Vector3(0, speed, 0));
            }
            else if (inputInfo.down)
            {
                rigidbody.AddForce(new Vector3(0, -speed, 0));
            }

            {
                // Normalizes local velocity for the animator: moving forward at 12.5 with speed 50
                // gives 12.5 / 50 × 4 = 1.
                Vector3 localvelocity = rigidbody.transform.InverseTransformDirection(rigidbody.velocity);
                initValues.animator.SetFloat("strafe", localvelocity.x / speed * 4);
                initValues.animator.SetFloat("forward", localvelocity.z / speed * 4);
            }
        }

        public override void AtUpdate(InputInfo info)
        {
        }

        public override void SetSpeedMultipler(float multipler)
        {
            this.multipler = multipler;
        }

        public override void IfInCollsion()
        {
        }

        public void OnCollisionEnter(Collision collision)
        {
        }

        public void OnTriggerEnter(Collider other)
        {
        }

        /// <summary>
        /// Only stay collisions are handled, and they call IfInCollsion, which does nothing in this
        /// class.
        /// </summary>
        public void OnCollisionStay()
        {
            IfInCollsion();
        }

        public void OnTriggerStay(Collider other)
        {
        }

        public void OnTriggerExit(Collider other)
        {
        }
    }
}
