// Stand-in for the NativeUI menu library, written from src/'s calls and not from NativeUI's source.
// Menus follow the controls the script host pressed for a frame, and are drawn as text on standard
// output in place of the game's screen.
using GTA;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;

namespace NativeUI
{
    public delegate void IndexChangedEvent(UIMenu sender, int newIndex);
    public delegate void MenuCloseEvent(UIMenu sender);
    public delegate void ItemActivatedEvent(UIMenu sender, UIMenuItem selectedItem);
    public delegate void ItemListEvent(UIMenuListItem sender, int newIndex);
    public delegate void ItemCheckboxEvent(UIMenuCheckboxItem sender, bool Checked);

    public class MenuPool
    {
        private readonly List<UIMenu> _menus = new List<UIMenu>();
        private string _drawn = "";

        public void Add(UIMenu menu) {
            _menus.Add(menu);
        }

        public List<UIMenu> ToList() {
            return new List<UIMenu>(_menus);
        }

        public void RefreshIndex() {
            foreach (UIMenu menu in _menus) menu.RefreshIndex();
        }

        public void CloseAllMenus() {
            foreach (UIMenu menu in _menus) menu.Visible = false;
        }

        /// <summary>
        /// Runs one frame: each menu that was visible when the frame began takes the pressed
        /// controls, so a menu opened during the frame waits for the next one. Then the visible
        /// menus are drawn if what they show has changed.
        /// </summary>
        public void ProcessMenus() {
            foreach (UIMenu menu in _menus.Where(m => m.Visible).ToList()) {
                if (menu.Visible) menu.ProcessControls();
            }
            string drawn = string.Concat(_menus.Where(m => m.Visible).Select(m => m.Draw()));
            // Text is written only when it differs from the previous frame's and is not empty,
            // whereas NativeUI draws every visible menu again in each frame.
            if (drawn != _drawn && drawn != "") Console.Write(drawn);
            _drawn = drawn;
        }
    }

    public class UIMenu
    {
        private const int ShownItems = 10;
        private readonly string _title;
        private readonly string _subtitle;
        private readonly Dictionary<UIMenuItem, UIMenu> _boundMenus = new Dictionary<UIMenuItem, UIMenu>();
        private readonly List<InstructionalButton> _buttons = new List<InstructionalButton>();
        private UIMenu _parentMenu;
        private int _widthOffset;

        public bool Visible { get; set; }
        public List<UIMenuItem> MenuItems { get; } = new List<UIMenuItem>();
        public int CurrentSelection { get; set; }

        public event IndexChangedEvent OnIndexChange;
        public event MenuCloseEvent OnMenuClose;

        public UIMenu(string title, string subtitle) {
            _title = title;
            _subtitle = subtitle;
        }

        public void AddItem(UIMenuItem item) {
            MenuItems.Add(item);
        }

        public void Clear() {
            MenuItems.Clear();
        }

        public void RefreshIndex() {
            CurrentSelection = 0;
        }

        /// <summary>Accepting the item opens newMenu in place of this one; cancelling in newMenu
        /// comes back here.</summary>
        public void BindMenuToItem(UIMenu newMenu, UIMenuItem item) {
            _boundMenus[item] = newMenu;
            newMenu._parentMenu = this;
        }

        public void AddInstructionalButton(InstructionalButton button) {
            _buttons.Add(button);
        }

        public void SetMenuWidthOffset(int widthOffset) {
            // The offset is only stored and printed in the title line, whereas NativeUI widens the
            // drawn menu by it.
            _widthOffset = widthOffset;
        }

        internal void ProcessControls() {
            int count = MenuItems.Count;
            if (count == 0) return;
            UIMenuItem item = MenuItems[CurrentSelection];
            if (Game.IsControlJustPressed(0, GTA.Control.FrontendUp)) {
                CurrentSelection = (CurrentSelection + count - 1) % count;
                OnIndexChange?.Invoke(this, CurrentSelection);
            } else if (Game.IsControlJustPressed(0, GTA.Control.FrontendDown)) {
                CurrentSelection = (CurrentSelection + 1) % count;
                OnIndexChange?.Invoke(this, CurrentSelection);
            } else if (item is UIMenuListItem list && list.Items.Count > 0 && (Game.IsControlJustPressed(0, GTA.Control.FrontendLeft) || Game.IsControlJustPressed(0, GTA.Control.FrontendRight))) {
                list.Step(Game.IsControlJustPressed(0, GTA.Control.FrontendLeft) ? list.Items.Count - 1 : 1);
            } else if (Game.IsControlJustPressed(0, GTA.Control.FrontendAccept)) {
                if (item is UIMenuCheckboxItem checkbox) {
                    checkbox.Toggle();
                    return;
                }
                item.Activate(this);
                if (_boundMenus.TryGetValue(item, out UIMenu child)) {
                    Visible = false;
                    child.Visible = true;
                }
            } else if (Game.IsControlJustPressed(0, GTA.Control.FrontendCancel)) {
                Visible = false;
                if (_parentMenu != null) _parentMenu.Visible = true;
                else OnMenuClose?.Invoke(this);
            }
        }

        /// <summary>The menu as text: at most ten items around the selection, the selection marked
        /// with '>', then the highlighted item's description and the instructional buttons.</summary>
        internal string Draw() {
            var text = new StringBuilder();
            text.AppendLine("=== " + _title + " | " + _subtitle + " (width offset " + _widthOffset + ")");
            int first = Math.Max(0, Math.Min(CurrentSelection - ShownItems / 2, MenuItems.Count - ShownItems));
            for (int i = first; i < Math.Min(first + ShownItems, MenuItems.Count); i++) {
                text.AppendLine((i == CurrentSelection ? "> " : "  ") + MenuItems[i].Line());
            }
            if (MenuItems.Count > ShownItems) text.AppendLine("  (" + (CurrentSelection + 1) + "/" + MenuItems.Count + ")");
            if (CurrentSelection < MenuItems.Count && !string.IsNullOrEmpty(MenuItems[CurrentSelection].Description)) {
                text.AppendLine("  " + MenuItems[CurrentSelection].Description);
            }
            if (_buttons.Any()) text.AppendLine("  [" + string.Join("] [", _buttons.Select(b => b.Control + ": " + b.Text)) + "]");
            return text.ToString();
        }
    }

    public class UIMenuItem
    {
        /// <summary>
        /// NativeUI's BadgeStyle has many more styles; this stub keeps only None and Star, and
        /// shows Star as a "* " prefix where NativeUI draws a sprite.
        /// </summary>
        public enum BadgeStyle { None, Star }

        private BadgeStyle _leftBadge;

        public string Text { get; }
        public string Description { get; }
        public string RightLabel { get; private set; } = "";

        public event ItemActivatedEvent Activated;

        public UIMenuItem(string text) : this(text, "") { }

        public UIMenuItem(string text, string description) {
            Text = text;
            Description = description;
        }

        public void SetRightLabel(string text) {
            RightLabel = text;
        }

        public void SetLeftBadge(BadgeStyle badge) {
            _leftBadge = badge;
        }

        internal void Activate(UIMenu menu) {
            Activated?.Invoke(menu, this);
        }

        internal virtual string Line() {
            return (_leftBadge == BadgeStyle.Star ? "* " : "") + Text + (RightLabel == "" ? "" : "  " + RightLabel);
        }
    }

    public class UIMenuListItem : UIMenuItem
    {
        public List<object> Items { get; }
        public int Index { get; set; }

        public event ItemListEvent OnListChanged;

        public UIMenuListItem(string text, List<object> items, int index) : base(text) {
            Items = items;
            Index = index;
        }

        internal void Step(int by) {
            Index = (Index + by) % Items.Count;
            OnListChanged?.Invoke(this, Index);
        }

        internal override string Line() {
            return base.Line() + (Items.Count > 0 ? "  < " + Items[Index] + " >" : "");
        }
    }

    public class UIMenuCheckboxItem : UIMenuItem
    {
        public bool Checked { get; set; }

        public event ItemCheckboxEvent CheckboxEvent;

        public UIMenuCheckboxItem(string text, bool check) : base(text) {
            Checked = check;
        }

        internal void Toggle() {
            Checked = !Checked;
            CheckboxEvent?.Invoke(this, Checked);
        }

        internal override string Line() {
            return base.Line() + (Checked ? "  [x]" : "  [ ]");
        }
    }

    public class UIMenuColoredItem : UIMenuItem
    {
        /// <summary>Colours have no place in the text drawing, so they are not kept.</summary>
        public Color HighlightedTextColor { get; set; }

        public UIMenuColoredItem(string text, Color color, Color highlightColor) : base(text) { }
    }

    public class InstructionalButton
    {
        public GTA.Control Control { get; }
        public string Text { get; }

        public InstructionalButton(GTA.Control control, string text) {
            Control = control;
            Text = text;
        }
    }
}
