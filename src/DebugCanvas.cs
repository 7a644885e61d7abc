/*
 * Mirrors the parser's command stack as text labels. On Start it subscribes to ParserManager's
 * OnStackUpdated, and each update replaces the children of parsingStackHolder with one textPrefab
 * per command showing its Name.
 */
using CYDARIX;
using TMPro;
using UnityEngine;

namespace CYDARIX
{
    public class DebugCanvas: MonoBehaviour
    {
        [SerializeField] private GameObject textPrefab;
        [SerializeField] private Transform parsingStackHolder;

        [SerializeField] private Transform mouseTrans;

        void Start()
        {
            StaticInstance<ParserManager>.Instance.OnStackUpdated += (stack) =>
            {
                Debug.Log("Got stack");
                // Clearing first makes the labels show only the latest stack instead of adding to
                // the old ones.
                Helpers.DestroyChildren(parsingStackHolder);
                foreach (var command in stack)
                {
                    var text = Instantiate(textPrefab, parsingStackHolder.transform.position, Quaternion.identity,
                        parsingStackHolder).GetComponent<TextMeshProUGUI>();
                    text.text = command.Name;
                }
            };
        }

        void Update()
        {
            
        }
    }
}
