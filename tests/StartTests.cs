using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using Xunit;

namespace AnimationViewer.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartWritesDefaultSettingsAndF12DrawsTheMainMenu() {
            using (var host = new Host("mp_arresting idle")) {
                host.Start();
                AnimViewerSettings settings;
                using (var file = File.OpenRead("scripts/AnimViewerSettings.xml")) settings = (AnimViewerSettings) new XmlSerializer(typeof(AnimViewerSettings)).Deserialize(file);
                Assert.Equal(200, settings.MenuWidthOffset);
                Assert.Equal(Keys.F12, settings.MainKey);
                Assert.Empty(settings.Favorites);

                host.Key(Keys.F12);
                string drawn = host.Frame();
                Assert.Contains("=== Animation Viewer | MAIN MENU (width offset 200)", drawn);
                Assert.Contains("> Browse Animations", drawn);
            }
        }
    }
}
