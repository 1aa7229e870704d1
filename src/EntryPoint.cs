/*
 * Runs a game script that builds a pool of menus for playing animations on the player's character,
 * each animation named by a dictionary and a clip name. Settings come from an XML file read in the
 * constructor, and the animation catalogue from a text file read while the menus are built; both
 * must be ready before the list menus are filled. Each selection path (manual entry, the index
 * list, browsing, search results, favorites) ends by handing a dictionary/name pair to one of the
 * two OnAnimationChange overloads. Those overloads pass the shared blend, duration, flag and rate
 * fields to the native play-animation task. The per-frame tick drives the menus and adds
 * searching, favorite toggling and hundred-item paging on top of them.
 */
using GTA;
using GTA.Native;
using NativeUI;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Serialization;
using System.Text.RegularExpressions;

namespace AnimationViewer
{
    public class EntryPoint : Script
    {
        /// <summary>
        /// Every menu is registered here; the tick processes the pool each frame, and the
        /// width-offset loop at the end of menu building walks over it.
        /// </summary>
        private MenuPool _menuPool;
        private UIMenu _browseMenu;
        private UIMenu _searchMenu;
        private UIMenu _favMenu;
        private UIMenu _flagsMenu;
        private UIMenu _extraMenu;
        /// <summary>
        /// Hub between the main menu and the three list menus; closing the search menu returns
        /// here.
        /// </summary>
        private UIMenu _browserChooser;
        public UIMenu MainMenu;
        private UIMenuItem _animDictItem;
        private UIMenuItem _animNameItem;
        /// <summary>
        /// Last pair picked from the manual items, the index list or an activated list entry. The
        /// parameterless OnAnimationChange plays it, so merely highlighting an entry never changes
        /// it.
        /// </summary>
        private string _currentAnimDict;
        private string _currentAnimName;
        /// <summary>
        /// Bitmask of AnimationFlag values, changed only by the flag checkboxes; ticking Loop
        /// (0x01) and UpperBodyOnly (0x10) gives 17. It takes effect at the next play, not when a
        /// box is ticked.
        /// </summary>
        private int _animationFlags;
        /// <summary>
        /// Set from user input before each rebuild of the search menu, which reads it instead of
        /// taking a parameter.
        /// </summary>
        private string _currentSearchQuery;
        /// <summary>
        /// Filled once from the animations file while menus are built; its positions are the values
        /// of the Animation Index list and match the order of the browse menu.
        /// </summary>
        public List<Tuple<string, string>> AnimationList = new List<Tuple<string, string>>();

        #region Data
        private AnimViewerSettings _settings;
        private float _blendInSpeed = 8.0f;
        private float _blendOutSpeed = 8.0f;
        /// <summary>
        /// Starts at 1, the value an unparsable entry resets it to.
        /// </summary>
        private float _playbackRate = 1.0f;
        /// <summary>
        /// Shown as -1 until a number is entered, and reset to -1 by an unparsable entry.
        /// </summary>
        private int _duration = -1;
        #endregion
        /// <summary>
        /// Settings must load before the menus are built, since building reads the favorites and
        /// the width offset; the tick and key handlers are attached only after the menus exist.
        /// </summary>
        public EntryPoint() {
            _menuPool = new MenuPool();
            _settings = LoadSettings();

            BuildMainMenu();

            Tick += OnTick;
            KeyDown += (sender, e) => {
                if (e.KeyCode == _settings.MainKey) MainMenu.Visible = !MainMenu.Visible;
            };
        }

        /// <summary>
        /// A file that exists but cannot be deserialized throws here, in the constructor; a missing
        /// file is created with defaults. The test takes the platform's separator: Mono maps a
        /// backslash path when it opens a file, not when it tests for one.
        /// </summary>
        AnimViewerSettings LoadSettings() {
            if (File.Exists(Path.Combine("scripts", "AnimViewerSettings.xml"))) {
                var xml = new XmlSerializer(typeof(AnimViewerSettings));
                using(FileStream fs = File.OpenRead("scripts\\AnimViewerSettings.xml")) return (AnimViewerSettings) xml.Deserialize(fs);
            }

            AnimViewerSettings settings = new AnimViewerSettings();
            // Writing the defaults creates the file, so the next load takes the deserialize path.
            SaveSettings(settings);
            return settings;
        }
        void SaveSettings(AnimViewerSettings set) {
            // Truncate empties an existing file so a shorter document leaves none of the old bytes
            // behind; Create is used when there is no file yet.
            using(FileStream fs = new FileStream("scripts\\AnimViewerSettings.xml", File.Exists("scripts\\AnimViewerSettings.xml") ? FileMode.Truncate : FileMode.Create)) {
                var xml = new XmlSerializer(typeof(AnimViewerSettings));
                xml.Serialize(fs, set);
            }
        }

        void LoadAnimationList() {
            // Load file lines
            foreach(string line in File.ReadAllLines("scripts\\animations.txt")) {
                // Split() with no arguments breaks on each single whitespace character, so "dictA
                // clipB extra" gives dictionary "dictA" and name "clipB", with the third token
                // ignored. A line with fewer than two tokens is skipped, and two spaces in a row
                // yield an empty token.
                string[] dictName = line.Split();
                if (dictName.Length >= 2) AnimationList.Add(new Tuple < string, string > (dictName[0], dictName[1]));
            }
        }
        /// <summary>
        /// Creates all menus, wires their handlers and fills the list menus from AnimationList,
        /// which is loaded partway through so the index list and browse items can be sized from it.
        /// Menus join the pool as they are finished, and the final loop gives each pooled menu the
        /// configured width offset.
        /// </summary>
        void BuildMainMenu() {
            MainMenu = new UIMenu("Animation Viewer", "MAIN MENU");
            _browseMenu = new UIMenu("Animation Viewer", "BROWSE ANIMATIONS");
            _searchMenu = new UIMenu("Animation Viewer", "SEARCH RESULTS");
            _favMenu = new UIMenu("Animation Viewer", "FAVORITES");
            _flagsMenu = new UIMenu("Animation Viewer", "ANIMATION FLAGS");
            _extraMenu = new UIMenu("Animation Viewer", "EXTRA ANIMATION OPTIONS");
            _browserChooser = new UIMenu("Animation Viewer", "CHOOSE BROWSER");
            _menuPool.Add(_browserChooser);
            _menuPool.Add(_browseMenu);
            _menuPool.Add(_searchMenu);
            _menuPool.Add(_favMenu);

            // Leaving the search results goes back to the chooser rather than closing everything,
            // so a new search or another browser is one step away.
            _searchMenu.OnMenuClose += (sender) => {
                _browserChooser.Visible = true;
            };
            // These hints only label keys; the actual Jump and Enter handling lives in OnTick.
            _searchMenu.AddInstructionalButton(new InstructionalButton(GTA.Control.Jump, "Search"));
            _searchMenu.AddInstructionalButton(new InstructionalButton(GTA.Control.Enter, "Favorite"));
            _browseMenu.AddInstructionalButton(new InstructionalButton(GTA.Control.Jump, "Search"));
            _browseMenu.AddInstructionalButton(new InstructionalButton(GTA.Control.Enter, "Favorite"));
            _favMenu.AddInstructionalButton(new InstructionalButton(GTA.Control.Enter, "Unfavorite"));

            // Must run before the index list and browse items below, which read AnimationList.
            LoadAnimationList();

            // Browser
            UIMenuItem browserItem = new UIMenuItem("Browse Animations", "Browse and search for animations");
            MainMenu.BindMenuToItem(_browserChooser, browserItem);
            MainMenu.AddItem(browserItem);

            // Manual Selection Of Animation Dictionary And Animation Name
            _animDictItem = new UIMenuItem("Animation Dictionary");
            // Blank input clears the dictionary and returns without playing; any other text is
            // taken as typed and played once a name is also set.
            _animDictItem.Activated += (sender, item) => {
                string input = Game.GetUserInput(50);
                if (string.IsNullOrWhiteSpace(input)) {
                    _currentAnimDict = "";
                    _animDictItem.SetRightLabel("");
                    return;
                }
                _currentAnimDict = input;
                _animDictItem.SetRightLabel(input);
                OnAnimationChange();
            };
            MainMenu.AddItem(_animDictItem);
            _animNameItem = new UIMenuItem("Animation Name");
            // Same rule as the dictionary item: blank input clears the name, and otherwise the
            // pair is played once both halves are present.
            _animNameItem.Activated += (sender, item) => {
                string input = Game.GetUserInput(50);
                if (string.IsNullOrWhiteSpace(input)) {
                    _currentAnimName = "";
                    _animNameItem.SetRightLabel("");
                    return;
                }
                _currentAnimName = input;
                _animNameItem.SetRightLabel(input);
                OnAnimationChange();
            };
            MainMenu.AddItem(_animNameItem);

            // Browse Animation
            {
                // Lists the indexes 0 to Count-1 as boxed ints; with 500 entries the values run
                // from 0 to 499.
                UIMenuListItem browseItem = new UIMenuListItem("Animation Index", Enumerable.Range(0, AnimationList.Count).Cast < object > ().ToList(), 0);
                browseItem.Activated += (sender, item) => {
                    int parsed;
                    // Activation accepts a typed index: with 500 entries, typing 42 jumps to entry
                    // 42 and plays it, while 500, -1 or text that is not a number leaves
                    // everything unchanged.
                    if (!int.TryParse(Game.GetUserInput(40), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)) return;
                    if (parsed < 0 || parsed >= AnimationList.Count) return;
                    browseItem.Index = parsed;
                    _currentAnimDict = AnimationList[parsed].Item1;
                    _currentAnimName = AnimationList[parsed].Item2;
                    _animNameItem.SetRightLabel(_currentAnimName);
                    _animDictItem.SetRightLabel(_currentAnimDict);
                    OnAnimationChange();
                };
                // Scrolling the list plays each entry as it is reached and updates both manual
                // labels to show the current pair.
                browseItem.OnListChanged += (sender, index) => {
                    _currentAnimDict = AnimationList[index].Item1;
                    _currentAnimName = AnimationList[index].Item2;
                    _animNameItem.SetRightLabel(_currentAnimName);
                    _animDictItem.SetRightLabel(_currentAnimDict);
                    OnAnimationChange();
                };
                MainMenu.AddItem(browseItem);
                // Playback Flags Selection
                UIMenuItem flagsItem = new UIMenuItem("Animation Flags");
                MainMenu.BindMenuToItem(_flagsMenu, flagsItem);
                MainMenu.AddItem(flagsItem);
                // Extra Options
                UIMenuItem extraItem = new UIMenuItem("Extra Animation Options");
                MainMenu.BindMenuToItem(_extraMenu, extraItem);
                MainMenu.AddItem(extraItem);
                // Actions
                UIMenuColoredItem playItem = new UIMenuColoredItem("Play Animation", Color.FromArgb(100, Color.Green), Color.FromArgb(100, Color.LimeGreen)) {
                    HighlightedTextColor = Color.White
                };
                // Replays the last chosen pair with the current flags and extra options, which is
                // how a flag change gets applied.
                playItem.Activated += (sender, item) => {
                    OnAnimationChange();
                };
                MainMenu.AddItem(playItem);
                UIMenuColoredItem stopItem = new UIMenuColoredItem("Stop Animation", Color.FromArgb(100, Color.DarkRed), Color.FromArgb(100, Color.Red)) {
                    HighlightedTextColor = Color.White
                };
                stopItem.Activated += (sender, item) => {
                    // Clears every task on the character at once, ending whatever animation is
                    // playing.
                    Game.Player.Character.Task.ClearAllImmediately();
                };
                MainMenu.AddItem(stopItem);
            }
            _menuPool.Add(MainMenu);

            // Animation Flags
            foreach(AnimationFlag eValue in Enum.GetValues(typeof(AnimationFlag))) {
                UIMenuCheckboxItem cbxItem = new UIMenuCheckboxItem(eValue.ToString(), false);
                cbxItem.CheckboxEvent += (sender, @checked) => {
                    if (@checked) {
                        // Each member is one bit, so OR sets it and AND with its complement clears
                        // it without touching the other bits; unticking UpperBodyOnly from 17
                        // leaves 1.
                        _animationFlags |= (int)eValue;
                    } else {
                        _animationFlags &= ~((int)eValue);
                    }
                };
                _flagsMenu.AddItem(cbxItem);
            }
            _menuPool.Add(_flagsMenu);

            // Extra Option Menus
            // Blend In
            {
                UIMenuItem blendInSpeedItem = new UIMenuItem("Blend In Speed");
                // Invariant culture is used both here and when parsing, so the decimal separator
                // is '.' whatever the system locale is.
                blendInSpeedItem.SetRightLabel(_blendInSpeed.ToString(CultureInfo.InvariantCulture));
                blendInSpeedItem.Activated += (sender, item) => {
                    float parsed;
                    // Unparsable input resets the speed to 8 and does not replay; a parsed value
                    // is stored and replayed at once so the change can be seen.
                    if (!float.TryParse(Game.GetUserInput(40), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)) {
                        _blendInSpeed = 8.0f;
                        blendInSpeedItem.SetRightLabel(_blendInSpeed.ToString(CultureInfo.InvariantCulture));
                        return;
                    }
                    _blendInSpeed = parsed;
                    blendInSpeedItem.SetRightLabel(_blendInSpeed.ToString(CultureInfo.InvariantCulture));
                    OnAnimationChange();
                };
                _extraMenu.AddItem(blendInSpeedItem);
            }
            // Blend Out
            {
                UIMenuItem blendOutSpeedItem = new UIMenuItem("Blend Out Speed");
                blendOutSpeedItem.SetRightLabel(_blendOutSpeed.ToString(CultureInfo.InvariantCulture));
                blendOutSpeedItem.Activated += (sender, item) => {
                    float parsed;
                    if (!float.TryParse(Game.GetUserInput(40), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)) {
                        // Resets to the initial 8 shown at start-up.
                        _blendOutSpeed = 8.0f;
                        blendOutSpeedItem.SetRightLabel(_blendOutSpeed.ToString(CultureInfo.InvariantCulture));
                        return;
                    }
                    _blendOutSpeed = parsed;
                    blendOutSpeedItem.SetRightLabel(_blendOutSpeed.ToString(CultureInfo.InvariantCulture));
                    OnAnimationChange();
                };
                _extraMenu.AddItem(blendOutSpeedItem);
            }
            // Duration
            {
                UIMenuItem durationItem = new UIMenuItem("Duration (ms)");
                durationItem.SetRightLabel(_duration.ToString(CultureInfo.InvariantCulture));
                durationItem.Activated += (sender, item) => {
                    int parsed;
                    // Same pattern as the blend speeds: a failed parse resets to -1 without
                    // replaying, and a successful one stores the value and replays.
                    if (!int.TryParse(Game.GetUserInput(40), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)) {
                        _duration = -1;
                        durationItem.SetRightLabel(_duration.ToString(CultureInfo.InvariantCulture));
                        return;
                    }
                    _duration = parsed;
                    durationItem.SetRightLabel(_duration.ToString(CultureInfo.InvariantCulture));
                    OnAnimationChange();
                };
                _extraMenu.AddItem(durationItem);
            }
            // Playback Rate
            {
                UIMenuItem playbackRateItem = new UIMenuItem("Playback Rate");
                playbackRateItem.SetRightLabel(_playbackRate.ToString(CultureInfo.InvariantCulture));
                playbackRateItem.Activated += (sender, item) => {
                    float parsed;
                    // Same pattern again: a failed parse restores 1 without replaying, and a
                    // parsed value is stored and replayed.
                    if (!float.TryParse(Game.GetUserInput(40), NumberStyles.Any, CultureInfo.InvariantCulture, out parsed)) {
                        _playbackRate = 1.0f;
                        playbackRateItem.SetRightLabel(_playbackRate.ToString(CultureInfo.InvariantCulture));
                        return;
                    }
                    _playbackRate = parsed;
                    playbackRateItem.SetRightLabel(_playbackRate.ToString(CultureInfo.InvariantCulture));
                    OnAnimationChange();
                };
                _extraMenu.AddItem(playbackRateItem);
                _menuPool.Add(_extraMenu);
                // Browse Animations
                foreach(var animation in AnimationList) {
                    UIMenuItem item = new UIMenuItem(animation.Item1);
                    item.SetRightLabel(animation.Item2);
                    item.Activated += (sender, it) => {
                        _currentAnimDict = animation.Item1;
                        _currentAnimName = animation.Item2;
                        _animDictItem.SetRightLabel(_currentAnimDict);
                        _animNameItem.SetRightLabel(_currentAnimName);
                        OnAnimationChange();
                    };
                    // Favorites are stored as the dictionary and the name joined by one space, so
                    // that same string is built here to decide which entries get a star.
                    if (_settings.Favorites.Contains(animation.Item1 + " " + animation.Item2)) item.SetLeftBadge(UIMenuItem.BadgeStyle.Star);
                    _browseMenu.AddItem(item);
                }
                // Highlighting an entry previews it through the two-argument overload, which
                // leaves _currentAnimDict and _currentAnimName untouched; only activating an entry
                // makes it the pair that Play Animation replays.
                _browseMenu.OnIndexChange += (sender, index) => {
                    UIMenuItem item = sender.MenuItems[index];
                    OnAnimationChange(item.Text, item.RightLabel);
                };
                _searchMenu.OnIndexChange += (sender, index) => {
                    UIMenuItem item = sender.MenuItems[index];
                    OnAnimationChange(item.Text, item.RightLabel);
                };
                _favMenu.OnIndexChange += (sender, index) => {
                    UIMenuItem item = sender.MenuItems[index];
                    OnAnimationChange(item.Text, item.RightLabel);
                };

                // Browser Options
                // All Animations
                {
                    UIMenuItem listItem = new UIMenuItem("All Animations", "Browse all available animations.");
                    _browserChooser.BindMenuToItem(_browseMenu, listItem);
                    _browserChooser.AddItem(listItem);
                    // Search
                    {
                        UIMenuItem searchItem = new UIMenuItem("Search Animations", "Search all available animations.");
                        searchItem.Activated += (sender, selectedItem) => {
                            // Reopens the last results if there are any; a new query is asked for
                            // only when the search menu is empty, while Jump inside the results
                            // starts a fresh search.
                            if (_searchMenu.MenuItems.Any()) {
                                _searchMenu.Visible = true;
                                _browserChooser.Visible = false;
                            } else {
                                string input = Game.GetUserInput(250);
                                if (string.IsNullOrWhiteSpace(input)) return;
                                _currentSearchQuery = input;
                                // Closing the whole pool first and then showing only the search
                                // menu leaves it as the one visible menu.
                                _menuPool.CloseAllMenus();
                                RebuildSearchMenu();
                                _browserChooser.Visible = false;
                                _searchMenu.Visible = true;
                            }
                        };
                        _browserChooser.AddItem(searchItem);
                    }
                }
                // Favorites
                {
                    UIMenuItem listItem = new UIMenuItem("Favorite Animations", "Browse your favorite animations.");
                    _browserChooser.BindMenuToItem(_favMenu, listItem);
                    _browserChooser.AddItem(listItem);

                    // Fills the favorites menu from settings at start-up; later changes rebuild it
                    // from OnTick.
                    RebuildFavMenu();
                }
            }
            // Runs after every menu has been added to the pool, so each one gets the configured
            // width offset.
            foreach(var menu in _menuPool.ToList()) menu.SetMenuWidthOffset(_settings.MenuWidthOffset);
            _menuPool.RefreshIndex();
        }

        /// <summary>
        /// Recreates the favorites menu from the settings list, splitting each "dict name" string
        /// on whitespace into a dictionary and a clip name. Called after each favorite change, so
        /// the menu mirrors the saved list.
        /// </summary>
        void RebuildFavMenu() {
            _favMenu.Clear();
            foreach(string favorite in _settings.Favorites) {
                Tuple<string, string> tuple = new Tuple < string, string > (favorite.Split() [0], favorite.Split() [1]);
                UIMenuItem item = new UIMenuItem(tuple.Item1);
                item.SetRightLabel(tuple.Item2);
                item.Activated += (sender, it) => {
                    _currentAnimDict = tuple.Item1;
                    _currentAnimName = tuple.Item2;
                    _animDictItem.SetRightLabel(_currentAnimDict);
                    _animNameItem.SetRightLabel(_currentAnimName);
                    OnAnimationChange();
                };
                _favMenu.AddItem(item);
            }
            _favMenu.RefreshIndex();
        }

        /// <summary>
        /// Clears the search menu and refills it, in list order, with each AnimationList entry
        /// whose dictionary or clip name matches _currentSearchQuery. The two fields are tested
        /// separately, so both terms of an "and" query must be found within the same field.
        /// </summary>
        void RebuildSearchMenu() {
            _searchMenu.Clear();
            foreach(var animation in AnimationList) {
                if (!ApplySearchQuery(_currentSearchQuery, animation.Item1) && !ApplySearchQuery(_currentSearchQuery, animation.Item2)) continue;

                UIMenuItem item = new UIMenuItem(animation.Item1);
                item.SetRightLabel(animation.Item2);
                item.Activated += (sender, it) => {
                    _currentAnimDict = animation.Item1;
                    _currentAnimName = animation.Item2;
                    _animDictItem.SetRightLabel(_currentAnimDict);
                    _animNameItem.SetRightLabel(_currentAnimName);
                    OnAnimationChange();
                };
                if (_settings.Favorites.Contains(animation.Item1 + " " + animation.Item2)) item.SetLeftBadge(UIMenuItem.BadgeStyle.Star);
                _searchMenu.AddItem(item);
            }
            _searchMenu.RefreshIndex();
        }

        /// <summary>
        /// Case-insensitive substring match with two operators. " or " is split first, so it binds
        /// more loosely than " and ": "walk and male or idle" becomes "walk and male" OR "idle",
        /// and the first part needs both "walk" and "male" in the field. Each part is matched by a
        /// recursive call; a query with neither operator is one substring test.
        /// </summary>
        bool ApplySearchQuery(string searchQuery, string field) {
            string queryRaw = searchQuery.ToLower();
            if (queryRaw.Contains(" or ")) return Regex.Split(queryRaw, @"\s+or\s+").Aggregate(false, (current, query) => current || ApplySearchQuery(query, field));
            if (queryRaw.Contains(" and ")) return Regex.Split(queryRaw, @"\s+and\s+").Aggregate(true, (current, query) => current && ApplySearchQuery(query, field));
            return field.ToLower().Contains(queryRaw);
        }
        /// <summary>
        /// Plays a given pair without storing it, for previews; returns silently if either half is
        /// blank.
        /// </summary>
        void OnAnimationChange(string animDict, string animName) {
            if (string.IsNullOrWhiteSpace(animDict) || string.IsNullOrWhiteSpace(animName)) return;
            Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, LoadDict(animDict), animName, _blendInSpeed, _blendOutSpeed, _duration, _animationFlags, _playbackRate, false, false, false);
        }
        /// <summary>
        /// Plays the stored current pair, and does nothing until both the dictionary and the name
        /// are set.
        /// </summary>
        void OnAnimationChange() {
            if (string.IsNullOrWhiteSpace(_currentAnimDict) || string.IsNullOrWhiteSpace(_currentAnimName)) return;
            Function.Call(Hash.TASK_PLAY_ANIM, Game.Player.Character, LoadDict(_currentAnimDict), _currentAnimName, _blendInSpeed, _blendOutSpeed, _duration, _animationFlags, _playbackRate, false, false, false);
        }

        /// <summary>
        /// Requests the dictionary and yields once per try, until the game reports it loaded or 20
        /// tries have passed. It then returns the same name, so the call can sit inline as the play
        /// call's argument; the name is returned whether or not loading finished.
        /// </summary>
        public static string LoadDict(string dict) {
            for (var i = 0; i < 20 && !Function.Call < bool > (Hash.HAS_ANIM_DICT_LOADED, dict); i++) {
                Function.Call(Hash.REQUEST_ANIM_DICT, dict);
                Script.Yield();
            }
            return dict;
        }
        /// <summary>
        /// Per-frame handler: the pool first processes menu drawing and input, then this adds Jump
        /// to search, Enter to toggle favorites and the phone left/right controls to jump 100
        /// entries in the browse and search lists.
        /// </summary>
        void OnTick(object sender, EventArgs e) {
            _menuPool.ProcessMenus();

            if (_browseMenu.Visible || _searchMenu.Visible) {
                if (Game.IsControlJustPressed(0, GTA.Control.Jump)) {
                    string input = Game.GetUserInput(250);
                    // Blank input returns from the whole tick, so the favorite and paging checks
                    // are skipped for this frame.
                    if (string.IsNullOrWhiteSpace(input)) return;
                    _currentSearchQuery = input;
                    _menuPool.CloseAllMenus();
                    RebuildSearchMenu();
                    _searchMenu.Visible = true;
                }
            }

            // Enter toggles the highlighted entry in browse or search, but in favorites it can
            // only remove. The favorites branch leaves adjustingMenu null, so the toggle block
            // below does not run as well.
            if (Game.IsControlJustPressed(0, GTA.Control.Enter)) {
                UIMenu adjustingMenu = null;
                if (_browseMenu.Visible) adjustingMenu = _browseMenu;
                else if (_searchMenu.Visible) adjustingMenu = _searchMenu;
                else if (_favMenu.Visible && _favMenu.MenuItems.Count > 0) {
                    UIMenuItem favItem = _favMenu.MenuItems[_favMenu.CurrentSelection];
                    // The favorite key is rebuilt from the item's text and right label, matching
                    // the way favorites are stored.
                    string favorite = favItem.Text + " " + favItem.RightLabel;
                    if (_settings.Favorites.Contains(favorite)) {
                        _settings.Favorites.Remove(favorite);
                        favItem.SetLeftBadge(UIMenuItem.BadgeStyle.None);
                    }
                    // Each change rebuilds the favorites menu and writes the settings at once, so
                    // the XML file follows every edit.
                    RebuildFavMenu();
                    SaveSettings(_settings);
                }

                if (adjustingMenu != null && adjustingMenu.MenuItems.Count > 0) {
                    UIMenuItem item = adjustingMenu.MenuItems[adjustingMenu.CurrentSelection];
                    string favorite = item.Text + " " + item.RightLabel;
                    if (_settings.Favorites.Contains(favorite)) {
                        _settings.Favorites.Remove(favorite);
                        item.SetLeftBadge(UIMenuItem.BadgeStyle.None);
                    } else {
                        _settings.Favorites.Add(favorite);
                        item.SetLeftBadge(UIMenuItem.BadgeStyle.Star);
                    }
                    RebuildFavMenu();
                    SaveSettings(_settings);
                }
            }

            // Browse Controls
            if (_browseMenu.Visible) {
                if (Game.IsControlJustPressed(0, GTA.Control.PhoneLeft)) {
                    // Steps back 100 entries, stopping at the first: selection 150 goes to 50,
                    // while any selection of 100 or less goes to 0. Each jump previews the entry
                    // it lands on.
                    if (_browseMenu.CurrentSelection <= 100) {
                        _browseMenu.CurrentSelection = 0;
                        UIMenuItem item = _browseMenu.MenuItems[_browseMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    } else {
                        _browseMenu.CurrentSelection -= 100;
                        UIMenuItem item = _browseMenu.MenuItems[_browseMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    }
                } else if (Game.IsControlJustPressed(0, GTA.Control.PhoneRight)) {
                    // Steps forward 100, stopping at the last: with 250 items the threshold is
                    // 149, so 149 jumps to 249 and 148 goes to 248. With 101 items or fewer, every
                    // press lands on the last entry.
                    if (_browseMenu.CurrentSelection >= _browseMenu.MenuItems.Count - 101) {
                        _browseMenu.CurrentSelection = _browseMenu.MenuItems.Count - 1;
                        UIMenuItem item = _browseMenu.MenuItems[_browseMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    } else {
                        _browseMenu.CurrentSelection += 100;
                        UIMenuItem item = _browseMenu.MenuItems[_browseMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    }
                }
            }
            // Same paging as the browse menu, guarded by a non-empty check because search results
            // can be empty.
            if (_searchMenu.Visible && _searchMenu.MenuItems.Count > 0) {
                if (Game.IsControlJustPressed(0, GTA.Control.PhoneLeft)) {
                    if (_searchMenu.CurrentSelection <= 100) {
                        _searchMenu.CurrentSelection = 0;
                        UIMenuItem item = _searchMenu.MenuItems[_searchMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    } else {
                        _searchMenu.CurrentSelection -= 100;
                        UIMenuItem item = _searchMenu.MenuItems[_searchMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    }
                } else if (Game.IsControlJustPressed(0, GTA.Control.PhoneRight)) {
                    if (_searchMenu.CurrentSelection >= _searchMenu.MenuItems.Count - 101) {
                        _searchMenu.CurrentSelection = _searchMenu.MenuItems.Count - 1;
                        UIMenuItem item = _searchMenu.MenuItems[_searchMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    } else {
                        _searchMenu.CurrentSelection += 100;
                        UIMenuItem item = _searchMenu.MenuItems[_searchMenu.CurrentSelection];
                        OnAnimationChange(item.Text, item.RightLabel);
                    }
                }
            }
        }
    }
    /// <summary>
    /// Each member is a single bit so members can be combined. The flags menu builds one checkbox
    /// per member from Enum.GetValues, and the checkbox handler casts each member to int for the
    /// bitmask.
    /// </summary>
    [Flags]
    public enum AnimationFlag {
        Loop = 0x01,
        StayInEndFrame = 0x02,
        Unknown4 = 0x04,
        Unknown8 = 0x08,
        UpperBodyOnly = 0x10,
        SecondaryTask = 0x20,
        Unknown64 = 0x40,
        Idle = 0x80,
        Unknown256 = 0x100,
        NoSound1 = 0x200,
        NoSound2 = 0x400,
        NoSound3 = 0x800,
        Unknown4096 = 0x1000,
        Unknown8192 = 0x2000,
        Unknown16384 = 0x4000,
        Unknown32768 = 0x8000,
        Unknown65536 = 0x10000,
        Unknown131072 = 0x20000,
        Unknown262144 = 0x40000,
        DisableRootMotion = 0x80000,
        Unknown1048576 = 0x100000,
        Unknown2097152 = 0x200000,
        RagdollOnCollision = 0x400000,
        Unknown8388608 = 0x800000,
        Unknown16777216 = 0x1000000,
        Unknown33554432 = 0x2000000,
        Unknown67108864 = 0x4000000,
        Unknown134217728 = 0x8000000,
        Unknown268435456 = 0x10000000,
        Unknown536870912 = 0x20000000,
        Unknown1073741824 = 0x40000000,
        /// <summary>
        /// 0x80000000 is outside int's range, so the unchecked cast stores it as the negative int
        /// with only the top bit set; OR-ing it into _animationFlags sets that bit.
        /// </summary>
        Unknown2147483648 = unchecked((int)0x80000000)
    }
}
