/*
 * Plays a circular screen transition with DOTween by scaling a circle transform between zero and a
 * size that covers the camera view. The background transform is shown alongside it. FadeIn shrinks
 * the circle from full cover to zero and leaves both objects active. FadeOut grows it from zero to
 * full cover, then hides both. IsFading stays true from the start of either tween until its
 * completion callback runs.
 */
using DG.Tweening;
using System;
using UnityEngine;

namespace CYDARIX.MiniGames
{
    public class CircleFader : MonoBehaviour
    {
        [SerializeField] private float tweenSpeed;
        [SerializeField] private Ease openEase;
        [SerializeField] private Ease closeEase;
        [SerializeField] private Transform circleTransform;
        [SerializeField] private Transform bgTransform;

        public bool IsFading { get; private set; }

        /// <summary>
        /// Returns the distance from the view centre to a corner in world units. For example,
        /// orthographicSize 5 and aspect 16/9 give (8.89, 5), whose magnitude is about 10.2.
        /// </summary>
        private float CalculateSize()
        {
            Camera cam = StaticInstance<CameraManager>.Instance.cam;

            Vector2 coveredScreen = new Vector2(cam.aspect * cam.orthographicSize, cam.orthographicSize);

            return coveredScreen.magnitude;
        }

        public void FadeIn(Action callback = null)
        {
            float scale = CalculateSize();
            circleTransform.localScale = Vector3.one * scale;

            IsFading = true;
            // Killing running tweens first stops an earlier fade from fighting this one. A killed
            // tween's OnComplete does not run, so only the new tween clears IsFading.
            circleTransform.DOKill();
            bgTransform.DOKill();
            circleTransform.gameObject.SetActive(true);
            bgTransform.gameObject.SetActive(true);
            circleTransform.DOScale(Vector3.zero, tweenSpeed).SetEase(closeEase).OnComplete(() =>
            {
                IsFading = false;
                callback?.Invoke();
            });
        }
        public void FadeOut(Action callback = null)
        {
            float scale = CalculateSize();
            circleTransform.localScale = Vector3.zero;

            IsFading = true;
            circleTransform.DOKill();
            bgTransform.DOKill();
            circleTransform.gameObject.SetActive(true);
            bgTransform.gameObject.SetActive(true);
            circleTransform.DOScale(Vector3.one * scale, tweenSpeed)
                .SetEase(openEase)
                .OnComplete(() =>
            {
                IsFading = false;
                circleTransform.gameObject.SetActive(false);
                bgTransform.gameObject.SetActive(false);
                callback?.Invoke();
            });
        }
        /// <summary>
        /// Only activates both objects; it leaves scale and tweens unchanged.
        /// </summary>
        public void Enable()
        {
            circleTransform.gameObject.SetActive(true);
            bgTransform.gameObject.SetActive(true);
        }
    }
}
