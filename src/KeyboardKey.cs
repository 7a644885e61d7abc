/*
 * One emoji button of the keyboard: Init stores the owning KeyboardCanvas and the sprite and pins
 * both anchors to the top-left, so SetAnchoredPos places the key in the canvas's top-left
 * coordinates; OnClicked hands the click back to the canvas.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace CYDARIX
{
    public class KeyboardKey : MonoBehaviour
    {
        [SerializeField] private RectTransform rect;
        [SerializeField] private Image emojiImage;
        [SerializeField] private RectTransform imageRect;

        public Vector2 AnchoredPos => rect.anchoredPosition;
        
        public Vector2 imageTargetPos;

        public float lerpSpeed;
        public bool isSelected;

        private KeyboardCanvas _canvas;

        public Sprite Emoji => emojiImage.sprite;

        public void Init(KeyboardCanvas canvas, Sprite emoji)
        {
            _canvas = canvas;
            emojiImage.sprite = emoji;
            rect.anchorMin = Vector2.up;
            rect.anchorMax = Vector2.up;
        }

        public void SetAnchoredPos(Vector2 pos)
        {
            rect.anchoredPosition = pos;
        }

        public void OnClicked()
        {
            _canvas.OnKeyClicked(this);
        }

        /// <summary>
        /// Selected keys are drawn at half opacity; isSelected is set by
        /// KeyboardCanvas.RepositionKeys.
        /// </summary>
        private void Update()
        {
            var alpha = isSelected ? 0.5f : 1f;
            emojiImage.color = new Color(emojiImage.color.r, emojiImage.color.g, emojiImage.color.b, alpha);
        }
    }
}
