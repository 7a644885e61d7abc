/*
 * Draws one bubble segment as a sliced sprite with a row of emoji sprites inside. Its target size
 * is recalculated from the emoji count and padding, and Update eases the sprite toward that size.
 * Reorder places emojis from left to right when IsRight is true. When IsRight is false the whole
 * row shifts left by the full width, so the bubble grows leftward from its origin. A change of
 * IsRight makes the next Reorder snap emojis into place instead of easing them.
 */
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;

namespace CYDARIX
{
    public class EmojiContainer : MonoBehaviour
    {
        [field: SerializeField] public bool IsRight { get; set; } = true;
        /// <summary>
        /// This is the IsRight value from the previous frame. Update compares against it to detect
        /// a side flip.
        /// </summary>
        private bool _memIsRight = false;
        [SerializeField] private Vector2 padding;
        [SerializeField] private Vector2 emojiScale;
        [FormerlySerializedAs("horizontalOffset")] [SerializeField] private float horizontalGap;

        [SerializeField] private Transform emojiHolder;
        [FormerlySerializedAs("bubbleRenderer")]
        [SerializeField] private SpriteRenderer bubbleSpriteRenderer;
        [SerializeField] private GameObject emojiPrefab;
        public Transform centerTrans;
        public float easeTime;
        public float easeHeight;
        public float spriteLerpSpeed;
        [Space]
        public float emojiFollowLerpSpeed;

        private Vector2 _targetSize;
        private List<SpriteRenderer> _emojis = new List<SpriteRenderer>();
        private SpriteRenderer _currEmoji;
        public Vector2 Size => _targetSize;

        private void Start()
        {
            // The emoji list is usually empty here. The width formula then gives 2*padding.x -
            // horizontalGap, which is the starting size before any emoji is added.
            _targetSize = CalculateSpriteSize();

            bubbleSpriteRenderer.size = _targetSize;
            _memIsRight = IsRight;
        }

        public void SetAlpha(float alpha)
        {
            var c = new Color(1, 1, 1, alpha);
            bubbleSpriteRenderer.color = c;
            foreach(var emoji in _emojis)
                emoji.color = c;
        }

        public void Show()
        {
            // The bubble fades in from transparent while it drops easeHeight down to its resting
            // local Y.
            bubbleSpriteRenderer.DOFade(1, easeTime).From(0);
            var bubbleY = bubbleSpriteRenderer.transform.localPosition.y;
            bubbleSpriteRenderer.transform.DOLocalMoveY(bubbleY, easeTime).From(bubbleY + easeHeight);
        }

        void OnDestroy()
        {
            // Tweens on this bubble and its emojis are killed so none of them keep driving objects
            // being destroyed.
            bubbleSpriteRenderer.DOKill();
            bubbleSpriteRenderer.transform.DOKill();
            foreach(var emojiSR in _emojis) 
            {
                emojiSR.DOKill();
                emojiSR.transform.DOKill();
            }
        }

        public void AddEmoji(Sprite sprite)
        {
            // The emoji spawns at the holder's position, so its local position is zero. Reorder
            // then snaps it into its slot instead of lerping it in from the origin.
            var emojiObj = Instantiate(emojiPrefab, emojiHolder.transform.position, Quaternion.identity, emojiHolder);
            emojiObj.transform.localRotation = Quaternion.identity;

            var emojiSR = emojiObj.GetComponent<SpriteRenderer>();
            emojiSR.sprite = sprite;
            _emojis.Add(emojiSR);

            Reorder(false);

            emojiSR.DOFade(1, easeTime).From(0);
            var emojiY = emojiSR.transform.localPosition.y;
            // After the snap, the emoji fades in and drops easeHeight onto its slot.
            emojiSR.transform.DOLocalMoveY(emojiY, easeTime).From(emojiY + easeHeight);
        }

        public void GetEmojisFromChilderen()
        {
            // This replaces the tracked list with every SpriteRenderer under emojiHolder, in
            // hierarchy order.
            _emojis = emojiHolder.GetComponentsInChildren<SpriteRenderer>().ToList();
        }

        private Vector2 CalculateSpriteSize()
        {
            // For example, with padding (0.2, 0.1), emojiScale (0.5, 0.5), a gap of 0.1 and three
            // emojis, the size is (0.4 + 1.5 + 0.2, 0.2 + 0.5), which is (2.1, 0.7).
            return new Vector2(padding.x * 2 + _emojis.Count * emojiScale.x + ((_emojis.Count - 1) * horizontalGap), padding.y * 2 + emojiScale.y);
        }

        void OnDrawGizmos()
        {
        }

        public void Reorder(bool instant)
        {
            _targetSize = CalculateSpriteSize();
            for (int i = 0; i < _emojis.Count; i++)
            {
                // Slot centres step by one emoji width plus the gap. Using the same numbers, slot
                // 1 is at x = 0.2 + 0.25 + 0.6 = 1.05 and y = 0.35.
                var nextPos = new Vector2(
                    padding.x + emojiScale.x / 2 + (emojiScale.x + horizontalGap) * i,
                    padding.y + emojiScale.y / 2
                );

                if(!IsRight)
                    nextPos.x -= _targetSize.x;

                // Unity's Vector3 equality is approximate, so a freshly spawned emoji at the
                // origin counts as new and snaps. Emojis already placed ease toward their slots.
                if(instant || _emojis[i].transform.localPosition == Vector3.zero)
                    _emojis[i].transform.localPosition = nextPos;
                else
                    _emojis[i].transform.localPosition = Vector2.Lerp(_emojis[i].transform.localPosition, nextPos, Time.deltaTime * emojiFollowLerpSpeed);
            }

            if(_emojis.Count > 0)
            {
                // The centre marker follows the first emoji. With no emojis, it sits at the middle
                // of the box on the active side.
                centerTrans.position = _emojis[0].transform.position;
            }
            else
            {
                centerTrans.localPosition = new Vector3(_targetSize.x * (IsRight ? 1 : -1) * 0.5f, _targetSize.y / 2, 0);
            }
        }

        private void Update()
        {
            // A side flip snaps every emoji at once, because easing across the whole width would
            // look like sliding.
            Reorder(_memIsRight != IsRight);
            _memIsRight = IsRight;
            
            bubbleSpriteRenderer.flipX = !IsRight;
            bubbleSpriteRenderer.size = Vector2.Lerp(bubbleSpriteRenderer.size, _targetSize, Time.deltaTime * spriteLerpSpeed);
        }

        public void KillEmojiTweens()
        {
            // Only SpriteRenderer tweens such as fades are killed here; the move tweens on the
            // transforms keep running.
            foreach(var item in _emojis)
                item.DOKill();
        }
    }
}
