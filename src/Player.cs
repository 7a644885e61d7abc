/*
 * Drives the player's Human each frame, choosing where it walks and what it looks at. The choice
 * depends on the net controller's target, CameraManager state and whether a dialogue parse or
 * cutscene is running. The CameraManager reference is set only once the game reaches Loaded. Until
 * then, Update only toggles pathfinding. Talker and Human are fetched in Awake and are also read
 * through Player.Instance by NpcGraphParser.
 */
using UnityEngine;

namespace CYDARIX
{
    public class Player : StaticInstance<Player>
    {
        [HideInInspector] public Human human;
        [HideInInspector] public Talker talker;
        [SerializeField] public PlayerNetController netController;

        private CameraManager _cam;
        private System.Action<State> _onStateChanged;

        protected override void Awake()
        {
            base.Awake();
            talker = GetComponent<Talker>();
            human = GetComponent<Human>();

            GameManager.OnAfterStateChanged += _onStateChanged = (s) =>
            {
                if (s == State.Loaded)
                {
                    _cam = CameraManager.Instance;
                }
            };
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }

        private void Update()
        {
            // Pathfinding is off while the net controller has a target human.
            human.usePathfinding = !netController.targetHuman;
            if (!_cam) return;

            //Walking in players direction will be managed by player script. camman.islooking
            //Looking to the target npc if talking/in catch sequence
            //Or looking randomly to the cam
            
            human.overrideLookDirection = false;
            // Priority: catch sequence with a target, camera looking at the player, current NPC,
            // running story, then free movement. overrideLookDirection is reset just above, so
            // only the camera branch turns it on.
            if (netController.targetHuman && netController.isCatchSequence)
            {
                // While a holy emoji is shown, the look target is left unchanged.
                if (!human.IsShowingHolyEmoji) human.lookedTrans = netController.targetHuman.visual.headTrans;
            }
            else if (_cam.isLookingAtPlayer)
            {
                if(!human.IsShowingHolyEmoji) human.lookedTrans = _cam.cam.transform;

                // Targeting its own position makes the player stand still.
                human.targetPos = transform.position;
                human.overrideLookDirection = true;
                human.lookDirection = Vector3.back; //Always look at camera
            }
            else if (_cam.currentNpc)
            {
                // Walks to the talking position the NPC gives for the player's current position.
                human.targetPos = _cam.currentNpc.GetTalkingPos(transform.position);
                human.lookedTrans = _cam.currentNpc.human.visual.headTrans;
            }
            else if(ParserManager.Instance.IsParsing || CutsceneManager.Instance.IsPlaying)
            {
                //Story operation just stop humvee
                human.targetPos = transform.position;
            }
            else
            {
                // With nothing else going on, the player walks toward the world point at the
                // screen centre and looks at nothing in particular.
                human.targetPos = _cam.ScreenCenterWorldPos;
                human.lookedTrans = null;
            }
        }
    }
}
