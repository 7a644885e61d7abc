/*
 * Boots the game and walks one session through the lobby and level 1, checking labelled objects,
 * debug events, keys, drag-to-move and event parsing, then reboots into level 2 to play a
 * cutscene; every step reads shared singletons, so the order matters.
 */
using System.Linq;
using CYDARIX;
using CYDARIX.Timeline;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void GameLoadsTheLobby()
        {
            Session.Boot();
            Assert.Equal(State.Loaded, GameManager.Instance.State);
            Assert.NotNull(LobbyManager.Instance);
            Session.ToLevel(1);
            var parsers = ParserManager.Instance;
            Assert.True(parsers.GetObjectByLabel("crate") && parsers.GetNpcByLabel("bob") && parsers.GetNpcByLabel("eve"));
            Assert.Equal(new[] { "bell", "wave" }, LevelData.Instance.debugEvents.Select(e => e.eventName));
            Assert.Equal(6, KeyboardCanvas.Instance.GetComponentsInChildren<KeyboardKey>().Length);
            Session.Run("drag -100 0", "wait 0.5");
            var centre = CameraManager.Instance.ScreenCenterWorldPos;
            Assert.Equal(centre, Player.Instance.human.targetPos);
            Assert.True(GameFlowTests.Flat(UnityEngine.Object.FindObjectOfType<Marker>().transform.position, centre) < 0.01f);
            var bubble = parsers.GetNpcByLabel("bob").graphParser.talker.bubbleAnim.transform;
            // 2·bubble − camera lies beyond the bubble on the camera's line of sight.
            Assert.True(GameFlowTests.Faces(bubble, 2 * bubble.position - CameraManager.Instance.cam.transform.position));
            Session.Run("event 2");
            Assert.Equal(2, parsers.ParsingStack.Count);
            // Rebooting returns to the lobby, where ToLevel(2) starts.
            Session.Boot();
            Session.ToLevel(2);
            var cutscene = UnityEngine.Object.FindObjectOfType<CutsceneController>();
            CutsceneManager.Instance.PlayCutscene(cutscene.Director.playableAsset);
            Assert.True(cutscene.IsPlaying);
        }
    }
}
