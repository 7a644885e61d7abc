/*
 * Positions a selection marker and a line in the world. Each LateUpdate it sits on the ground
 * below the screen centre, and when CameraManager has a current NPC it slides above that NPC's
 * head. The camera manager is only set when GameManager reports Loaded, so nothing moves before
 * then. While nothing is focused, the line runs from the marker to the player.
 */
using DG.Tweening;
using CYDARIX;
using UnityEngine;

namespace CYDARIX
{
    public class Marker : MonoBehaviour
    {
        [SerializeField] private float animationSpeed;
        [SerializeField] private Color fadedColor;
        [SerializeField] private float headOffsetHeight;
        [SerializeField] private float groundOffsetHeight;
        [SerializeField] private SpriteRenderer markerFillSpriteRenderer;
        [SerializeField] private LineRenderer lineRenderer;
        [SerializeField] private Transform visualHolder;

        [Space]
        [SerializeField] private float selectionLerpSpeed = 5f;
        
        private Vector3 _currLineVector;

        private CameraManager _cam;
        private Vector3 _currNpcPos;

        private float _currSelection;
        private System.Action<State> _onStateChanged;

        void Awake()
        {
            GameManager.OnAfterStateChanged += _onStateChanged = (state =>
            {
                if (state == State.Loaded)
                {
                    _cam = StaticInstance<CameraManager>.Instance;
                }
            });
        }

        private void OnDestroy()
        {
            GameManager.OnAfterStateChanged -= _onStateChanged;
        }

        // Start is called before the first frame update
        void Start()
        {
            // Starts an endless linear yoyo between the fill's colour and fadedColor.
            markerFillSpriteRenderer.DOColor(fadedColor, animationSpeed).SetEase(Ease.Linear).SetLoops(-1, LoopType.Yoyo);
        }

        void LateUpdate()
        {
            if (!_cam)
            {
                return;
            }

            var groundPos = new Vector3(_cam.ScreenCenterWorldPos.x,
                groundOffsetHeight,
                _cam.ScreenCenterWorldPos.z);

            var playerPos = Vector3.zero;

            float scale = 0f;
            
            if (_cam.currentNpc)
            {
                if (_cam.currentNpc.human.visual)
                {
                    _currNpcPos = _cam.currentNpc.human.visual.headTrans.position + Vector3.up * headOffsetHeight;
                }
                
                lineRenderer.SetPosition(1, transform.position);
                scale = 1f;
            }
            else
            {
                playerPos = StaticInstance<Player>.Instance.transform.position;
                playerPos.y = groundOffsetHeight;
                lineRenderer.SetPosition(1, playerPos);
                // With nothing focused, the visual shrinks as the player nears the ground point:
                // scale is the distance clamped to 0..1, so 0.4 units away gives a scale of 0.4.
                scale = Mathf.Clamp01(Vector3.Distance(groundPos, playerPos));
            }

            visualHolder.localScale = Vector3.one * scale;

            // _currSelection eases toward 1 with a focus and toward 0 without, blending the marker
            // between the ground point and the stored head position; _currNpcPos keeps its old
            // value when the NPC has no visual.
            _currSelection = Mathf.Lerp(_currSelection, _cam.currentNpc ? 1 : 0, Time.deltaTime * selectionLerpSpeed);
            
            transform.position = Vector3.Lerp(groundPos, _currNpcPos, _currSelection);
            lineRenderer.SetPosition(0, transform.position);
            lineRenderer.SetPosition(1, _cam.currentNpc ? transform.position : playerPos);
        }
    }
}
