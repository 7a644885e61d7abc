/*
 * Spawns short-lived emoji reactions above a human or at a world point. Each reaction is
 * instantiated under this object and faces the camera. A DOTween sequence then fades it in while
 * it rises moveHeight, holds for waitAmount, fades it out while it rises another moveHeight, and
 * destroys it.
 */
using DG.Tweening;
using CYDARIX.Objects;
using UnityEngine;

namespace CYDARIX
{
    public class ReactionManager : StaticInstance<ReactionManager>
    {
        [SerializeField] private float playSpeed;
        [SerializeField] private float waitAmount;
        [SerializeField] private float moveHeight;
        [SerializeField] private float humanHeight;

        [Space]
        [SerializeField] private GameObject reactionPrefab;
        [SerializeField] private EmojiResource emojiResource;

        public void RandomReaction()
        {
            Reaction(StaticInstance<Player>.Instance.human, emojiResource.GetRandomEmoji());
        }

        public void Reaction(Human human, Sprite sprite)
        {
            // humanHeight lifts the spawn point above the human's pivot.
            Reaction(human.transform.position + Vector3.up * humanHeight, sprite);
        }

        public void Reaction(Vector3 pos, Sprite sprite)
        {
            var reaction = Instantiate(reactionPrefab, pos, Quaternion.identity, transform).transform;
            var spriteRenderer = reaction.GetComponent<SpriteRenderer>();
            spriteRenderer.sprite = sprite;
            reaction.LookAt(StaticInstance<CameraManager>.Instance.cam.transform.position);

            var sequence = DOTween.Sequence();
            sequence.Append(spriteRenderer.DOFade(1f, playSpeed).SetEase(Ease.OutQuad));
            // SetRelative makes the Y move an offset from the current height, so the two moves add
            // up to 2*moveHeight; Join runs each move alongside its fade.
            sequence.Join(reaction.DOMoveY(moveHeight, playSpeed).SetEase(Ease.OutQuart).SetRelative());
            sequence.AppendInterval(waitAmount);
            sequence.Append(spriteRenderer.DOFade(0f, playSpeed).SetEase(Ease.OutQuad));
            sequence.Join(reaction.DOMoveY(moveHeight, playSpeed).SetEase(Ease.OutQuart).SetRelative());
            sequence.AppendCallback(() => Destroy(reaction.gameObject));
        }
    }
}
