/*
 * Drives a face by enabling one child object per array, at the index given by casting the Eyes or
 * Mouths value. Update runs a blink cycle on a single countdown. When the countdown runs out, the
 * face either starts a blink lasting blinkTime, or ends it and waits a random delay between the x
 * and y of blinkingDelayRandomTime. Outside a blink, currEye and currMouth are applied only when
 * they differ from last frame's remembered values.
 */
using UnityEngine;

namespace CYDARIX
{
	public class Face : MonoBehaviour
	{
		Eyes _memEye;
		Mouths _memMouth;
		public Eyes currEye = Eyes.Dot;
		public Mouths currMouth = Mouths.Happy;

		[SerializeField] float blinkTime;
		[SerializeField] Vector2 blinkingDelayRandomTime;
		bool isBlinking;
		float _blinkingTimer;

		[SerializeField] GameObject[] eyes;
		[SerializeField] GameObject[] mouths;
		GameObject _currentEye;

		private void Start()
		{
			_memEye = currEye;
			_memMouth = currMouth;
			isBlinking = false;
		}

		private void OnValidate()
		{
			// Editor-time preview; does nothing until each array holds at least four objects.
			if(eyes.Length<4 || mouths.Length<4)
			{
				return;
			}
			SetEye(currEye);
			SetMouth(currMouth);
		}

		void SetEye(Eyes eyeEnum)
		{
			var currIndex = (int)eyeEnum;
			for (int i = 0; i < eyes.Length; i++)
			{
				eyes[i].SetActive(i == currIndex);
			}
		}

		void SetMouth(Mouths mouthEnum)
		{
			var currIndex = (int)mouthEnum;
			for (int i = 0; i < mouths.Length; i++)
			{
				mouths[i].SetActive(i == currIndex);
			}
		}

		public void Blink()
		{
			isBlinking = true;
			_blinkingTimer=blinkTime;
		}

		private void Update()
		{
			_blinkingTimer -= Time.deltaTime;
			if(_blinkingTimer <= 0)
			{
				if (!isBlinking)
				{
					Blink();
				}
				else
				{
					_blinkingTimer = Random.Range(blinkingDelayRandomTime.x, blinkingDelayRandomTime.y);
					isBlinking = false;
					SetEye(currEye);
					SetMouth(currMouth);
				}
			}
			if (isBlinking)
			{
				SetEye(Eyes.Blink);
				return;
			}
			if (_memEye != currEye)
			{
				SetEye(currEye);
			}
			if (_memMouth != currMouth)
			{
				SetMouth(currMouth);
			}

			_memEye = currEye;
			_memMouth = currMouth;
		}
	}
}
