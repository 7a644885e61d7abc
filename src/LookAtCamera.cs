/*
 * Turns this object to face the game camera each LateUpdate, or away from it when inverse is set.
 * The camera transform is taken from CameraManager in Awake when one is available, and it is
 * refreshed whenever GameManager reports the Loaded state.
 */
using UnityEngine;

namespace CYDARIX
{
    public class LookAtCamera : MonoBehaviour
    {
        public bool inverse;
        private Transform _cam;
        /// <summary>
        /// Kept so OnDestroy can unsubscribe the same delegate from the static event.
        /// </summary>
        private System.Action<State> _onStateChanged;

        private void Awake()
        {
            if (StaticInstance<CameraManager>.Instance && StaticInstance<CameraManager>.Instance.cam)
            {
                _cam = StaticInstance<CameraManager>.Instance.cam.transform;
            }

            GameManager.OnAfterStateChanged += _onStateChanged = (state =>
            {
                if (state == State.Loaded)
                {
                    _cam = StaticInstance<CameraManager>.Instance.cam.transform;
                }
            });
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }

        private void LateUpdate()
        {
            if (!_cam)
            {
                return;
            }

            var direction = (_cam.position - transform.position) * (inverse ? -1 : 1);
            transform.LookAt(transform.position + direction, Vector3.up);
        }
    }
}
