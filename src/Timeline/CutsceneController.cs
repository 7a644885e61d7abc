/*
 * Drives the PlayableDirector on the same object and ties it to the parser manager's request
 * stack. The controller registers with CutsceneManager when the game reaches the Loaded state.
 * Play pushes a new CutsceneRequest and starts the director. When the director stops, the
 * controller notifies CutsceneManager and pops its request; if another request sits on top, it
 * waits until its own request comes back to the top. EventEmitter markers on the timeline are
 * forwarded by name to the parser manager.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Playables;
using UnityEngine;

namespace CYDARIX.Timeline
{
    public class CutsceneController : MonoBehaviour, INotificationReceiver
    {
        private CutsceneRequest _request;
        private System.Action<State> _onStateChanged;

        public bool IsPlaying { get; private set; }

        public PlayableDirector Director { get; private set; }

        void Awake()
        {
            Director = GetComponent<PlayableDirector>();
            Director.stopped += OnStopped;
            // The lambda is kept in a field so that OnDestroy can unsubscribe the same delegate
            // instance.
            GameManager.OnAfterStateChanged += _onStateChanged = (s) =>
            {
                if (s == State.Loaded)
                {
                    StaticInstance<CutsceneManager>.Instance.AddCutsceneController(this);
                }
            };
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }

        public void Play()
        {
            // Guards against a second Play before the director stops, which would push a second
            // request.
            if (IsPlaying)
            {
                Debug.LogError("Cutscene is already playing!", this);
                return;
            }

            IsPlaying = true;
            _request = new CutsceneRequest();
            _request.controller = this;
            StaticInstance<ParserManager>.Instance.AddRequest(_request);
            Director.Play();
        }

        void OnStopped(PlayableDirector dir)
        {
            if (dir != Director)
            {
                Debug.LogError("What!?!?!?");
            }

            IsPlaying = false;
            StaticInstance<CutsceneManager>.Instance.OnCutsceneFinished?.Invoke(this);
            // Pops only when this cutscene's request is on top, so a request pushed later is not
            // removed by mistake.
            if (StaticInstance<ParserManager>.Instance.ParsingStack.Peek() == _request)
            {
                StaticInstance<ParserManager>.Instance.PopStack();
            }
            else
            {
                Debug.LogWarning("The request at the top is not a cutscene => " + gameObject.name +
                                 "Someone interrupted the stack while this object was parsed...", this);
                // The request is passed as an argument, so clearing the field below does not
                // affect the coroutine.
                StartCoroutine(WaitForPop(_request));
            }

            _request = null;
        }

        IEnumerator WaitForPop(IRequest req)
        {
            // Checks every frame until the request is back at the top of the stack.
            yield return new WaitUntil(() => req == StaticInstance<ParserManager>.Instance.ParsingStack.Peek());
            StaticInstance<ParserManager>.Instance.PopStack();
        }

        public void OnNotify(Playable origin, INotification notification, object context)
        {
            // Other notification types cast to null and are ignored.
            EventEmitter eventEmitter = notification as EventEmitter;

            if (eventEmitter != null)
            {
                Debug.Log("Event signal " + eventEmitter.eventName + " received");
                // Skips forwarding when no parser manager instance exists.
                if (StaticInstance<ParserManager>.Instance)
                {
                    StaticInstance<ParserManager>.Instance.SendEvent(eventEmitter.eventName);
                }
            }
        }
    }
}
