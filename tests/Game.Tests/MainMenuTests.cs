using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MainMenuTests : Booted
    {
        [Fact]
        public void StartShowsTheMainMenu()
        {
            var host = Start();
            Assert.NotNull(host.Find<Button>("Main Ribbon/Buttons/Start"));
            string dump = host.Dump();
            Assert.Contains("1.0.12", dump);
            Assert.Contains("v20190114", dump);
        }
    }
}
