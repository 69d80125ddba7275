// Walks a mob without a navmesh: a destination is accepted only where a ray from above meets
// terrain above the sea, and the mob then turns toward it and walks straight, by its Rigidbody's
// velocity when that is simulated, else by moving its transform.
using UnityEngine;

namespace Mobs
{
    public class MobNavigator : MonoBehaviour
    {
        public float speed = 2f;
        public float angularSpeed = 240f;
        public float stoppingDistance = 0.5f;
        // Degrees turned by one RotateLeft.
        public float rotateStep = 30f;
        // How far ahead GoForward walks.
        public float forwardDistance = 3f;
        // Height above the point from which the ground is looked for.
        public float groundCheckHeight = 50f;
        public Rigidbody body;

        private Vector3 destination;
        private bool hasDestination;

        public bool isMoving
        {
            get
            {
                return hasDestination && enabled;
            }
        }

        private void Awake()
        {
            if (body == null)
                body = GetComponent<Rigidbody>();
        }

        public bool SetDestination(Vector3 target)
        {
            Vector3 ground;
            if (!TryGetGround(target, out ground))
                return false;
            destination = ground;
            hasDestination = true;
            enabled = true;
            return true;
        }

        public void GoForward()
        {
            SetDestination(transform.position + transform.forward * forwardDistance);
        }

        public void RotateLeft()
        {
            transform.Rotate(0f, -rotateStep, 0f, Space.World);
        }

        public void ForceEndMovement()
        {
            hasDestination = false;
            if (body != null && !body.isKinematic)
                body.velocity = new Vector3(0f, body.velocity.y, 0f);
        }

        private bool TryGetGround(Vector3 point, out Vector3 ground)
        {
            ground = point;
            RaycastHit hit;
            Vector3 from = new Vector3(point.x, point.y + groundCheckHeight, point.z);
            int mask = LayerMask.GetMask(LayerConst.TERRAIN_LAYER, LayerConst.WATER_LAYER);
            if (!Physics.Raycast(from, Vector3.down, out hit, groundCheckHeight * 2f, mask, QueryTriggerInteraction.Collide))
                return false;
            if (hit.collider.gameObject.layer != LayerConst.GetTerrainLayer())
                return false;
            if (hit.point.y < WorldSupervisor.instance.GetWorldConfig().oceanHeight)
                return false;
            ground = hit.point;
            return true;
        }

        private void FixedUpdate()
        {
            if (!hasDestination)
                return;

            Vector3 toTarget = destination - transform.position;
            toTarget.y = 0f;
            if (toTarget.magnitude <= stoppingDistance)
            {
                ForceEndMovement();
                return;
            }

            Quaternion look = Quaternion.LookRotation(toTarget);
            transform.rotation = Quaternion.RotateTowards(transform.rotation, look, angularSpeed * Time.fixedDeltaTime);

            Vector3 forward = transform.forward;
            forward.y = 0f;
            Vector3 step = forward.normalized * speed;
            if (body != null && !body.isKinematic)
                body.velocity = new Vector3(step.x, body.velocity.y, step.z);
            else
                transform.position += step * Time.fixedDeltaTime;
        }
    }
}
