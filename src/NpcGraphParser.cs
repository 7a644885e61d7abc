/*
 * Runs one NPC's dialogue graph as a coroutine that waits its turn on ParserManager's shared
 * ParsingStack. GetInput matches player emojis against the graph, and a match goes to MakeRequest,
 * which builds a ParseRequest, starts ParserEnum and hands the request to
 * ParserManager.AddRequest. ParserEnum waits until its request is on top of the stack, then walks
 * nodes through GetNext and handles each node type: speech, waits, looks, face changes, camera
 * focus, events and cutscenes. Afterwards it restores the NPC's look target and face, clears the
 * camera focus and pops its request. The parser registers with ParserManager on the Loaded state
 * and removes itself in OnDestroy.
 */
using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace CYDARIX
{
    [RequireComponent(typeof(Talker))]
    public class NpcGraphParser : SerializedMonoBehaviour
    {
        [SerializeField] private float delayAfterSay;
        [SerializeField] private float delayAfterComplete;
        [HideInInspector] public Talker talker;
        public DialogueGraph graph;
        /// <summary>
        /// Copy taken in Awake. GetInput and the run loop use this copy, so later changes to the
        /// public graph field do not change which graph is parsed.
        /// </summary>
        private DialogueGraph _graph;
        [HideInInspector] public Npc npc;
        private System.Action<State> _onStateChanged;

        public bool IsParsing { get; private set; }
        /// <summary>
        /// Stays true while any other request from this parser is still on the stack (see the check
        /// after the first wait in ParserEnum).
        /// </summary>
        public bool IsWaitingForParsing { get; private set; }

        private void Awake()
        {
            talker = GetComponent<Talker>();
            npc = GetComponent<Npc>();
            _graph = graph;

            GameManager.OnAfterStateChanged += _onStateChanged = (s) =>
            {
                if (s == State.Loaded)
                {
                    ParserManager.Instance.AddParser(this);
                }
            };
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
            // Unity's bool conversion is false for a missing or destroyed instance, so removal is
            // skipped when the manager is already gone.
            if (!ParserManager.Instance) return;
            ParserManager.Instance.RemoveParser(this);
        }

        public bool GetInput(Sprite[] input)
        {
            if (!_graph)
            {
                Debug.LogError("Received input but no graph available!", this);
                return false;
            }

            // The return value reports whether a node matched. A missing graph returns false
            // before any match is tried.
            OnTalkedNode node = _graph.MatchNode(input);
            if (node)
            {
                Debug.Log($"Found a match, {node.name}");
                MakeRequest(node);
            }
            return node != null;
        }

        public IRequest MakeRequest(DialogueNode startingNode)
        {
            var request = new ParseRequest();
            request.Parser = this;
            request.StartingNode = startingNode;
            // The enumerator is stored on the request before it starts. StartCoroutine runs the
            // coroutine up to its first yield, so the waiting flag is set before AddRequest is
            // called.
            request.ParserEnum = ParserEnum(request);
            StartCoroutine(request.ParserEnum);
            ParserManager.Instance.AddRequest(request);
            return request;
        }

        private WaitUntil WaitYourTurn(IRequest req)
        {
            // The predicate is checked again each frame. The Count check keeps Peek from running
            // on an empty stack.
            return new WaitUntil(() =>
                ParserManager.Instance.ParsingStack.Count > 0 && ParserManager.Instance.ParsingStack.Peek() == req);
        }

        private IEnumerator ParserEnum(ParseRequest req)
        {
            Debug.Log("Waiting on the que...", this);
            IsWaitingForParsing = true;
            yield return WaitYourTurn(req);

            // The flag is cleared only when no other request from this parser remains. Example: if
            // requests A and B both come from this parser, B is still on the stack when A starts,
            // so the flag stays true.
            if (ParserManager.Instance.ParsingStack.OfType<ParseRequest>().All((x) => x.Parser != this || x == req))
            {
                IsWaitingForParsing = false;
            }

            Debug.Log($"Start ParsingRequest of {name}:{req.StartingNode}", this);
            IsParsing = true;

            DialogueNode currNode = req.StartingNode;

            // For matched input, the player first speaks the input emojis. The player's bubble
            // sits on the right when the player is left of this NPC.
            if (currNode is OnTalkedNode talkedNode)
            {
                Player.Instance.talker.bubbleAnim.bubble.IsRight = Player.Instance.transform.position.x < transform.position.x;
                Player.Instance.talker.bubbleAnim.Talk(talkedNode.Emojis, false, 1f);
                yield return new WaitUntil(() => !Player.Instance.talker.IsTalking);
                yield return new WaitForSeconds(1f);
                Player.Instance.talker.bubbleAnim.bubble.Close();
                yield return new WaitForSeconds(0.3f);
            }

            // Snapshot of state restored when the run ends. Persisting LookAt and ChangeFace nodes
            // overwrite this snapshot, so their changes survive the restore.
            Transform memLookedTrans = npc.human.lookedTrans;
            Transform memCameraFocusTrans = CameraManager.Instance.currentFocusTrans;
            Mouths memMouth = npc.human.visual.face.currMouth;
            Eyes memEye = npc.human.visual.face.currEye;

            while (currNode != null)
            {
                _graph.Current = currNode;

                if (currNode is ActionNode actionNode)
                {
                    actionNode.action.Invoke();
                }
                else if (currNode is EarnNode earnNode)
                {
                    earnNode.Invoke();
                    yield return new WaitUntil(() => !Player.Instance.human.IsShowingHolyEmoji);
                }
                else if (currNode is WaitNode waitNode)
                {
                    yield return new WaitForSeconds(waitNode.time);
                }
                else if (currNode is SayNode sayNode)
                {
                    // With automatic direction, the NPC's bubble goes on the right when the player
                    // stands to the NPC's right.
                    if (sayNode.autoBubbleDirection)
                        talker.bubbleAnim.bubble.IsRight = Player.Instance.transform.position.x > transform.position.x;
                    else
                        talker.bubbleAnim.bubble.IsRight = sayNode.isRight;

                    talker.bubbleAnim.Talk(sayNode);
                    yield return new WaitUntil(() => !talker.IsTalking);
                    yield return new WaitForSeconds(delayAfterSay);
                    // After the delay, the bubble stays up until a skip is requested or a cutscene
                    // is playing. Only then is OnSkip called and the bubble closed.
                    yield return new WaitUntil(() => ParserManager.Instance.IsSkipping || CutsceneManager.Instance.IsPlaying);
                    ParserManager.Instance.OnSkip();
                    // Recorded for LookAt nodes that target LastTalkingPerson.
                    ParserManager.Instance.LastTalkedNpc = this;
                    talker.bubbleAnim.bubble.Close();
                }
                else if (currNode is SendEventNode sendEventNode)
                {
                    ParserManager.Instance.SendEvent(sendEventNode.message);
                    // Waits until this request is on top of the stack again, so any request placed
                    // above it meanwhile runs first.
                    yield return WaitYourTurn(req);
                }
                else if (currNode is LookAtNode lookAtNode)
                {
                    switch (lookAtNode.lookOption)
                    {
                        case LookAtNode.LookAtEnum.Camera:
                            npc.human.lookedTrans = CameraManager.Instance.cam.transform;
                            break;
                        case LookAtNode.LookAtEnum.Player:
                            npc.human.lookedTrans = Player.Instance.transform;
                            break;
                        case LookAtNode.LookAtEnum.LastTalkingPerson:
                            if (!ParserManager.Instance.LastTalkedNpc)
                                Debug.LogWarning("There is no last talked npc but you tried to look at it", this);
                            else
                                npc.human.lookedTrans = ParserManager.Instance.LastTalkedNpc.npc.human.visual.headTrans;
                            break;
                        case LookAtNode.LookAtEnum.Label:
                            npc.human.lookedTrans = ParserManager.Instance.GetObjectByLabel(lookAtNode.label).transform;
                            break;
                    }

                    // Without persist, the look target lasts only until the run ends and
                    // memLookedTrans is restored.
                    if (lookAtNode.persist)
                    {
                        memLookedTrans = npc.human.lookedTrans;
                        Debug.Log($"Looking at {memLookedTrans}", this);
                    }
                }
                else if (currNode is ChangeFaceNode changeFaceNode)
                {
                    npc.human.visual.face.currEye = changeFaceNode.eye;
                    npc.human.visual.face.currMouth = changeFaceNode.mouth;
                    if (changeFaceNode.keepChanges)
                    {
                        memEye = npc.human.visual.face.currEye;
                        memMouth = npc.human.visual.face.currMouth;
                    }
                }
                else if (currNode is FocusCameraNode focusNode)
                {
                    // The focus is changed only when an object is found. A label that resolves to
                    // nothing leaves the camera where it is.
                    GameObject focusObj = focusNode.focusOnSelf ? gameObject : ParserManager.Instance.GetObjectByLabel(focusNode.label);
                    if (memCameraFocusTrans == null && focusObj) memCameraFocusTrans = focusObj.transform;
                    if (focusObj) CameraManager.Instance.currentFocusTrans = focusObj.transform;
                }
                else if (currNode is PlayCutsceneNode cutsceneNode)
                {
                    cutsceneNode.Invoke();
                    yield return WaitYourTurn(req);
                }
                else if (currNode is HoldEmojiNode holdEmojiNode)
                {
                    Human human = holdEmojiNode.isPlayer ? Player.Instance.human : npc.human;
                    human.ShowHolyItem(holdEmojiNode.holdedEmoji, holdEmojiNode.onHand);
                    // Scale is set on every hold, so a node without changeSize resets any size
                    // left by an earlier node.
                    human.handHolyEmoji.transform.localScale = Vector3.one * (holdEmojiNode.changeSize ? holdEmojiNode.sizeMult : 1f);
                    yield return new WaitUntil(() => !human.IsShowingHolyEmoji);
                }
                else if (currNode is SetActiveNode setActiveNode)
                {
                    ParserManager.Instance.GetObjectByLabel(setActiveNode.label).SetActive(setActiveNode.active);
                }
                else if (currNode is StartCatch startCatch)
                {
                    startCatch.Invoke();
                }
                else if (currNode is SetNpcEnabledNode setNpcEnabledNode)
                {
                    GameObject npcObj = ParserManager.Instance.GetObjectByLabel(setNpcEnabledNode.label);
                    // Checks both the object and its Npc component, so one error covers a missing
                    // label and a labelled object that is not an NPC.
                    Npc targetNpc = npcObj ? npcObj.GetComponent<Npc>() : null;
                    if (!npcObj || !targetNpc)
                        Debug.LogError($"No npc with label {setNpcEnabledNode.label} found");
                    else
                        targetNpc.human.SetEnabled(setNpcEnabledNode.enabled);
                }
                else
                {
                    // Node types without a branch above run through their own Invoke.
                    currNode.Invoke();
                }

                // A null next node ends the walk.
                currNode = currNode.GetNext();
            }

            yield return new WaitForSeconds(delayAfterComplete);

            // Camera focus is cleared to null rather than set back to the remembered transform.
            CameraManager.Instance.currentFocusTrans = null;
            npc.human.lookedTrans = memLookedTrans;
            npc.human.visual.face.currEye = memEye;
            npc.human.visual.face.currMouth = memMouth;
            talker.bubbleAnim.bubble.Close();
            IsParsing = false;

            // If another request sits on top, an error is logged, and this request waits to reach
            // the top again before popping.
            if (ParserManager.Instance.ParsingStack.Peek() == req)
            {
                ParserManager.Instance.PopStack();
            }
            else
            {
                Debug.LogError($"The request at the top named {ParserManager.Instance.ParsingStack.Peek().Name} is not me: {gameObject.name}Someone interrupted the stack while this object was parsed...", this);
                yield return WaitYourTurn(req);
                ParserManager.Instance.PopStack();
            }
        }
    }
}
