using System.Linq;
using TalkApp2BothNew.Pages;
using Xunit;

namespace TalkApp2BothNew.Tests
{
    /// <summary>The app's start, home, menu and counters against stubs/Server.</summary>
    public class StartTests : WithServer
    {
        [Fact]
        public void ColdStartShowsHomeFromServersArticles()
        {
            var phone = TestPhone.Started();

            Assert.IsType<MainPage>(phone.CurrentPage);
            string screen = phone.Screen();
            Assert.Contains("carousel", screen);
            foreach (var cat in State.ArticleCats.Where(c => c.Lv == 1))
                Assert.Contains(cat.CatName, screen);
        }
    }
}
