using Xunit;

namespace Brarania.Tests
{
    public class SmokeTest
    {
        [Fact]
        public void UpdaterWithoutPlatformReturnsMinusOne()
        {
            Assert.Equal(-1, new BelviLix.Plugins.Updater("x", "", "p", "none").Check());
        }
    }
}
