/*
 * Drives the net used to catch an NPC. StartCatch sets the target and makes an Npc on it start
 * walking randomly. Update then points the arrow at the target, aims the circle at the
 * screen-centre world point and, once the target is close and no parsing runs, checks an overlap
 * sphere around the circle for it. Holding the target there longer than catchTime, and later than
 * catchStartDelay after StartCatch, calls CatchNpc, whose coroutine plays the catch, clears the
 * target and can switch the game to Win.
 */
using System.Collections;
using System.Linq;
using DG.Tweening;
using CYDARIX;
using UnityEngine;
using UnityEngine.Serialization;

namespace CYDARIX
{
    public class PlayerNetController : MonoBehaviour
    {
        public Human targetHuman;

        [Space]
        public SpriteRenderer arrowSprite;
        public Transform arrowParent;
        
        [Space]

        public Transform circleParent;
        
        public SpriteRenderer circle;

        public float radius;
        public LayerMask layerMask;
        private float fillTimer;
        public float catchTime = 0.1f;
        [SerializeField] private float catchStartDelay = 1f;
        private float catchTimer;

        [SerializeField] private ParticleSystem confettiParticle;
        [SerializeField] private Animator netAnimator;

        private float _catchStartTime;
        public bool isCatchSequence;
        private bool _endAfterCatch;

        public void StartCatch(Human human, bool endAfterCatch)
        {
            StaticInstance<CameraManager>.Instance.LooseFocus();
            _endAfterCatch = endAfterCatch;
            targetHuman = human;
            
            // Start running
            var npc = human.GetComponent<Npc>();
            if (npc)
            {
                npc.StartRandomWalking();
            }

            _catchStartTime = Time.time;
        }

        private void Update()
        {
            var success = false;
            // The net shows while there is a target or a catch is playing, and it scales toward 1
            // or 0 accordingly at the end of Update.
            var visible = targetHuman || isCatchSequence;

            if (visible)
            {
                var targetPos = transform.position;
                if (targetHuman)
                {
                    targetPos = targetHuman.transform.position;
                    arrowParent.LookAt(targetHuman.transform);
                }

                circleParent.LookAt(StaticInstance<CameraManager>.Instance.ScreenCenterWorldPos);

                var dist = Vector3.Distance(transform.position, targetPos);
                // In range means closer than 1.4 times the circle's local z offset, so a circle at
                // z 2 allows distances under 2.8; the arrow shrinks to zero while in range.
                var catchPossible = dist < circle.transform.localPosition.z * 1.4f;
                
                arrowSprite.transform.localScale =
                    Vector3.one * Mathf.Lerp(arrowSprite.transform.localScale.x,
                        catchPossible ? 0 : 1,
                        10f * Time.deltaTime);
                
                // isCatchSequence blocks a second catch while the coroutine runs.
                if (catchPossible && !isCatchSequence && !StaticInstance<ParserManager>.Instance.IsParsing)
                {
                    // Success handling
                    var result = Physics.OverlapSphere(circle.transform.position, radius, layerMask);
                    if (result.Length > 0)
                    {
                        // Every overlap hit is examined for the target.
                        var detected = result.Select(r => r.gameObject.GetComponent<Npc>()).FirstOrDefault(n => n && n.human == targetHuman);
                        if (detected && detected.human == targetHuman)
                        {
                            success = true;
                            catchTimer += Time.deltaTime;
                            // catchTimer grows only on frames with a successful hit and resets on
                            // any miss, so the target must stay inside the sphere continuously for
                            // longer than catchTime.
                            if (catchTimer > catchTime && (Time.time - _catchStartTime) > catchStartDelay)
                            {
                                CatchNpc(detected);
                            }
                        }
                    }
                }
            }

            if (!success)
                catchTimer = 0f;
            
            transform.localScale =
                Vector3.one * Mathf.Lerp(transform.localScale.x,
                    visible ? 1 : 0,
                    10f * Time.deltaTime);

            circle.color =
                Color.Lerp(circle.color,
                    success ? Color.red : Color.white,
                    10f * Time.deltaTime);
        }

        public void CatchNpc(Npc npc)
        {
            npc.StopRandomWalking();
            isCatchSequence = true;
            StartCoroutine(CatchEnum(npc));
        }

        /// <summary>
        /// Focuses the camera on the player and triggers the net animation, plays confetti after
        /// one second and clears the target after another, then waits until the player's human
        /// stops showing its holy emoji before ending the sequence; it switches to Win only when
        /// endAfterCatch was given.
        /// </summary>
        IEnumerator CatchEnum(Npc npc)
        {
            StaticInstance<CameraManager>.Instance.isLookingAtPlayer = true;
            netAnimator.SetTrigger("catched");

            yield return new WaitForSeconds(1f);
            confettiParticle.Play();

            yield return new WaitForSeconds(1f);
            targetHuman = null;
            StaticInstance<Player>.Instance.human.ShowHolyItem(null, false);
            
            yield return new WaitUntil(() => !StaticInstance<Player>.Instance.human.IsShowingHolyEmoji);
            isCatchSequence = false;

            if (_endAfterCatch)
            {
                StaticInstance<GameManager>.Instance.ChangeState(State.Win);
            }
        }
    }
}
