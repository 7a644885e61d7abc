/*
 * Editor-creatable asset that holds the prefab used as the default visual.
 */
using UnityEngine;

namespace CYDARIX.Objects
{
    [CreateAssetMenu]
    public class DefaultResources : ScriptableObject
    {
        public GameObject defaultVisualPrefab;
    }
}
