/*
 * Builds and animates an on-screen emoji keyboard. AddKey instantiates KeyboardKey buttons, and
 * RepositionKeys lays them out in wrapped rows; clicking a key toggles it in the send selection,
 * which UpdateSendArea draws as icons. OnSendButton passes the selected sprites to the focused
 * NPC's graphParser and clears the selection. Update rebuilds both views every frame and eases the
 * keyboard height, send button and send area toward their open or closed layout according to
 * isOpen.
 */
using System.Collections.Generic;
using System.Linq;
using CYDARIX.Objects;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace CYDARIX
{
    public class KeyboardCanvas : StaticInstance<KeyboardCanvas>
    {
        public bool isOpen;
        [SerializeField] private Vector2 keyScale;
        [SerializeField] private Vector2 padding;
        [SerializeField] private Vector2 keyGap;
        [SerializeField] private float sendAreaGap;
        [SerializeField] private float heightLerpSpeed;
        [SerializeField] private int maxEmojiCount = 3;

        [SerializeField] private RectTransform sendAreaKeysHolder;
        [SerializeField] private RectTransform sendAreaImage;
        [SerializeField] private RectTransform sendButtonRect;
        [SerializeField] private RectTransform keyboardRect;
        [SerializeField] private RectTransform holderRect;

        [SerializeField] private GameObject keyPrefab;
        [SerializeField] private GameObject sendAreaEmojiPrefab;
        [FormerlySerializedAs("_canvas")] [SerializeField] private Canvas canvas;
        [SerializeField] private EmojiResource emojiResource;

        private List<KeyboardKey> _keys = new List<KeyboardKey>();
        private List<KeyboardKey> _sendAreaKeys = new List<KeyboardKey>();
        

        /// <summary>
        /// Open-layout offsets read in Awake before it moves the rects to their closed layout;
        /// Update eases back to them while isOpen.
        /// </summary>
        private float _memButtonRightOffset;
        private float _memSendAreaBottomOffset;

        public void AddRandomKey()
        {
            AddKey(emojiResource.GetRandomEmoji());
        }

        protected override void Awake()
        {
            base.Awake();
            _memButtonRightOffset = sendButtonRect.anchoredPosition.x;
            _memSendAreaBottomOffset = sendAreaImage.anchoredPosition.y;
            
            sendAreaImage.anchoredPosition = new Vector3(sendAreaImage.anchoredPosition.x, 
                -(sendAreaImage.sizeDelta.y / 2f));
            
            sendButtonRect.anchoredPosition = new Vector2(sendButtonRect.sizeDelta.x / 2f, sendButtonRect.anchoredPosition.y);
        }

        private void Start()
        {
            // The keyboard is switched off whenever a LobbyManager exists.
            if (StaticInstance<LobbyManager>.Instance)
            {
                gameObject.SetActive(false);
            }
        }

        public void UpdateSendArea()
        {
            // Rebuilds from scratch on each call: old icons are destroyed, then one icon per pick
            // is placed sendAreaGap apart from the holder's left-middle anchor, e.g. gap 60 puts
            // the third at x 120.
            Helpers.DestroyChildren(sendAreaKeysHolder);

            for (var i = 0; i < _sendAreaKeys.Count; i++)
            {
                var keyPos = (Vector2.right * sendAreaGap * i);
                var key = Instantiate(sendAreaEmojiPrefab).GetComponent<RectTransform>();
                key.anchorMin = new Vector2(0f, 0.5f);
                key.anchorMax = new Vector2(0f, 0.5f);
                key.transform.SetParent(sendAreaKeysHolder, false);
                key.anchoredPosition = keyPos;
                key.GetComponentInChildren<Image>().sprite = _sendAreaKeys[i].Emoji;
            }
        }

        public void OnSendButton()
        {
            // Ignored while closed; with no focused NPC the selection is still cleared, discarding
            // it.
            if (!isOpen)
                return;

            if (StaticInstance<CameraManager>.Instance.currentNpc)
            {
                StaticInstance<CameraManager>.Instance.currentNpc.graphParser.GetInput(_sendAreaKeys.Select(x => x.Emoji)
                    .ToArray());
            }
            
            ClearSendArea();
        }

        public void ClearSendArea()
        {
            Helpers.DestroyChildren(sendAreaKeysHolder);
            _sendAreaKeys.Clear();
        }
        
        public void AddKey(Sprite emoji)
        {
            var key = Instantiate(keyPrefab, holderRect.transform.position, Quaternion.identity, holderRect);
            var keyScript = key.GetComponent<KeyboardKey>();
            keyScript.Init(this, emoji);
            _keys.Add(keyScript);
           
            RepositionKeys();
        }

        /// <summary>
        /// Places keys left to right from the top-left padding, wrapping when the next key's right
        /// edge plus padding would pass the screen width in canvas units, and returns the height
        /// needed. E.g. padding 10, keys 80, gap 5: the first centre is (50,-50) and the second row
        /// is at y -135, so two rows return 135+10+40 = 185; with no keys it still returns
        /// 2*padding.y + keyScale.y.
        /// </summary>
        public float RepositionKeys()
        {
            var firstPos = new Vector2(padding.x, -padding.y) + new Vector2(keyScale.x, -keyScale.y) / 2f;
            var pos = firstPos;
            var countX = 0;
            var countY = 0;

            var i = 0;
            var anchoredWidth = Screen.width / canvas.scaleFactor;
            var maxX = pos.x;
            foreach (var keyboardKey in _keys)
            {
                keyboardKey.SetAnchoredPos(pos);

                pos += Vector2.right * (keyGap.x + keyScale.x);
                countX++;
                
                maxX = Mathf.Max(maxX, pos.x);

                keyboardKey.isSelected = _sendAreaKeys.Contains(keyboardKey);
                
                // Breaking at the last key keeps pos on its row, so a wrap after it does not add
                // an empty row.
                if (i == _keys.Count - 1)
                    break;
                
                if (pos.x + keyScale.x / 2f + padding.x > anchoredWidth)
                {
                    countX = 0;
                    countY++;
                    pos += Vector2.down * (keyGap.y + keyScale.y);
                    pos.x = firstPos.x;
                }

                i++;
            }

            // maxX is where the next key of the widest row would start; half the leftover width
            // shifts the holder to roughly centre the block.
            holderRect.anchoredPosition = Vector2.right * ((anchoredWidth - maxX) / 2f);
            
            return  -pos.y + padding.y + keyScale.y / 2f;
        }

        /// <summary>
        /// Toggles selection while open: a selected key is removed, and any other is added only
        /// while the count is below maxEmojiCount, so clicks at the cap do nothing. The selection
        /// holds the same key objects as _keys.
        /// </summary>
        public void OnKeyClicked(KeyboardKey key)
        {
            if (!isOpen)
                return;
            
            if (_sendAreaKeys.Contains(key))
            {
                _sendAreaKeys.Remove(key);
            }
            else
            {
                if (_sendAreaKeys.Count >= maxEmojiCount)
                    return;
                _sendAreaKeys.Add(key);
            }
            
            UpdateSendArea();
        }

        /// <summary>
        /// Each lerp moves a fraction Time.deltaTime * heightLerpSpeed of the remaining distance,
        /// easing rather than snapping; the closed keyboard height is 0.
        /// </summary>
        private void Update()
        {
            UpdateSendArea();
          
            var height = RepositionKeys();
            height = isOpen ? height : 0f;
            
            keyboardRect.sizeDelta = new Vector2(keyboardRect.sizeDelta.x,
                Mathf.Lerp(keyboardRect.sizeDelta.y, height, Time.deltaTime * heightLerpSpeed));

            var sendButtonRightOffset = isOpen ? _memButtonRightOffset : sendButtonRect.sizeDelta.x / 2f;
            sendButtonRect.anchoredPosition = new Vector2(Mathf.Lerp(
                    sendButtonRect.anchoredPosition.x, 
                    sendButtonRightOffset,
                    Time.deltaTime * heightLerpSpeed), 
                sendButtonRect.anchoredPosition.y);

            
            
            var sendAreaYOffset = isOpen ? _memSendAreaBottomOffset : -(sendAreaImage.sizeDelta.y / 2f) ;
            sendAreaImage.anchoredPosition = new Vector2(sendAreaImage.anchoredPosition.x,
                Mathf.Lerp(sendAreaImage.anchoredPosition.y,
                    sendAreaYOffset,
                    Time.deltaTime * heightLerpSpeed));
        }

        

        

    }
}
