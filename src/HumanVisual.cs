/*
 * Animates a character's visual. The head holder sways, and bobs at twice the sway frequency, with
 * a phase that advances with movementSpeed, so a standing character freezes the sway at its
 * current phase. The head eases toward lookPosition when lookAtTarget is set, and back to the
 * body's rotation otherwise.
 */
using UnityEngine;

namespace CYDARIX
{
    public class HumanVisual : MonoBehaviour
    {
        public float movementSpeed;
        public bool lookAtTarget;
        public Vector3 lookPosition;
        [SerializeField] float lookLerpSpeed;

        public float sinFreq;
        public float sinHeadRotationMagnitude;
        public float sinHeadBlobMagnitude;
        float _sinTime;

        public Face face;
        public Transform headTrans;
        [SerializeField] Transform headHolder;
        [SerializeField] Transform accesuaryHolder;

        [Space]
        [SerializeField] ParticleSystem smokeParticle;

        private void Update()
        {
            _sinTime += movementSpeed * Time.deltaTime;

            var sinValue = Mathf.Sin(_sinTime * sinFreq);
            var cosValue = Mathf.Sin(_sinTime * sinFreq * 2);

            headHolder.localEulerAngles = new Vector3(0, 0, sinValue * sinHeadRotationMagnitude);
            headHolder.transform.localPosition = Vector3.up * cosValue * sinHeadBlobMagnitude;

            var lookDir = lookPosition - headTrans.position;
            var tgtLook = lookAtTarget ? Quaternion.LookRotation(lookDir) : transform.rotation;
            // Lerping by lookLerpSpeed × deltaTime each frame gives an easing that is faster at
            // higher lookLerpSpeed.
            headTrans.rotation = Quaternion.Lerp(headTrans.rotation, tgtLook, lookLerpSpeed * Time.deltaTime);
        }
    }
}
