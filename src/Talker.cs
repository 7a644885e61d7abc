/*
 * Owns at most one bubble for a speaker and creates it on demand from a prefab as a child.
 * CreateBubble reuses the cached bubble. In the editor it returns the current field, possibly
 * null, without creating one. DestroyBubble clears the field, so IsTalking turns false and the
 * next CreateBubble builds a new one.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.Serialization;
using QualaTec;

namespace CYDARIX
{
    public class Talker : MonoBehaviour
    {
        [SerializeField] private GameObject bubblePrefab;
        public BubbleAnimator bubbleAnim;

        public bool IsTalking => bubbleAnim && bubbleAnim.IsTalking;

        public BubbleAnimator CreateBubble()
        {
            if(bubbleAnim)
                return bubbleAnim;
            if(Application.isEditor)
            {
                return bubbleAnim;
            }
            bubbleAnim = Instantiate(bubblePrefab, transform.position, transform.rotation, transform).GetComponent<BubbleAnimator>();
            return bubbleAnim;
        }

        public void DestroyBubble()
        {
            Destroy(bubbleAnim.gameObject);
            bubbleAnim = null;
        }
    }
}
