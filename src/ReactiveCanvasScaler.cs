/*
 * Adjusts the attached CanvasScaler's width/height match each Update, in edit mode as well as
 * play, from a curve of the camera's aspect ratio. It does so only when the scaler uses
 * MatchWidthOrHeight and a CameraManager exists.
 */
using CYDARIX;
using UnityEngine;
using UnityEngine.UI;

namespace CYDARIX
{
    [RequireComponent(typeof(CanvasScaler))]
    [ExecuteInEditMode]
    public class ReactiveCanvasScaler : MonoBehaviour
    {
        public AnimationCurve scalerMatchFactorOverAspect;
        public float currentAspectRatio;
        
        private CanvasScaler _scaler;


        private void Awake()
        {
          
        }

        void Update()
        {
            if (!_scaler)
            {
                _scaler = GetComponent<CanvasScaler>();
            }

            if (!StaticInstance<CameraManager>.Instance)
                return;

            if (scalerMatchFactorOverAspect != null &&
                _scaler.screenMatchMode == CanvasScaler.ScreenMatchMode.MatchWidthOrHeight)
            {
                var aspectRatio = StaticInstance<CameraManager>.Instance
                    ? StaticInstance<CameraManager>.Instance.cam.aspect
                    : (float) Screen.width / Screen.height;
                currentAspectRatio = aspectRatio;
                // The curve output is clamped to 0..1, so a curve giving 1.3 at aspect 1.78 sets
                // 1, matching height fully.
                _scaler.matchWidthOrHeight = Mathf.Clamp01(scalerMatchFactorOverAspect.Evaluate(aspectRatio));
            }
        }
    }
}
