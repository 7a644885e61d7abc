/*
 * A request that names a cutscene by its controller and the director's playable asset.
 */
namespace CYDARIX.Timeline
{
    public class CutsceneRequest : IRequest
    {
        public CutsceneController controller;
        public string Name => "Cutscene:" + controller.name + " at " + controller.Director.playableAsset.name;
    }
}
