/*
 * Moves the rigidbody back and forth to targetPoint forever. It tweens a virtual position on the
 * fixed update and sets the velocity to the step from the current position instead of setting the
 * position directly.
 */
using DG.Tweening;
using UnityEngine;

namespace CYDARIX
{
    public class Test : MonoBehaviour
    {
        public Transform targetPoint;
        public float time;
        
        void Start()
        {
            var _rigidbody = GetComponent<Rigidbody>();
            DOTween.To(() => _rigidbody.position, (Vector3 newPos) =>
            {
                Vector3 difference = newPos - _rigidbody.position;
                _rigidbody.velocity = difference;
            }, targetPoint.position, time).SetLoops(-1, LoopType.Yoyo).SetEase(Ease.Linear).SetUpdate(UpdateType.Fixed);

        }
    }
}
