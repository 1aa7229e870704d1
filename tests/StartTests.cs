/*
 * Checks what the script does when it starts. Host.Start alone writes a settings file with
 * defaults, and a settings file that already exists decides the menu key, the width offset and the
 * favourites. Each menu drawing is read from a frame run after the key press.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;
using static GTA.Control;

namespace AnimationViewer.Tests
{
    public class StartTests
    {
        [Fact]
        public void FirstStartWritesDefaultSettingsAndF12DrawsTheMainMenu() {
            using (var host = new Host("mp_arresting idle")) {
                host.Start();
                AnimViewerSettings settings = Host.StoredSettings();
                // First-start defaults: width offset 200, key F12 and no favourites.
                Assert.Equal(200, settings.MenuWidthOffset);
                Assert.Equal(Keys.F12, settings.MainKey);
                Assert.Empty(settings.Favorites);

                host.Key(Keys.F12);
                string drawn = host.Frame();
                Assert.Contains("=== Animation Viewer | MAIN MENU (width offset 200)", drawn);
                Assert.Contains("> Browse Animations", drawn);
            }
        }

        [Fact]
        public void LaterStartTakesMainKeyWidthOffsetAndFavouritesFromTheSettingsFile() {
            using (var host = new Host("mp_arresting idle")) {
                File.WriteAllText("scripts/AnimViewerSettings.xml", "<AnimViewerSettings><MenuWidthOffset>50</MenuWidthOffset><MainKey>F11</MainKey>"
                    + "<Favorites><string>random@arrests idle_2_hands_up</string></Favorites></AnimViewerSettings>");
                host.Start();
                host.Key(Keys.F12);
                // With F11 as the key, F12 opens nothing and the frame writes nothing.
                Assert.Equal("", host.Frame());

                host.Key(Keys.F11);
                Assert.Contains("=== Animation Viewer | MAIN MENU (width offset 50)", host.Frame());
                Assert.Contains("=== Animation Viewer | CHOOSE BROWSER (width offset 50)", host.Press(FrontendAccept));
                string drawn = host.Press(FrontendDown, FrontendDown, FrontendAccept);
                Assert.Contains("=== Animation Viewer | FAVORITES (width offset 50)", drawn);
                // The favourite is listed although animations.txt holds only mp_arresting idle.
                Assert.Contains("> random@arrests  idle_2_hands_up", drawn);
            }
        }
    }
}
