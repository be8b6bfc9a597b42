using System.IO;
using Xunit;

namespace LorraLin.Tests
{
    public class StartupTests
    {
        [Fact]
        public void ConfiguredUserIsLoggedInAtStartup()
        {
            using (AddinSession session = new AddinSession(AddinSession.Alice()))
            {
                Assert.True(OCICommandHandler.GetInstance().IsLoggedIn());
                Assert.True(File.Exists(AddinSession.UserSettingsFile));
            }
        }
    }
}
