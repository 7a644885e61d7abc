/*
 * Drives a lobby level-select button. Once the GameManager reports the Loaded state, it decides
 * whether the button is locked and, if unlocked, adds its emojis to the bubble. Each frame it
 * tests for a player standing on it, sinks the button, fades its colours and swings the door.
 * Locked buttons show fixed locked colours and leave the door where it is.
 */
using TMPro;
using UnityEngine;

namespace CYDARIX
{
    public class LobbyButton : MonoBehaviour
    {
        public int level = 1;
        public bool isLocked;
        [SerializeField] private float lerpSpeed;
        [SerializeField] private float pressedHeight;
        [SerializeField] private Color pressedColor;
        [SerializeField] private Color pressedTextColor;
        [SerializeField] private Color lockedColor;
        [SerializeField] private Color lockedTextColor;
        private Color _defaultColor;
        private Color _defaultTextColor;
        [SerializeField] private LayerMask playerLayer;
        [SerializeField] private float boxSize;
        public bool isPlayerOn;
        [Space]public Sprite[] emojis;
        [SerializeField] private TextMeshPro text;
        [SerializeField] private MeshRenderer buttonRenderer;
        [SerializeField] private Transform buttonHolder;
        [SerializeField] private Transform doorHolder;
        [SerializeField] private GameObject lockGameObject;
        [SerializeField] private Bubble bubble;
        [Header("Button")]
        public bool isUnlockEverythingButton;
        public string customString;
        private System.Action<State> _onStateChanged;


        private void Awake()
        {
            // The handler is kept in a field so that OnDestroy can remove this same delegate from
            // the static event.
            GameManager.OnAfterStateChanged += _onStateChanged = (s =>
            {
                if (s != State.Loaded)
                    return;

                UpdateIsLocked();
                
                // Emojis reach the bubble only for unlocked buttons, and only when the Loaded
                // state arrives.
                if (isLocked) return;
                
                foreach (var emoji in emojis)
                {
                    bubble.AddEmojiToContainer(emoji);
                }
            });
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }
        public void UpdateIsLocked()
        {
            if (isUnlockEverythingButton)
            {
                isLocked = false;
                return;
            }
            else
            {
                // A button is locked only when its level is above MaxLevel. With MaxLevel 2, level
                // 2 is open and level 3 is locked.
                isLocked = level >  StaticInstance<GameManager>.Instance.MaxLevel;
            }
        }

        
        private void Start()
        {
            // These defaults are the targets the Update fades return to, so they are captured
            // before the first frame.
            _defaultColor = buttonRenderer.material.color;
            _defaultTextColor = text.color;

            text.text = customString != "" ? customString : level.ToString();
        }

        private void Update()
        {
            lockGameObject.SetActive(isLocked);
            
            // The box has half-extents of 10 vertically, so it spans 20 units in height around the
            // button.
            isPlayerOn = Physics.CheckBox(transform.position, new Vector3(boxSize,10,boxSize), Quaternion.identity, playerLayer);
            // Each frame closes the fraction lerpSpeed × deltaTime of the gap. With speed 10 at 60
            // fps, that is about 17% per frame.
            buttonHolder.transform.localPosition = Vector3.up * Mathf.Lerp(buttonHolder.transform.localPosition.y, isPlayerOn ?  pressedHeight : 0, lerpSpeed * Time.deltaTime);

            if (isLocked)
            {
                text.color = lockedTextColor; 
                buttonRenderer.material.color = lockedColor;
                // Returning here skips the colour fades and the door swing while the button is
                // locked.
                return;
            }

            text.color = Color.Lerp( text.color, isPlayerOn ? pressedTextColor : _defaultTextColor, lerpSpeed * Time.deltaTime);
            buttonRenderer.material.color = Color.Lerp( buttonRenderer.material.color, isPlayerOn ? pressedColor : _defaultColor, lerpSpeed * Time.deltaTime);
            // The door eases toward 180 − 63.781 degrees while the player is on the button, and
            // back toward 0 otherwise.
            doorHolder.transform.localEulerAngles = Vector3.up * Mathf.Lerp(doorHolder.transform.localEulerAngles.y, isPlayerOn ? 180 - 63.781f : 0, Time.deltaTime * lerpSpeed);

        }
    }
}
