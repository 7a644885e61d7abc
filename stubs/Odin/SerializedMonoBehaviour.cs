// Plain stand-in for the inspector extension (namespace Sirenix.OdinInspector), written for this project: only the members the game calls.
using UnityEngine;

namespace Sirenix.OdinInspector
{
    public abstract class SerializedMonoBehaviour : MonoBehaviour { }
}
