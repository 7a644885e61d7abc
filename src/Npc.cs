/*
 * Gives a Human-driven NPC idle wandering, a spot for the talking partner to stand, and a look
 * switch on selection. StartRandomWalking sets a random NavMesh target, and Update keeps picking
 * new ones whenever the human is within 2 units of it. StopRandomWalking zeroes movementStrength.
 * OnSelected remembers the current look target and points the head at the player's head;
 * OnDeselected restores it.
 */
using UnityEngine;
using UnityEngine.AI;

namespace CYDARIX
{
    public class Npc : MonoBehaviour
    {
        [SerializeField] float randomWalkRadius = 10f;
        [SerializeField] float talkingDistance = 1.2f;

        [SerializeField] bool customTalkingPos;
        [SerializeField] Vector3 talkingPosOffset;

        [SerializeField] Human defaultHumanToLook;

        [HideInInspector] public NpcGraphParser graphParser;
        [HideInInspector] public Human human;

        Transform _memLookedTrans;
        bool _isRandomWalking;

        public bool IsSelected => StaticInstance<CameraManager>.Instance.currentNpc == this;

        private void Awake()
        {
            graphParser = GetComponent<NpcGraphParser>();
            human = GetComponent<Human>();
        }

        private void Update()
        {
            if (_isRandomWalking)
            {
                human.rb.isKinematic = false;
                human.movementStrength = 1f;
                human.targetTrans = null;
                if (Vector3.Distance(transform.position, human.targetPos) < 2)
                {
                    human.targetPos = RandomNavmeshLocation(randomWalkRadius);
                }
            }
        }

        Vector3 RandomNavmeshLocation(float radius)
        {
            Vector3 finalPosition = transform.position;

            // Tries up to 30 points on the circle of the given radius; normalizing keeps them on
            // its edge, never inside. A point is accepted when NavMesh.SamplePosition finds mesh
            // within radius of it, and that point is returned at y 0. After 30 failures, the last
            // try is returned.
            for (int i = 0; i < 30; i++)
            {
                var v2 = Random.insideUnitCircle.normalized * radius;
                finalPosition = new Vector3(v2.x + transform.position.x, 0, v2.y + transform.position.z);
                if (NavMesh.SamplePosition(finalPosition, out NavMeshHit hit, radius, 1))
                {
                    return finalPosition;
                }
            }

            Debug.LogError(string.Format("Failed to find a target position within {0} unit radius.", radius), this);
            return finalPosition;
        }

        public void OnSelected()
        {
            // Keeps the previous target for OnDeselected unless it is the player's transform.
            if (human.lookedTrans != StaticInstance<Player>.Instance.transform)
            {
                _memLookedTrans = human.lookedTrans;
            }

            human.lookedTrans = StaticInstance<Player>.Instance.human.visual.headTrans;
        }

        public void OnDeselected()
        {
            human.lookedTrans = _memLookedTrans;
        }

        private void OnDrawGizmos()
        {
            if (customTalkingPos)
            {
                Gizmos.color = new Color(0.53f, 0.87f, 0.18f);

                Gizmos.DrawLine(transform.position, transform.position + talkingPosOffset);

                Gizmos.DrawWireSphere(transform.position + talkingPosOffset, 0.15f);
            }
        }

        public Vector3 GetTalkingPos(Vector3 from)
        {
            if (customTalkingPos)
            {
                return transform.position + talkingPosOffset;
            }

            // Picks the side the caller comes from. A caller left of the NPC gets a point
            // talkingDistance to the left and twice that toward -z; e.g. talkingDistance 1.2 gives
            // an offset of (-1.2, 0, -2.4).
            if (from.x < transform.position.x)
            {
                return transform.position + (Vector3.left * talkingDistance) + (Vector3.back * talkingDistance * 2);
            }
            else
            {
                return transform.position + (Vector3.right * talkingDistance) + (Vector3.back * talkingDistance * 2);
            }
        }

        public void StartRandomWalking()
        {
            human.movementStrength = 1;
            human.targetPos = RandomNavmeshLocation(randomWalkRadius);
            _isRandomWalking = true;
        }

        public void StopRandomWalking()
        {
            human.movementStrength = 0;
            _isRandomWalking = false;
        }

    }
}
