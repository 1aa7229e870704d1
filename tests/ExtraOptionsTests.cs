using Xunit;
using static GTA.Control;

namespace AnimationViewer.Tests
{
    public class ExtraOptionsTests
    {
        [Fact]
        public void PlayStartsWithTheStartValuesAndUnparsableEntriesReturnToThem() {
            using (var host = new Host("mp_arresting idle")) {
                host.OpenMainMenu();
                host.Type("extra@dict", "extra_name", "2", "3", "4", "5", "x", "x", "x", "x");
                // Animation Dictionary, Animation Name: the name completes the animation and plays it.
                string played = host.Press(FrontendDown, FrontendAccept, FrontendDown, FrontendAccept);
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, extra@dict, extra_name, 8, 8, -1, 0, 1, False, False, False)", played);

                // Extra Animation Options: Blend In, Blend Out, Duration and Playback Rate take 2, 3, 4, 5.
                host.Press(FrontendDown, FrontendDown, FrontendDown, FrontendAccept);
                played = host.Press(FrontendAccept, FrontendDown, FrontendAccept, FrontendDown, FrontendAccept, FrontendDown, FrontendAccept);
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, extra@dict, extra_name, 2, 3, 4, 0, 5, False, False, False)", played);

                // Each takes "x" from the last up to the first, then back to Play Animation.
                host.Press(FrontendAccept, FrontendUp, FrontendAccept, FrontendUp, FrontendAccept, FrontendUp, FrontendAccept);
                played = host.Press(FrontendCancel, FrontendDown, FrontendAccept);
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, extra@dict, extra_name, 8, 8, -1, 0, 1, False, False, False)", played);
            }
        }
    }
}
