/*
 * Contract for an object that hands out its DialogueGraph on request.
 */
using XNode;

namespace CYDARIX
{
    public interface IGraphHolder
    {
        public DialogueGraph GetGraph();
    }
}
