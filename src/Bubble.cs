/*
 * Shows a speech bubble as a vertical stack of emoji containers and fades the whole stack out as
 * one unit. Newer containers go in at index 0, so they sit at the base of the stack, and each
 * frame Update slides every container toward its stacked height. Close plays a reusable fade
 * sequence, and that sequence destroys all containers when it completes. AddContainer rewinds the
 * fade before it adds anything, so a bubble that is closing or already closed opens again with
 * full alpha.
 */
using UnityEngine;
using DG.Tweening;
using QualaTec;
using System.Collections.Generic;
using CYDARIX.Objects;

namespace CYDARIX
{
	public class Bubble : MonoBehaviour
	{
		[field: SerializeField] public bool IsRight { get; set; } = false;
		/// <summary>
		/// The x value is mirrored by IsRight in Update: the holder sits at +x for right-side
		/// bubbles and at -x otherwise.
		/// </summary>
		[SerializeField] private Vector2 containerMargin;
		[SerializeField] private float containerOffset;
		[SerializeField] private float containerLerpSpeed;

		[SerializeField] private Transform fadeHolder;
		[SerializeField] private Transform containerHolder;
		[SerializeField] private GameObject containerPrefab;
		[SerializeField] private EmojiResource emojiResource;

		private List<EmojiContainer> _containers = new List<EmojiContainer>();
		public bool isOpen;
		private EmojiContainer _currContainer;
		private float _currAlpha;

		private Sequence _fadeTween;
		/// <summary>
		/// The fade sequence is paused and never auto-killed, so IsTweening stays usable after it
		/// ends and is true only while Close's fade runs.
		/// </summary>
		public bool IsTweening => _fadeTween.IsPlaying();

		private void Awake()
		{
			_currAlpha = 1;
			// The sequence runs alpha from 1 to 0 over 0.6 s while fadeHolder moves to local Y
			// 0.8. The alpha tween clears the containers when it finishes. Auto-kill is turned off
			// on every part so that ResetFade can rewind and replay the same sequence.
			_fadeTween = DOTween.Sequence();
			_fadeTween.Append(
				DOTween.To(() => _currAlpha, SetAlpha, 0, 0.6f).OnComplete(Clear).SetAutoKill(false)
			);
			_fadeTween.Join(fadeHolder.DOLocalMoveY(0.8f, 0.6f).SetAutoKill(false));
			_fadeTween.SetAutoKill(false).Pause();
		}

		private void Update()
		{
			RepositionContainers();
			containerHolder.localPosition = new Vector3(IsRight ? containerMargin.x : -containerMargin.x, containerMargin.y);
		}

		public void Close()
		{
			_fadeTween.Play();
			foreach(var container in _containers)
				container.KillEmojiTweens();
			isOpen = false;
		}

		public void ResetFade()
		{
			// Complete first makes the OnComplete Clear run, then Rewind puts alpha and fadeHolder
			// back at their start values for the next show.
			_fadeTween.Complete();
			_fadeTween.Rewind();
		}

		public void Clear()
		{
			for(int i = 0; i < _containers.Count; i++)
				Destroy(_containers[i].gameObject);
			// A new list replaces the old one, so references to destroyed containers are dropped.
			_containers = new List<EmojiContainer>();
		}

		public void SetAlpha(float alpha)
		{
			_currAlpha = alpha;
			foreach(var container in _containers)
				container.SetAlpha(alpha);
		}

		public void AddRandomEmoji() // For the test
		{
			AddEmojiToContainer(emojiResource.GetRandomEmoji());
		}

		public void AddContainer()
		{
			// This reopens a bubble that is mid-fade or fully faded; without it the new container
			// would take part in, or follow, a finished fade.
			if(_fadeTween.IsPlaying() || _fadeTween.IsComplete())
				ResetFade();
			isOpen = true;
			var container = Instantiate(containerPrefab, containerHolder.transform.position, Quaternion.identity, containerHolder).GetComponent<EmojiContainer>();
			container.transform.localRotation = Quaternion.identity;
			// Index 0 holds the newest container, which makes it the base of the stack and the one
			// CenterTrans reports.
			_containers.Insert(0, container);
			
			container.Show();
			_currContainer = container;
		}

		public void AddEmojiToContainer(Sprite emoji)
		{
			// This relies on Unity's destroyed-object check, so it also creates a container after
			// Clear has destroyed the current one.
			if(!_currContainer)
				AddContainer();

			_currContainer.AddEmoji(emoji);
		}

		public Transform CenterTrans
		{
			get
			{
				if(_containers.Count > 0)
					return _containers[0].centerTrans;
				return null;
			}
		}

		public void RepositionContainers()
		{
			// Each container targets the sum of the heights and gaps below it. With sizes 1.0 and
			// 1.5 and containerOffset 0.2, container 0 aims for y 0 and container 1 aims for y
			// 1.2, and Lerp eases each one there over several frames.
			float allOffsets = 0;
			for(int i = 0; i < _containers.Count; i++)
			{
				var nextY = Mathf.Lerp(_containers[i].transform.localPosition.y, allOffsets, Time.deltaTime * containerLerpSpeed);
				_containers[i].transform.localPosition = Vector3.up * nextY;
				_containers[i].IsRight = IsRight;
				allOffsets += _containers[i].Size.y + containerOffset;
			}
		}
	}
}
