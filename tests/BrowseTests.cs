/*
 * Checks the animation browser from the player's side. Each test sets up a Host over a temporary
 * animations.txt and opens the main menu. It then presses one control per frame and asserts on the
 * menu text the NativeUI stub printed and the native calls the script-host stub logged in those
 * frames. Typed answers are queued with Host.Type before the press whose frame asks for them,
 * because GetUserInput reads the next queued line. Favourites are checked in the settings file the
 * script wrote, and a second start in the same folder stands for the next session.
 */
using System.Linq;
using Xunit;
using static GTA.Control;

namespace AnimationViewer.Tests
{
    /// <summary>Browse Animations: the whole list, the search results and the favourites.</summary>
    public class BrowseTests
    {
        /// <summary>
        /// Each entry is a dictionary and an animation name split by one space; the tests expect
        /// menus to show two spaces between them, the gap UIMenuItem.Line puts before a right
        /// label, so "mp_arresting idle" appears as "mp_arresting  idle".
        /// </summary>
        private static readonly string[] Animations = { "mp_arresting idle", "random@arrests idle_2_hands_up", "move_m@drunk@verydrunk walk", "random@mugging3 handsup_standing_base" };

        /// <summary>Opens the main menu and the browser chooser.</summary>
        private static Host OpenChooser(params string[] animations) {
            var host = new Host(animations);
            // StartTests expects the main menu to open on Browse Animations, so one FrontendAccept
            // opens the chooser; below, the chooser's items are reached in the order All
            // Animations, Search Animations, Favorites.
            host.OpenMainMenu();
            host.Press(FrontendAccept);
            return host;
        }

        [Fact]
        public void AllAnimationsListsEveryEntryPreviewsTheHighlightedOneAndPlaysTheAcceptedOne() {
            using (var host = OpenChooser(Animations)) {
                // The chooser became visible during the previous frame, so this is the first frame
                // it takes controls; Accept here is on its first item.
                string drawn = host.Press(FrontendAccept);
                Assert.Contains("=== Animation Viewer | BROWSE ANIMATIONS", drawn);
                foreach (string animation in Animations) Assert.Contains(animation.Replace(" ", "  "), drawn);
                // Moving down one entry already plays it, so highlighting previews; Accept on the
                // same entry plays it again.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, random@arrests, idle_2_hands_up,", host.Press(FrontendDown));
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, random@arrests, idle_2_hands_up,", host.Press(FrontendAccept));
            }
        }

        [Fact]
        public void PhoneLeftAndRightJump100EntriesAndStopAtTheFirstAndTheLast() {
            // The stub's menus ignore PhoneLeft and PhoneRight, so these jumps can only come from
            // the script reading Game.IsControlJustPressed.
            using (var host = OpenChooser(Enumerable.Range(0, 150).Select(i => "dict" + i + " name" + i).ToArray())) {
                host.Press(FrontendAccept);
                // Trace: 0 jumps to 100; 100 + 100 would be 200, held at 149; back to 49; then 49
                // − 100 is held at 0.
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, dict100, name100,", host.Press(PhoneRight));
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, dict149, name149,", host.Press(PhoneRight));
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, dict49, name49,", host.Press(PhoneLeft));
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, dict0, name0,", host.Press(PhoneLeft));
            }
        }

        [Fact]
        public void SearchListsMatchesReopensThemAndJumpSearchesAnew() {
            using (var host = OpenChooser(Animations)) {
                // Down moves to Search Animations, and its Accept asks the question that reads
                // "arrest".
                host.Type("arrest");
                string drawn = host.Press(FrontendDown, FrontendAccept);
                Assert.Contains("=== Animation Viewer | SEARCH RESULTS", drawn);
                Assert.Contains("mp_arresting  idle", drawn);
                Assert.Contains("random@arrests  idle_2_hands_up", drawn);
                // "arrest" is part of mp_arresting and random@arrests only.
                Assert.DoesNotContain("move_m@drunk@verydrunk", drawn);

                // Backing out returns to the chooser; Search Animations shows the old results without asking.
                Assert.Contains("=== Animation Viewer | CHOOSE BROWSER", host.Press(FrontendCancel));
                // With no lines queued, any question would read null, so the results must come
                // back without a new query.
                host.Type();
                // The chooser kept its selection on Search Animations while the results were open,
                // so one Accept reopens them.
                Assert.Contains("random@arrests  idle_2_hands_up", host.Press(FrontendAccept));

                host.Type("drunk");
                // Jump, pressed while the results are shown, reads the new query "drunk"; the new
                // list is read from the following frame, highlighted at its first entry.
                host.Press(Jump);
                drawn = host.Frame();
                Assert.Contains("> move_m@drunk@verydrunk  walk", drawn);
                Assert.DoesNotContain("random@arrests", drawn);
            }
        }

        [Fact]
        public void SearchQueryIgnoresCaseKeepsAndWithinOneFieldAndBindsOrLooser() {
            using (var host = OpenChooser(Animations)) {
                // The searches start from All Animations, which this Accept opens.
                host.Press(FrontendAccept);
                string Search(string query) {
                    host.Type(query);
                    host.Press(Jump);
                    return host.Frame();
                }

                // Upper-case "ARREST" still finds the lower-case names.
                string found = Search("ARREST");
                Assert.Contains("mp_arresting  idle", found);
                Assert.Contains("random@arrests  idle_2_hands_up", found);

                // Both words are in the dictionary random@arrests; random@mugging3 has "random"
                // but no "arrests".
                found = Search("random and arrests");
                Assert.Contains("random@arrests  idle_2_hands_up", found);
                Assert.DoesNotContain("random@mugging3", found);

                // "random" is in the dictionary and "hands" in the name: no one field has both.
                found = Search("random and hands");
                // The header shows the results menu opens even with no matches.
                Assert.Contains("=== Animation Viewer | SEARCH RESULTS", found);
                Assert.DoesNotContain("random@", found);

                // Had "or" bound first, this would read (drunk or random) and mugging and keep
                // only random@mugging3; the drunk walk being listed shows it reads drunk, or
                // (random and mugging).
                found = Search("drunk or random and mugging");
                Assert.Contains("move_m@drunk@verydrunk  walk", found);
                Assert.Contains("random@mugging3  handsup_standing_base", found);
                Assert.DoesNotContain("random@arrests", found);
            }
        }

        [Fact]
        public void EnterTogglesFavouritesThatTheFavouritesMenuPreviewsPlaysAndRemoves() {
            using (var host = OpenChooser(Animations)) {
                // Accept opens All Animations, Enter stars entry 0, Down highlights entry 1 and
                // Enter stars it; the file keeps them in the order starred.
                host.Press(FrontendAccept, Enter, FrontendDown, Enter);
                Assert.Equal(new[] { "mp_arresting idle", "random@arrests idle_2_hands_up" }, Host.StoredSettings().Favorites);
                Assert.Contains("* random@arrests  idle_2_hands_up", host.Frame());

                // Cancel returns to the chooser at its first item, and two Downs reach Favorites,
                // which opens at its first entry.
                string drawn = host.Press(FrontendCancel, FrontendDown, FrontendDown, FrontendAccept);
                Assert.Contains("=== Animation Viewer | FAVORITES", drawn);
                Assert.Contains("> mp_arresting  idle", drawn);
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, random@arrests, idle_2_hands_up,", host.Press(FrontendDown));
                Assert.Contains("TASK_PLAY_ANIM(PlayerPed, random@arrests, idle_2_hands_up,", host.Press(FrontendAccept));

                // Enter on the highlighted favourite removes it both from the file and from the
                // list drawn in the next frame.
                host.Press(Enter);
                Assert.Equal(new[] { "mp_arresting idle" }, Host.StoredSettings().Favorites);
                Assert.DoesNotContain("random@arrests", host.Frame());
            }
        }

        [Fact]
        public void FavouritesAreReadBackOnTheNextStartAndEnterOnAStarredEntryRemovesIt() {
            using (var host = OpenChooser(Animations)) {
                host.Press(FrontendAccept, Enter);
                // A new EntryPoint in the same folder, so the star shown next must come from the
                // settings file.
                host.OpenMainMenu();
                Assert.Contains("* mp_arresting  idle", host.Press(FrontendAccept, FrontendAccept));
                // Enter on a starred entry removes it rather than adding it a second time.
                host.Press(Enter);
                Assert.Empty(Host.StoredSettings().Favorites);
            }
        }
    }
}
