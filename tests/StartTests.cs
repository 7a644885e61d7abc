using CYDARIX;
using Example;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    public class StartTests
    {
        [Fact]
        public void GameLoadsTheLobby()
        {
            Scenes.Boot();
            Assert.Equal(State.Loaded, GameManager.Instance.State);
            Assert.NotNull(LobbyManager.Instance);
        }
    }
}
