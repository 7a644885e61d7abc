/*
 * Named request; CutsceneController pushes one onto the parser manager's stack.
 */
using CYDARIX.Timeline;
using UnityEngine;

namespace CYDARIX
{
    public interface IRequest
    {
        public string Name { get; }

    }
}
