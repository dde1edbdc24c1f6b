using System.Linq;
using Xunit;

public class StartTests
{
    [Fact]
    public void LoginPageOpensAfterLoginAndDownloads()
    {
        using (var session = new PlayerSession())
        {
            Assert.Contains("page main_scene/login_page", session.Screen);
            Assert.Contains("[main_scene/login_page/LoginButton]", session.Screen);
            Assert.Contains("\"5550001\"", session.Screen);
            string[] requests = session.Requests();
            Assert.Contains("/user", requests);
            Assert.Contains("/assets/dictionary/en.json", requests);
            Assert.Contains(requests, r => r.StartsWith("/assets/texture/atlas/"));
        }
    }
}
