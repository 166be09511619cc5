// Stand-in for the teach-pendant framework (DRAVEVIO.Robotics.Tps.Windows.Forms), written from
// the callers in src/: the command bar at the bottom of a view and its menu.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The 44-pixel bar at the bottom of a view. Each top-level item of <c>Menu</c> is a button,
    /// left-aligned in order, or on the right side when it is <c>DockToRight</c>. A button whose
    /// item has sub-items opens them as a pop-up above it; otherwise it raises the item's Click.
    /// </summary>
    public class CommandBar : Control
    {
        private const int ButtonWidth = 120;
        private const int ButtonGap = 2;
        private const int ButtonMargin = 3;

        private readonly List<System.Windows.Forms.Button> _buttons = new List<System.Windows.Forms.Button>();
        private readonly ContextMenuStrip _popup;
        private MainMenu _menu;

        public CommandBar()
        {
            BackColor = Color.Gray;
            _popup = new ContextMenuStrip();
            _popup.Font = TpsFont.Font10;
        }

        public MainMenu Menu
        {
            get
            {
                return _menu;
            }
            set
            {
                if (_menu == value)
                {
                    return;
                }
                if (_menu != null)
                {
                    _menu.Changed -= new EventHandler(Menu_Changed);
                }
                _menu = value;
                if (_menu != null)
                {
                    _menu.Changed += new EventHandler(Menu_Changed);
                }
                RefreshButtons();
            }
        }

        protected override Size DefaultSize
        {
            get { return new Size(640, 44); }
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            LayoutButtons();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (_menu != null)
                {
                    _menu.Changed -= new EventHandler(Menu_Changed);
                }
                ClearPopup();
                _popup.Dispose();
            }
            base.Dispose(disposing);
        }

        private void Menu_Changed(object sender, EventArgs e)
        {
            RefreshButtons();
        }

        /// <summary>
        /// Makes one button per top-level item (rebuilt only when the items themselves changed)
        /// and shows each item's current text and enabled state.
        /// </summary>
        private void RefreshButtons()
        {
            List<MenuItem> items = new List<MenuItem>();
            if (_menu != null)
            {
                foreach (MenuItem item in _menu.MenuItems)
                {
                    items.Add(item);
                }
            }

            bool same = items.Count == _buttons.Count;
            for (int i = 0; same && i < items.Count; i++)
            {
                same = _buttons[i].Tag == items[i];
            }

            if (!same)
            {
                foreach (System.Windows.Forms.Button old in _buttons)
                {
                    Controls.Remove(old);
                    old.Dispose();
                }
                _buttons.Clear();

                foreach (MenuItem item in items)
                {
                    System.Windows.Forms.Button button = new System.Windows.Forms.Button();
                    button.Tag = item;
                    button.Font = TpsFont.Font10;
                    button.BackColor = SystemColors.Control;
                    button.TabStop = false;
                    button.Click += new EventHandler(Button_Click);
                    _buttons.Add(button);
                    Controls.Add(button);
                }
            }

            foreach (System.Windows.Forms.Button button in _buttons)
            {
                MenuItem item = (MenuItem)button.Tag;
                button.Text = item.Text;
                button.Enabled = item.Enabled;
            }
            LayoutButtons();
        }

        private void LayoutButtons()
        {
            int height = Math.Max(0, ClientSize.Height - 2 * ButtonMargin);
            int rightCount = 0;
            foreach (System.Windows.Forms.Button button in _buttons)
            {
                if (((MenuItem)button.Tag).DockToRight)
                {
                    rightCount++;
                }
            }

            int left = ButtonMargin;
            int right = ClientSize.Width - ButtonMargin - rightCount * (ButtonWidth + ButtonGap) + ButtonGap;
            foreach (System.Windows.Forms.Button button in _buttons)
            {
                if (((MenuItem)button.Tag).DockToRight)
                {
                    button.Bounds = new Rectangle(right, ButtonMargin, ButtonWidth, height);
                    right += ButtonWidth + ButtonGap;
                }
                else
                {
                    button.Bounds = new Rectangle(left, ButtonMargin, ButtonWidth, height);
                    left += ButtonWidth + ButtonGap;
                }
            }
        }

        private void Button_Click(object sender, EventArgs e)
        {
            System.Windows.Forms.Button button = (System.Windows.Forms.Button)sender;
            MenuItem item = (MenuItem)button.Tag;
            if (item.MenuItems.Count > 0)
            {
                ShowPopup(button, item);
            }
            else
            {
                item.PerformClick();
            }
        }

        private void ShowPopup(System.Windows.Forms.Button button, MenuItem item)
        {
            ClearPopup();
            AddPopupItems(_popup.Items, item.MenuItems);
            _popup.Show(button, new Point(0, -_popup.PreferredSize.Height));
        }

        private void ClearPopup()
        {
            List<ToolStripItem> old = new List<ToolStripItem>();
            foreach (ToolStripItem popupItem in _popup.Items)
            {
                old.Add(popupItem);
            }
            _popup.Items.Clear();
            foreach (ToolStripItem popupItem in old)
            {
                popupItem.Dispose();
            }
        }

        private static void AddPopupItems(ToolStripItemCollection target, MenuItemCollection source)
        {
            foreach (MenuItem subItem in source)
            {
                if (subItem.Text == "-")
                {
                    target.Add(new ToolStripSeparator());
                    continue;
                }

                ToolStripMenuItem popupItem = new ToolStripMenuItem(subItem.Text);
                popupItem.Enabled = subItem.Enabled;
                if (subItem.MenuItems.Count > 0)
                {
                    AddPopupItems(popupItem.DropDownItems, subItem.MenuItems);
                }
                else
                {
                    MenuItem clicked = subItem;
                    popupItem.Click += delegate { clicked.PerformClick(); };
                }
                target.Add(popupItem);
            }
        }
    }

    /// <summary>
    /// The menu of a <see cref="CommandBar"/>.
    /// </summary>
    public class MainMenu
    {
        private readonly MenuItemCollection _menuItems;

        public MainMenu()
        {
            _menuItems = new MenuItemCollection(new EventHandler(Items_Changed));
        }

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>
        /// Raised when an item is added or removed, or an item (at any depth) changes.
        /// </summary>
        internal event EventHandler Changed;

        private void Items_Changed(object sender, EventArgs e)
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// An item of a <see cref="MainMenu"/> or of another item; the text "-" makes a separator.
    /// </summary>
    public class MenuItem
    {
        private readonly MenuItemCollection _menuItems;
        private string _text;
        private bool _enabled = true;
        private bool _dockToRight;

        public MenuItem(string text)
        {
            _text = text;
            _menuItems = new MenuItemCollection(new EventHandler(Items_Changed));
        }

        public event EventHandler Click;

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value;
                OnChanged();
            }
        }

        public bool Enabled
        {
            get
            {
                return _enabled;
            }
            set
            {
                _enabled = value;
                OnChanged();
            }
        }

        public bool DockToRight
        {
            get
            {
                return _dockToRight;
            }
            set
            {
                _dockToRight = value;
                OnChanged();
            }
        }

        public MenuItemCollection MenuItems
        {
            get { return _menuItems; }
        }

        /// <summary>
        /// Raises <c>Click</c> (whether the item is enabled or not).
        /// </summary>
        public void PerformClick()
        {
            EventHandler handler = Click;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Raised when the text, enabled state or docking changes, or a sub-item is added,
        /// removed or changed.
        /// </summary>
        internal event EventHandler Changed;

        private void Items_Changed(object sender, EventArgs e)
        {
            OnChanged();
        }

        private void OnChanged()
        {
            EventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, EventArgs.Empty);
            }
        }
    }

    /// <summary>
    /// The items of a <see cref="MainMenu"/> or a <see cref="MenuItem"/>. Adding an item that is
    /// already there moves it to the end; removing one that is not there does nothing.
    /// </summary>
    public class MenuItemCollection : IEnumerable
    {
        private readonly List<MenuItem> _list = new List<MenuItem>();
        private readonly EventHandler _changed;

        internal MenuItemCollection(EventHandler changed)
        {
            _changed = changed;
        }

        public int Count
        {
            get { return _list.Count; }
        }

        public MenuItem this[int index]
        {
            get { return _list[index]; }
        }

        public int Add(MenuItem item)
        {
            if (item == null)
            {
                throw new ArgumentNullException("item");
            }
            if (_list.Remove(item))
            {
                item.Changed -= _changed;
            }
            _list.Add(item);
            item.Changed += _changed;
            _changed(this, EventArgs.Empty);
            return _list.Count - 1;
        }

        public void Remove(MenuItem item)
        {
            if (item != null && _list.Remove(item))
            {
                item.Changed -= _changed;
                _changed(this, EventArgs.Empty);
            }
        }

        public bool Contains(MenuItem item)
        {
            return _list.Contains(item);
        }

        public IEnumerator GetEnumerator()
        {
            return _list.GetEnumerator();
        }
    }
}
