/*
 * Declares an empty serializable Connection type and an abstract DialogueNode requiring GetNext
 * and Invoke.
 */
using UnityEngine;
using XNode;

namespace CYDARIX
{
    [System.Serializable] public class Connection
    {
        
    }

    public abstract class DialogueNode : Node
    {
        public abstract DialogueNode GetNext();

        public abstract void Invoke();
    }
}
