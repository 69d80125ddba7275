// A creature of the world. Every behaviourInterval seconds it ticks a behaviour tree made of the
// MobNode leaves: on its own it idles a while, then wanders to a random spot around its home,
// turning away from what blocks its way; while it follows the player it walks up to them and then
// stands looking at them. It belongs to a chunk's MobGenerator, which hides it when the chunk is
// far (LOD) and freezes its Rigidbody while the chunk's terrain has no collider.
using System;
using Common.BehaviourTrees;
using UnityEngine;

namespace Mobs
{
    public class Mob : MonoBehaviour
    {
        // Chunks with a higher LOD are too far for their mobs to be shown.
        public const int MAX_VISIBLE_LOD = 3;

        public MobNavigator navigator;
        public Rigidbody body;
        public Animator animator;
        public TriggerIndicator forwardObstacleIndicator;

        public bool shouldUpdateBehavior = true;
        // While set, the chunk's collider state makes the body kinematic or not.
        public bool shouldChangeKinematic = true;
        public bool disableChunkColliderCheck;
        public bool isFollowingPlayer;

        public float behaviourInterval = 0.25f;
        // The player counts as far, and is walked to, beyond this distance.
        public float followDistance = 4f;
        public float wanderRadius = 8f;
        public float minIdleTime = 2f;
        public float maxIdleTime = 6f;

        public MobInstanceData runtimeData;

        [NonSerialized]
        public MobGenerator mobGenerator;
        [NonSerialized]
        public ChunkIndex chunkIndex;

        private Node behaviour;
        private Vector3 homePosition;
        private float timeSinceTick;
        private int currentLod;
        private bool lodFunctionsDisabled;
        private bool chunkColliderEnabled = true;
        private bool boundsKnown;
        private Bounds bounds;
        private Rideable rideable;

        // The bounds of the mob's renderers, relative to its position.
        public Bounds relativeBounds
        {
            get
            {
                if (!boundsKnown)
                {
                    bounds = CalculateRelativeBounds();
                    boundsKnown = true;
                }
                return bounds;
            }
        }

        // The point under the mob's centre at the bottom of its bounds.
        public Vector3 groundPosition
        {
            get
            {
                Vector3 position = transform.position;
                return new Vector3(position.x, position.y + relativeBounds.min.y, position.z);
            }
        }

        private void Awake()
        {
            if (navigator == null)
                navigator = GetComponent<MobNavigator>();
            if (body == null)
                body = GetComponent<Rigidbody>();
            if (animator == null)
                animator = GetComponentInChildren<Animator>();
            if (forwardObstacleIndicator == null)
                forwardObstacleIndicator = GetComponentInChildren<TriggerIndicator>();
            rideable = GetComponent<Rideable>();
        }

        public void Init(MobInstanceData data, int lod, ChunkIndex index)
        {
            runtimeData = data;
            chunkIndex = index;
            homePosition = transform.position;
            BuildBehaviour();
            LoadLod(lod);
        }

        private void BuildBehaviour()
        {
            Node avoid = new Sequence(
                new IsObstacleAhead(this),
                new StandInPlaceNode(this),
                new Selector(new RotateNode(this), new AvoidObstacle(this)));

            if (isFollowingPlayer)
            {
                behaviour = new Selector(
                    avoid,
                    new Sequence(
                        new IsPlayerFar(this, followDistance),
                        new Selector(
                            new Sequence(new CanGoToPlayer(this), new SetDestinationNearPlayer(this)),
                            new AvoidObstacle(this))),
                    new Sequence(new LookAtPlayerNode(this), new StandInPlaceNode(this)));
            }
            else
            {
                behaviour = new Selector(
                    avoid,
                    new Sequence(
                        new WaitNode(this, minIdleTime, maxIdleTime),
                        new SetDestinationRandomNearObjectNode(this, homePosition, 1f, wanderRadius)));
            }
        }

        private bool IsMounted()
        {
            return rideable != null && rideable.isMounted;
        }

        private void Update()
        {
            if (!shouldUpdateBehavior || IsMounted())
                return;

            if (animator != null)
                animator.SetBool("walking", navigator.isMoving);

            if (!chunkColliderEnabled)
                return;

            timeSinceTick += Time.deltaTime;
            if (timeSinceTick < behaviourInterval)
                return;
            timeSinceTick = 0f;

            // A mob nobody initialised makes its home where it first ticks.
            if (behaviour == null)
            {
                homePosition = transform.position;
                BuildBehaviour();
            }

            // A follower takes the chunk it walks into, so it stays while its old chunk unloads.
            if (isFollowingPlayer && !ChunkIndex.GetFromPosition(transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk).Equals(chunkIndex))
                CheckChunkAndChangeParent();

            behaviour.Update();
        }

        public void LookAt(Vector3 target)
        {
            Vector3 direction = target - transform.position;
            direction.y = 0f;
            if (direction.sqrMagnitude > 0.0001f)
                transform.rotation = Quaternion.LookRotation(direction);
        }

        public void SwitchFollow()
        {
            isFollowingPlayer = !isFollowingPlayer;
            // A mob let go makes its home where it stands.
            homePosition = transform.position;
            navigator.ForceEndMovement();
            BuildBehaviour();
        }

        // While disabled, chunk LOD no longer hides the mob and the chunk's collider no longer
        // changes its body.
        public void DisableLodFunctions(bool disable)
        {
            lodFunctionsDisabled = disable;
            if (disable)
                disableChunkColliderCheck = true;
        }

        public void LoadLod(int lod)
        {
            currentLod = lod;
            if (lodFunctionsDisabled)
                return;
            gameObject.SetActive(lod <= MAX_VISIBLE_LOD);
        }

        public void OnChunkColliderEnable(bool enable)
        {
            chunkColliderEnabled = enable;
            if (shouldChangeKinematic && !disableChunkColliderCheck && body != null)
                body.isKinematic = !enable;
        }

        public void EnableAllColliders(bool enable)
        {
            foreach (Collider c in GetComponentsInChildren<Collider>(true))
            {
                c.enabled = enable;
            }
        }

        // Hands the mob to the chunk it stands on; it keeps its parent when that chunk is not loaded.
        public void CheckChunkAndChangeParent()
        {
            ChunkIndex index = ChunkIndex.GetFromPosition(transform.position, WorldSupervisor.instance.GetWorldConfig().sizeOfChunk);
            Chunk chunk;
            if (WorldSupervisor.instance.chunkCreator.TryToGetChunk(index, out chunk) && chunk.mobGenerator != null)
            {
                chunk.mobGenerator.RegisterMobToChunk(gameObject);
                chunkIndex = index;
            }
        }

        private Bounds CalculateRelativeBounds()
        {
            Renderer[] renderers = GetComponentsInChildren<Renderer>();
            if (renderers.Length == 0)
                return new Bounds(Vector3.zero, Vector3.one);
            Bounds result = renderers[0].bounds;
            for (int i = 1; i < renderers.Length; i++)
            {
                result.Encapsulate(renderers[i].bounds);
            }
            result.center -= transform.position;
            return result;
        }
    }
}
