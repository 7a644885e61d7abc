/*
 * Moves a character on the ground plane with a Rigidbody, optionally along a NavMesh path toward
 * targetTrans or targetPos. FixedUpdate takes the next waypoint from UpdatePathing, then sets
 * velocity through UpdateMovement and spin through UpdateLooking. ShowHolyItemEnum is a coroutine
 * that takes over camera, face and visual pose while an emoji is shown, then waits for
 * ParserManager to report a skip before restoring them.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;
using UnityEngine.AI;

namespace CYDARIX {
	[RequireComponent(typeof(Rigidbody))]
	public class Human : MonoBehaviour {
		public bool isEnabled= true;
		public bool usePathfinding = true;

		public bool isControlledByCutscene;

		public Transform lookedTrans;
		public Vector3 targetPos;
		public Transform targetTrans;

		[Range(0, 1)] public float movementStrength= 1f;
		public bool turnWhileNotMoving= true;

		public bool overrideLookDirection;
		public Vector3 lookDirection;


		[SerializeField] float movementSpeed;
		[SerializeField] float movementSmoothness;
		[SerializeField] float turnVelocity;
		[SerializeField] float breakingDistance;
		[SerializeField] float stoppingDistance;
		[SerializeField] float nodeTouchDistance;
		[SerializeField] float breakingDrag;
		[SerializeField] float jumpSpeed;
		[SerializeField] float landSpeed;
		[SerializeField] Vector3 jumpPos;
		[SerializeField] Vector3 jumpRotation;

		[HideInInspector] [SerializeField] public Rigidbody rb;
		[SerializeField] public HumanVisual visual;
		[SerializeField] public HolyEmoji handHolyEmoji;
		[SerializeField] CYDARIX.Objects.EmojiResource emojiResource;
		[SerializeField] CYDARIX.Objects.DefaultResources defaultResources;

		Vector3 _currVel;
		Vector3 _currLookDir;

		Animator _animator;
		NavMeshPath _currPath;
		int _currPathIndex;
		Vector3 _lastTargetPos;

		public bool IsShowingHolyEmoji { get; private set; }

		private void Awake() {
			_animator = GetComponent<Animator>();
			rb = GetComponent<Rigidbody>();
			_currPath = new NavMeshPath();
			if (!visual) {
				Debug.LogError($"There are no visuals attached to {name}", this);
			}
		}

		private void OnDrawGizmos() {
			if (_currPath != null && _currPath.corners.Length > 1) {
				Gizmos.color = Color.green;
				for (int i = 0; i < _currPath.corners.Length; i++) {
					if (i != _currPath.corners.Length - 1) {
						Gizmos.DrawLine(_currPath.corners[i], _currPath.corners[i + 1]);
					}
					Gizmos.DrawSphere(_currPath.corners[i], .1f);
				}
			}
		}

		private void Start() {
			_currLookDir = transform.forward;

			if (!visual) {
				visual = GetComponentInChildren<HumanVisual>();
				if (!visual) {
					Debug.LogError($"There is no visual attached to {name}", this);
				}
			}
			// Reparents the hand emoji under the visual, keeping its world pose, so it follows the
			// visual's jump tweens.
			handHolyEmoji.transform.SetParent(visual.transform, true);
		}

		public void SetCutsceneControl(bool isControlled) {
			isControlledByCutscene = isControlled;
		}

		public void SpawnDefaultVisual() {
			SpawnVisual(defaultResources.defaultVisualPrefab);
		}

		public void SpawnVisual(GameObject visualPrefab) {
			var instantiated = Instantiate(visualPrefab, transform.position, transform.rotation, transform);
			var humanVisual = instantiated.GetComponent<HumanVisual>();
			if (!humanVisual) {
				Debug.LogError("There is no HumanVisual in prefab", this);
				return;
			}

			visual = humanVisual;
		}

		public void ShowRandomHolyItem(bool onHand) {
			ShowHolyItem(emojiResource.GetRandomEmoji(), onHand);
		}

		public void ShowHolyItem(Sprite sprite, bool onHand = false) {
			// The coroutine sets IsShowingHolyEmoji before its first yield, so a second call in
			// the same frame is already refused.
			if (IsShowingHolyEmoji) {
				return;
			}
			StartCoroutine(ShowHolyItemEnum(sprite, onHand));
		}

		IEnumerator ShowHolyItemEnum(Sprite sprite, bool onHand) {
			lookedTrans = StaticInstance<CameraManager>.Instance.cam.transform;
			visual.face.currEye = Eyes.Happy;
			visual.face.currMouth = Mouths.Neutral;
			IsShowingHolyEmoji = true;
			StaticInstance<CameraManager>.Instance.isLookingAtPlayer = true;
			StaticInstance<CameraManager>.Instance.narrowLookTrans = transform;

			HolyEmoji holyEmoji;
            if (onHand)
            {
				holyEmoji = handHolyEmoji;
            }else
            {
				holyEmoji = StaticInstance<GameManager>.Instance.holyEmoji;
			}

			yield return new WaitForSeconds(1f);
			// A null sprite converts to false, so the shine is hidden when there is no sprite.
			holyEmoji.shineEffect.gameObject.SetActive(sprite);
			holyEmoji.emojiSpriteRenderer.sprite = sprite;
			holyEmoji.anim.SetBool("IsOpen", true);
			// Only the world emoji is moved to this human and becomes the look target; the hand
			// emoji already rides on the visual.
			if (!onHand)
            {
                holyEmoji.transform.position = transform.position;
				lookedTrans = holyEmoji.holder;
			}

			visual.transform.DOLocalMove(jumpPos, jumpSpeed).SetEase(Ease.OutQuart);
			visual.transform.DOLocalRotate(jumpRotation, jumpSpeed).SetEase(Ease.OutQuart);
			visual.face.currEye = Eyes.Dot;
            visual.face.currMouth = Mouths.Laugh;

			// Stays in the jump pose until ParserManager's IsSkipping turns true, then
			// acknowledges it with OnSkip.
			yield return new WaitUntil(() => StaticInstance<ParserManager>.Instance.IsSkipping);
			StaticInstance<ParserManager>.Instance.OnSkip();

			holyEmoji.anim.SetBool("IsOpen", false);
			visual.transform.DOLocalMove(Vector3.zero, landSpeed).SetEase(Ease.OutQuart);
			visual.transform.DOLocalRotateQuaternion(Quaternion.identity, landSpeed).SetEase(Ease.OutQuart);
            visual.face.currEye = Eyes.Dot;
            visual.face.currMouth = Mouths.Happy;
            lookedTrans = null;
			StaticInstance<CameraManager>.Instance.isLookingAtPlayer = false;
			// IsShowingHolyEmoji clears halfway through the landing tween, so a new show can start
			// before landing finishes.
			yield return new WaitForSeconds(landSpeed / 2);
			IsShowingHolyEmoji = false;
		}

		private void Update() {
			// Disabled humans hide their visual each frame and stop feeding it look data.
			visual.gameObject.SetActive(isEnabled);
			if (!isEnabled) {
				return;
			}
			visual.lookAtTarget = lookedTrans;
			if (lookedTrans) {
				visual.lookPosition = lookedTrans.transform.position;
			}
		}

		Vector3 UpdatePathing() {
			// Targets are flattened to y 0, so pathing works on the ground plane. With pathfinding
			// off or zero strength, the raw target is returned.
			var result = targetTrans ? targetTrans.position : targetPos;
			result.y = 0;

			if (!usePathfinding) {
				return result;
			}

			if (movementStrength <= 0.0f) {
				return result;
			}

			// Repaths when there is no path, when the target moved more than 0.2 units since the
			// last calculation, or when the path's first corner is over 0.3 units from the current
			// position.
			if (
			_currPath.corners.Length == 0 || 
			Vector3.Distance(_lastTargetPos, result) > 0.2f || 
			(_currPath.corners.Length != 0 && 
			Vector3.Distance(_currPath.corners[0], transform.position) > 0.3f)){
				NavMesh.CalculatePath(transform.position, result, NavMesh.AllAreas, _currPath);
				_currPathIndex = 0;
				_lastTargetPos = result;
			}

			// Returns the current corner as the move target and advances the index once it is
			// within nodeTouchDistance; past the last corner, the flattened target is used
			// directly.
			if (_currPath.corners.Length > _currPathIndex) {
				var resultOrigin = _currPath.corners[_currPathIndex];
				if (Vector3.Distance(resultOrigin, transform.position) < nodeTouchDistance) {
					_currPathIndex++;
				}

				return resultOrigin;
			}
			return result;
		}

		private void FixedUpdate() {
			var targetPos = UpdatePathing();
			var origin = transform.position;
			origin.y = 0;
			
			var targetDir = (targetPos - origin).normalized;
			var targetStrength = movementStrength;
			var distanceFromTarget = Vector3.Distance(origin, targetPos);
			var dragAmount = 0f;
			// Inside stoppingDistance, thrust drops to zero. Inside breakingDistance, drag grows
			// linearly: e.g. breakingDistance 2 and distance 0.5 give breakPercentage 0.75 and
			// dragAmount 0.75 × breakingDrag.
			if (distanceFromTarget < stoppingDistance) {
				targetStrength = 0;
			} else if (distanceFromTarget < breakingDistance) {
				var breakPercentage = (breakingDistance - distanceFromTarget) / breakingDistance;
				dragAmount = breakingDrag * breakPercentage;
			}

			// With turnWhileNotMoving off, the last look direction is kept once thrust stops.
			if (overrideLookDirection) {
				_currLookDir = lookDirection;
			} else if (turnWhileNotMoving || targetStrength > 0f) {
				_currLookDir = targetDir;
			}

			UpdateMovement(targetDir, targetStrength, dragAmount);
			UpdateLooking(_currLookDir, targetStrength);

			// Applied after UpdateMovement, so a cutscene overrides the computed velocity and the
			// visual's walk speed reads zero.
			if (isControlledByCutscene) {
				rb.velocity = Vector3.zero;
			}

			visual.movementSpeed = ((rb.isKinematic || isControlledByCutscene) ? 0 : rb.velocity.magnitude);
		}

		void UpdateMovement(Vector3 targetVec, float strength, float dragAmount) {
			if(!isEnabled) {
				rb.velocity = Vector3.zero;
				return;
			}
			targetVec.y = 0;
			// Zero strength targets zero velocity; SmoothDamp then eases to a halt over roughly
			// movementSmoothness seconds instead of stopping at once.
			if (strength <= 0.0f) {
				targetVec = Vector3.zero;
			}

			var currVelTarg = (targetVec * movementSpeed * strength);

			rb.velocity = Vector3.SmoothDamp(
				rb.velocity, currVelTarg, 
				ref _currVel, movementSmoothness);

			// Takes dragAmount*dt off the speed each step, down to a stop.
			rb.velocity = Vector3.ClampMagnitude(rb.velocity, Mathf.Max(0, rb.velocity.magnitude - dragAmount * Time.deltaTime));
		}

		void UpdateLooking(Vector3 targetVec, float strength) {
			targetVec.y = 0;
			// SignedAngle measures how far forward is rotated from the target about world up.
			// Negating it spins forward back toward the target, scaled by the angle, turnVelocity
			// and frame time.
			var angle = Vector3.SignedAngle(targetVec, transform.forward, Vector3.up);
			rb.angularVelocity = Vector3.up * -angle * Time.deltaTime * turnVelocity;
		}

		public void SetEnabled(bool toggle) {
			isEnabled = toggle;
		}
	}
}
