using UnityEngine;

namespace CYDARIX
{
    public class CameraManager : StaticInstance<CameraManager>
    {
        public Camera cam;
        public Npc currentNpc;
        public Transform currentFocusTrans;
        public bool isLookingAtPlayer;
        public Transform narrowLookTrans;
        [SerializeField] private float dragSpeed;
        [SerializeField] private Vector3 offset;
        [SerializeField] private float followLerpSpeed;
        [SerializeField] private float selectDistance;

        private Vector3 _viewPoint;
        private Vector3 _lastMousePos;

        public Vector3 ScreenCenterWorldPos { get; private set; }

        protected override void Awake()
        {
            base.Awake();
            // The ground point the camera starts at, given its offset.
            _viewPoint = Flat(cam.transform.position - offset);
        }

        private void Update()
        {
            if (Input.GetMouseButtonDown(0)) _lastMousePos = Input.mousePosition;
            if (Input.GetMouseButton(0))
            {
                Vector3 delta = Input.mousePosition - _lastMousePos;
                _viewPoint -= new Vector3(delta.x, 0, delta.y) * dragSpeed;
                _lastMousePos = Input.mousePosition;
            }

            Vector3 target = _viewPoint;
            if (isLookingAtPlayer)
                target = narrowLookTrans ? narrowLookTrans.position : Player.Instance.transform.position;
            else if (currentFocusTrans)
                target = currentFocusTrans.position;
            target = Flat(target);

            Transform camTrans = cam.transform;
            camTrans.position = Vector3.Lerp(camTrans.position, target + offset, followLerpSpeed * Time.deltaTime);

            Vector3 forward = camTrans.forward;
            if (forward.y < 0)
                ScreenCenterWorldPos = Flat(camTrans.position + forward * (-camTrans.position.y / forward.y));

            if (!ParserManager.Instance.IsParsing) SelectNearestNpc();

            if (KeyboardCanvas.Instance)
                KeyboardCanvas.Instance.isOpen = currentNpc && !ParserManager.Instance.IsParsing;
        }

        private void SelectNearestNpc()
        {
            Npc nearest = null;
            float best = selectDistance;
            foreach (var npc in FindObjectsOfType<Npc>())
            {
                if (!npc.human.isEnabled) continue;
                float distance = Vector3.Distance(Flat(npc.transform.position), ScreenCenterWorldPos);
                if (distance <= best)
                {
                    best = distance;
                    nearest = npc;
                }
            }

            if (nearest == currentNpc) return;
            if (currentNpc) currentNpc.OnDeselected();
            currentNpc = nearest;
            if (nearest) nearest.OnSelected();
        }

        public void LooseFocus()
        {
            if (currentNpc) currentNpc.OnDeselected();
            currentNpc = null;
            currentFocusTrans = null;
        }

        private static Vector3 Flat(Vector3 v) => new Vector3(v.x, 0, v.z);
    }
}
