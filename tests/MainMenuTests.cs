/*
 * Drives the main menu, whose items the presses below reach in this order: Browse Animations,
 * Animation Dictionary, Animation Name, Animation Index, Animation Flags, Extra Animation Options,
 * Play Animation and a stop item; Up and Down wrap around these eight. Each test starts a fresh
 * Host with a short animations.txt, queues typed answers with Host.Type before the presses that
 * ask for them, and checks the logged native calls and the drawn menu text.
 */
using Xunit;
using static GTA.Control;

namespace AnimationViewer.Tests
{
    /// <summary>The main menu's own items: typed animation, index slider, flags, play and stop;
    /// and the harmless mistakes the script checks for.</summary>
    public class MainMenuTests
    {
        [Fact]
        public void TypedDictionaryAndNameRequestTheDictionaryThenPlay() {
            using (var host = new Host("mp_arresting idle")) {
                host.OpenMainMenu();
                host.Type("manual@dict", "manual_name");
                // The dictionary alone plays nothing; the name completes the animation.
                Assert.DoesNotContain("TASK_PLAY_ANIM", host.Press(FrontendDown, FrontendAccept, FrontendDown));
                string played = host.Press(FrontendAccept);
                // The first check finds the dictionary unloaded, so it is requested. The stub
                // counts a requested dictionary as loaded, so the second check passes and the
                // animation plays with 8, 8, -1, 0, 1 and three False. StartsWith means these
                // lines precede the menu drawing.
                Assert.StartsWith("HAS_ANIM_DICT_LOADED(manual@dict)\nREQUEST_ANIM_DICT(manual@dict)\nHAS_ANIM_DICT_LOADED(manual@dict)\n"
                    + "TASK_PLAY_ANIM(PlayerPed, manual@dict, manual_name, 8, 8, -1, 0, 1, False, False, False)\n", played);
                // The typed values appear as right labels, and the selection stays on Animation
                // Name.
                Assert.Contains("  Animation Dictionary  manual@dict", played);
                Assert.Contains("> Animation Name  manual_name", played);
            }
        }

        [Fact]
        public void IndexSliderStepsAndTypedIndexPlayTheEntryAtTheIndex() {
            using (var host = new Host("mp_arresting idle", "random@arrests idle_2_hands_up", "move_m@drunk@verydrunk walk")) {
                host.OpenMainMenu();
                // Three Downs reach the Animation Index list item.
                host.Press(FrontendDown, FrontendDown, FrontendDown);
                // Right steps the list from 0 to 1; Left steps by Items.Count − 1, so (1 + 2) % 3
                // = 0. Each step plays the entry at the new index.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, random@arrests, idle_2_hands_up,", host.Press(FrontendRight));
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, mp_arresting, idle,", host.Press(FrontendLeft));
                host.Type("2");
                // Accept on the list item asks for an index; "2" plays the third entry and moves
                // the list to 2.
                string played = host.Press(FrontendAccept);
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, move_m@drunk@verydrunk, walk,", played);
                Assert.Contains("> Animation Index  < 2 >", played);
            }
        }

        [Fact]
        public void CheckedFlagsSetTheirBitsInThePlayCall() {
            using (var host = new Host("mp_arresting idle")) {
                host.OpenMainMenu();
                // Typing index 0 gives Play Animation an animation to replay.
                host.Type("0");
                host.Press(FrontendDown, FrontendDown, FrontendDown, FrontendAccept);
                // Animation Flags: check Loop (0x01) and UpperBodyOnly (0x10), then Play Animation.
                host.Press(FrontendDown, FrontendAccept, FrontendAccept, FrontendDown, FrontendDown, FrontendDown, FrontendDown, FrontendAccept);
                // 0x01 | 0x10 is 17. Cancel returns to the main menu still on Animation Flags, so
                // two Downs reach Play Animation.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, mp_arresting, idle, 8, 8, -1, 17, 1,", host.Press(FrontendCancel, FrontendDown, FrontendDown, FrontendAccept));
                // Uncheck Loop.
                host.Press(FrontendUp, FrontendUp, FrontendAccept, FrontendUp, FrontendUp, FrontendUp, FrontendUp, FrontendAccept);
                // The flags menu reopened on UpperBodyOnly, where it was left, so four Ups reached
                // Loop; with only 0x10 checked the flags are 16.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, mp_arresting, idle, 8, 8, -1, 16, 1,", host.Press(FrontendCancel, FrontendDown, FrontendDown, FrontendAccept));
            }
        }

        [Fact]
        public void PlayReplaysTheCurrentAnimationAndStopClearsEveryTask() {
            using (var host = new Host("mp_arresting idle")) {
                host.OpenMainMenu();
                host.Type("0");
                host.Press(FrontendDown, FrontendDown, FrontendDown, FrontendAccept);
                // Three Downs from Animation Index reach Play Animation; one more Down reaches the
                // stop item, which clears the player's tasks.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, mp_arresting, idle,", host.Press(FrontendDown, FrontendDown, FrontendDown, FrontendAccept));
                Assert.Contains("CLEAR_PED_TASKS_IMMEDIATELY(PlayerPed)", host.Press(FrontendDown, FrontendAccept));
            }
        }

        [Fact]
        public void HarmlessMistakesChangeNothing() {
            using (var host = new Host("mp_arresting idle", "random@arrests idle_2_hands_up")) {
                host.OpenMainMenu();
                // A blank dictionary, then a blank name, clears the field: Play Animation plays nothing.
                host.Type("mp_arresting", "idle", " ", "mp_arresting", " ");
                // Dictionary takes "mp_arresting", Name takes "idle", then Up returns to
                // Dictionary, which takes " ".
                host.Press(FrontendDown, FrontendAccept, FrontendDown, FrontendAccept, FrontendUp, FrontendAccept);
                // Up wraps from Dictionary to Play Animation: 1, 0, 7, 6.
                Assert.DoesNotContain("TASK_PLAY_ANIM", host.Press(FrontendUp, FrontendUp, FrontendUp, FrontendAccept));
                // Down wraps 6, 7, 0, 1; typing the dictionary again plays, which shows the name
                // "idle" was kept.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, mp_arresting, idle,", host.Press(FrontendDown, FrontendDown, FrontendDown, FrontendAccept));
                string drawn = host.Press(FrontendDown, FrontendAccept);
                // A blank name leaves no right label, so the line ends right after the item's
                // text.
                Assert.Contains("> Animation Name\n", drawn);
                Assert.DoesNotContain("TASK_PLAY_ANIM", drawn + host.Press(FrontendDown, FrontendDown, FrontendDown, FrontendDown, FrontendAccept));

                // An unparsable, a negative and a too large index play nothing.
                host.Type("x", "-1", "2");
                // Three Ups from Play Animation reach Animation Index; with two entries, only 0
                // and 1 are valid.
                Assert.DoesNotContain("TASK_PLAY_ANIM", host.Press(FrontendUp, FrontendUp, FrontendUp, FrontendAccept, FrontendAccept, FrontendAccept));

                // A blank search query in Browse Animations opens no results.
                host.Type(" ");
                // Three Ups reach Browse Animations; the chooser opens, Down moves to Search
                // Animations, and Accept reads the blank query.
                Assert.DoesNotContain("SEARCH RESULTS", host.Press(FrontendUp, FrontendUp, FrontendUp, FrontendAccept, FrontendDown, FrontendAccept));
            }
        }
    }
}
