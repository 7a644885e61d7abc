using UnityEngine;

namespace CYDARIX
{
    public class ConstantRotate : MonoBehaviour
    {
        public Vector3 rotateVector;
        
        // Update is called once per frame
        void Update()
        {
            // rotateVector is degrees per second about local axes, independent of frame rate.
            transform.Rotate(rotateVector * Time.deltaTime, Space.Self);
        }
    }
}
