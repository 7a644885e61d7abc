/*
 * Plays emojis into a Bubble one at a time from a grid: each row fills one container and each
 * column is one emoji slot. Talk stores the grid and resets the cursor and timer. Update then
 * steps one slot whenever the timer runs out, but it holds while the bubble's fade tween plays. A
 * null slot gives a shorter pause, trailing nulls in a row are skipped, and a pause of
 * lineWaitTime separates rows. When the last row is done the grid is set to null, which ends
 * IsTalking.
 */
using System;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;
using QualaTec;
using CYDARIX.Objects;

namespace CYDARIX
{
	public class BubbleAnimator : MonoBehaviour
	{
        [FormerlySerializedAs("emojiShowTime")]
		[SerializeField] private float defaultEmojiShowTime;
        private float _emojiShowTime;
        [SerializeField] private float nullWaitTime;
        [SerializeField] private float lineWaitTime;

        /// <summary>
        /// The timer counts down in seconds. A value at or below zero means the next step happens
        /// this frame.
        /// </summary>
        private float _emojiTimer; // Time to next Emoji

        private int _currX, _currY;
        Sprite[,] _currEmojis;
        /// <summary>
        /// Every Talk call sets this static to the calling animator. It is shared by all instances.
        /// </summary>
        public static BubbleAnimator LastUsedBubble;
        [HideInInspector] public Bubble bubble;
        [SerializeField] private EmojiResource emojiResource;

        void Awake()
        {
            bubble = GetComponent<Bubble>();
        }

        public bool IsTalking => _currEmojis != null;

        public void RandomTalkClear()
        {
            Talk(emojiResource.GetRandomEmojiArray(4), true);
        }

        public void RandomTalk()
        {
            Talk(emojiResource.GetRandomEmojiArray(4));
        }

        public void Talk(Sprite[] emojis, bool clear = false) // Array representation of a single bubble
        {
            // A flat array becomes a 1-by-N grid, so it fills a single container. For example,
            // four sprites turn into one row of four slots.
            Sprite[,] emojisAlt = new Sprite[1, emojis.Length];
            for(int i = 0; i < emojis.Length; i++)
                emojisAlt[0, i] = emojis[i];
            Talk(emojisAlt, clear);
        }

        public void Talk(SayNode sayNode)
        {
            // Dialogue lines always clear the bubble first, and the node's multiplier scales how
            // long each emoji is shown.
            Talk(sayNode.Emojis, true, sayNode.emojiWaitAmountMult);
        }

        public void Talk(Sprite[,] emojis, bool clear = false, float emojiShowTimeMult = 1)
        {
            if(clear)
                bubble.Close(); // Clears all containers

            _currEmojis = emojis;
            _emojiTimer = 0;
            _currX = 0;
            _currY = 0;
            // For example, a multiplier of 2 with a default of 0.3 s shows each emoji for 0.6 s.
            _emojiShowTime = emojiShowTimeMult * defaultEmojiShowTime;
            LastUsedBubble = this;
        }

        void Update()
        {
            UpdateTalking();
        }

        private void UpdateTalking()
        {
            if(!bubble)
                return;
            
            // An empty grid never advances, because no step runs while its length is zero.
            if(_currEmojis != null && _currEmojis.Length > 0)
            {
                _emojiTimer -= Time.deltaTime;
                if(_emojiTimer <= 0)
                {
                    // Wait for the bubble to get ready
                    if(bubble.IsTweening)
                        return;
                        
                    // If this is the last emoji of the line
                    if(_currX >= _currEmojis.GetLength(1))
                    {
                        // Reset
                        _currX = 0;
                        // The cursor moves to the start of the next row. The first column of that
                        // row will open a new container.
                        _currY++;

                        // Check if this was the last line
                        if(_currY >= _currEmojis.GetLength(0))
                        {
                            // Clearing the grid ends this playback and makes IsTalking false.
                            _currEmojis = null;
                        }
                        else
                        {
                            // Wait for the next line
                            _emojiTimer = lineWaitTime;
                        }
                    }
                    else if(IsTheRestNull())
                    {
                        // The timer is left at or below zero, so the remaining null slots are
                        // skipped one per frame with no pause until the row ends.
                        _currX++;
                    }
                    else
                    {
                        var emoji = _currEmojis[_currY, _currX];
                        if(_currX == 0) // If this is the first emoji of the container
                        {
                            // The first column of each row opens a fresh container, even when that
                            // slot is null.
                            bubble.AddContainer();
                        }
                        if(emoji == null)
                        {
                            _emojiTimer = nullWaitTime;
                        }
                        else
                        {
                            _emojiTimer = _emojiShowTime;
                            bubble.AddEmojiToContainer(emoji);
                            // Sound is played only for real emojis; null slots are silent pauses.
                            StaticInstance<EmojiSfxPlayer>.Instance.PlaySound(emoji);
                        }

                        _currX++;
                        // After the final slot of the final row, the timer is zeroed, so the end
                        // of playback happens on the next frame instead of after one more show
                        // time.
                        if(_currX >= _currEmojis.GetLength(1) && _currY >= _currEmojis.GetLength(0) - 1)
                            _emojiTimer = 0;
                    }
                }
            }
        }

        private bool IsTheRestNull()
        {
            // This checks from the cursor to the end of the current row. It returns true when no
            // sprite remains, including when the cursor is already at the row's end.
            for(int i = _currX; i < _currEmojis.GetLength(1); i++)
            {
                if(_currEmojis[_currY, i] != null)
                    return false;
            }
            return true;
        }
    }
}
