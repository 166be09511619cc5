// Stand-in for the teach-pendant framework (DRAVEVIO.Robotics.Tps.Windows.Forms), written from
// the callers in src/: the pendant's touch list, its items and their sub-items.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace DRAVEVIO.Robotics.Tps.Windows.Forms
{
    /// <summary>
    /// The pendant's touch list, drawn by itself: rows 32 pixels high, in Details view below a
    /// 26-pixel column header. A tap on a row selects it and raises <c>ItemActivate</c>. When the
    /// rows do not fit, a strip of two scroll buttons at the bottom moves <c>TopItem</c> by a page;
    /// the mouse wheel moves it by rows.
    /// </summary>
    public class ListView : Control
    {
        private const int RowHeight = 32;
        private const int HeaderHeight = 26;
        private const int ScrollStripHeight = 32;

        private static readonly Color SelectionColor = Color.FromArgb(190, 215, 245);
        private static readonly Color HeaderColor = Color.FromArgb(230, 230, 230);
        private static readonly Color LineColor = Color.FromArgb(225, 225, 225);

        private readonly ListViewItemCollection _items;
        private readonly ColumnHeaderCollection _columns;
        private readonly System.Windows.Forms.Button _scrollUpButton;
        private readonly System.Windows.Forms.Button _scrollDownButton;
        private View _view;
        private bool _showSelection;
        private bool _selectionEnabledOverScrollbuttons;
        private ListViewItem _selectedItem;
        private int _topIndex;

        public ListView()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint
                | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = Color.White;
            ForeColor = Color.Black;
            Font = TpsFont.Font10;

            _view = View.List;
            _items = new ListViewItemCollection(this);
            _columns = new ColumnHeaderCollection(this);

            _scrollUpButton = CreateScrollButton("\u25B2");
            _scrollUpButton.Click += new EventHandler(ScrollUpButton_Click);
            _scrollDownButton = CreateScrollButton("\u25BC");
            _scrollDownButton.Click += new EventHandler(ScrollDownButton_Click);
            Controls.Add(_scrollUpButton);
            Controls.Add(_scrollDownButton);
            UpdateScrollButtons();
        }

        /// <summary>
        /// Raised when a row is tapped (after it has been selected).
        /// </summary>
        public event EventHandler ItemActivate;

        public View View
        {
            get
            {
                return _view;
            }
            set
            {
                _view = value;
                OnLayoutChanged();
            }
        }

        public bool ShowSelection
        {
            get
            {
                return _showSelection;
            }
            set
            {
                _showSelection = value;
                Invalidate();
            }
        }

        public bool SelectionEnabledOverScrollbuttons
        {
            get { return _selectionEnabledOverScrollbuttons; }
            set { _selectionEnabledOverScrollbuttons = value; }
        }

        public ColumnHeaderCollection Columns
        {
            get { return _columns; }
        }

        public ListViewItemCollection Items
        {
            get { return _items; }
        }

        /// <summary>
        /// The index of the selected item, -1 when none. Setting a value outside the list
        /// clears the selection.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return _selectedItem == null ? -1 : _items.IndexOf(_selectedItem);
            }
            set
            {
                if (value >= 0 && value < _items.Count)
                {
                    _selectedItem = _items[value];
                }
                else
                {
                    _selectedItem = null;
                }
                Invalidate();
            }
        }

        public ListViewItem SelectedItem
        {
            get { return _selectedItem; }
        }

        /// <summary>
        /// The first visible item; null only when the list is empty.
        /// </summary>
        public ListViewItem TopItem
        {
            get
            {
                if (_items.Count == 0)
                {
                    return null;
                }
                return _items[Math.Min(_topIndex, _items.Count - 1)];
            }
        }

        protected virtual void OnItemActivate(EventArgs e)
        {
            EventHandler handler = ItemActivate;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            Graphics g = e.Graphics;
            int width = ClientSize.Width;

            if (_view == View.Details)
            {
                DrawHeader(g, width);
            }

            int rowsTop = RowsTop;
            int rowsBottom = RowsBottom;
            GraphicsState state = g.Save();
            g.SetClip(new Rectangle(0, rowsTop, width, Math.Max(0, rowsBottom - rowsTop)), CombineMode.Intersect);
            int y = rowsTop;
            for (int i = _topIndex; i < _items.Count && y < rowsBottom; i++)
            {
                DrawRow(g, _items[i], new Rectangle(0, y, width, RowHeight));
                y += RowHeight;
            }
            g.Restore(state);

            using (Pen pen = new Pen(Color.DarkGray))
            {
                g.DrawRectangle(pen, 0, 0, width - 1, ClientSize.Height - 1);
            }

            base.OnPaint(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (e.Button != MouseButtons.Left || e.Y < RowsTop || e.Y >= RowsBottom)
            {
                return;
            }

            int index = _topIndex + (e.Y - RowsTop) / RowHeight;
            if (index < 0 || index >= _items.Count)
            {
                return;
            }

            Focus();
            _selectedItem = _items[index];
            Invalidate();
            OnItemActivate(EventArgs.Empty);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            int notches = e.Delta / 120;
            if (notches == 0)
            {
                notches = Math.Sign(e.Delta);
            }
            SetTopIndex(_topIndex - notches);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            OnLayoutChanged();
        }

        /// <summary>
        /// Called by the item collection after every change.
        /// </summary>
        internal void OnItemsChanged()
        {
            if (_selectedItem != null && _selectedItem.Owner != this)
            {
                _selectedItem = null;
            }
            OnLayoutChanged();
        }

        private int RowsTop
        {
            get { return _view == View.Details ? HeaderHeight : 0; }
        }

        private bool Overflows
        {
            get { return _items.Count * RowHeight > ClientSize.Height - RowsTop; }
        }

        private int RowsBottom
        {
            get { return Overflows ? ClientSize.Height - ScrollStripHeight : ClientSize.Height; }
        }

        private int VisibleRowCount
        {
            get { return Math.Max(1, (RowsBottom - RowsTop) / RowHeight); }
        }

        private int MaxTopIndex
        {
            get { return Math.Max(0, _items.Count - VisibleRowCount); }
        }

        private void OnLayoutChanged()
        {
            if (_topIndex > MaxTopIndex)
            {
                _topIndex = MaxTopIndex;
            }
            UpdateScrollButtons();
            Invalidate();
        }

        private void SetTopIndex(int index)
        {
            index = Math.Max(0, Math.Min(index, MaxTopIndex));
            if (index != _topIndex)
            {
                _topIndex = index;
                UpdateScrollButtons();
                Invalidate();
            }
        }

        private System.Windows.Forms.Button CreateScrollButton(string text)
        {
            System.Windows.Forms.Button button = new System.Windows.Forms.Button();
            button.Text = text;
            button.BackColor = SystemColors.Control;
            button.TabStop = false;
            button.Visible = false;
            return button;
        }

        private void UpdateScrollButtons()
        {
            int width = ClientSize.Width;
            int half = width / 2;
            int top = ClientSize.Height - ScrollStripHeight;
            bool show = _items.Count > 0 && Overflows;

            _scrollUpButton.Bounds = new Rectangle(0, top, half, ScrollStripHeight);
            _scrollDownButton.Bounds = new Rectangle(half, top, width - half, ScrollStripHeight);
            // An arrow that cannot scroll is hidden, not greyed: a tap there lands in the strip, which selects nothing
            _scrollUpButton.Visible = show && _topIndex > 0;
            _scrollDownButton.Visible = show && _topIndex < MaxTopIndex;
        }

        private void ScrollUpButton_Click(object sender, EventArgs e)
        {
            SetTopIndex(_topIndex - VisibleRowCount);
        }

        private void ScrollDownButton_Click(object sender, EventArgs e)
        {
            SetTopIndex(_topIndex + VisibleRowCount);
        }

        private void DrawHeader(Graphics g, int width)
        {
            Rectangle header = new Rectangle(0, 0, width, HeaderHeight);
            using (SolidBrush brush = new SolidBrush(HeaderColor))
            {
                g.FillRectangle(brush, header);
            }
            using (Pen pen = new Pen(Color.Gray))
            {
                g.DrawLine(pen, 0, HeaderHeight - 1, width, HeaderHeight - 1);
            }

            int x = 0;
            using (SolidBrush textBrush = new SolidBrush(ForeColor))
            {
                foreach (ColumnHeader column in _columns)
                {
                    DrawCell(g, column.Text, textBrush, new Rectangle(x, 0, column.Width, HeaderHeight), column.TextAlign);
                    x += column.Width;
                }
            }
        }

        private void DrawRow(Graphics g, ListViewItem item, Rectangle bounds)
        {
            if (_showSelection && item == _selectedItem)
            {
                using (SolidBrush brush = new SolidBrush(SelectionColor))
                {
                    g.FillRectangle(brush, bounds);
                }
            }
            using (Pen pen = new Pen(LineColor))
            {
                g.DrawLine(pen, bounds.Left, bounds.Bottom - 1, bounds.Right, bounds.Bottom - 1);
            }

            if (_view != View.Details || _columns.Count == 0)
            {
                ListViewSubItem own = item.SubItems[0];
                using (SolidBrush brush = new SolidBrush(own.ForeColor))
                {
                    DrawCell(g, own.Text, brush, bounds, HorizontalAlignment.Left);
                }
                return;
            }

            int x = bounds.Left;
            for (int c = 0; c < _columns.Count && c < item.SubItems.Count; c++)
            {
                ColumnHeader column = _columns[c];
                ListViewSubItem subItem = item.SubItems[c];
                using (SolidBrush brush = new SolidBrush(subItem.ForeColor))
                {
                    DrawCell(g, subItem.Text, brush, new Rectangle(x, bounds.Top, column.Width, bounds.Height), column.TextAlign);
                }
                x += column.Width;
            }
        }

        private void DrawCell(Graphics g, string text, Brush brush, Rectangle cell, HorizontalAlignment alignment)
        {
            if (string.IsNullOrEmpty(text) || cell.Width <= 8)
            {
                return;
            }
            using (StringFormat format = new StringFormat(StringFormatFlags.NoWrap))
            {
                format.LineAlignment = StringAlignment.Center;
                format.Trimming = StringTrimming.EllipsisCharacter;
                if (alignment == HorizontalAlignment.Center)
                {
                    format.Alignment = StringAlignment.Center;
                }
                else if (alignment == HorizontalAlignment.Right)
                {
                    format.Alignment = StringAlignment.Far;
                }
                else
                {
                    format.Alignment = StringAlignment.Near;
                }
                RectangleF area = new RectangleF(cell.Left + 4, cell.Top, cell.Width - 8, cell.Height);
                g.DrawString(text, Font, brush, area, format);
            }
        }

        /// <summary>
        /// The items of a <see cref="ListView"/>. Removing an item that is not in the list does nothing.
        /// </summary>
        public class ListViewItemCollection : IEnumerable
        {
            private readonly ListView _owner;
            private readonly List<ListViewItem> _list = new List<ListViewItem>();

            internal ListViewItemCollection(ListView owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public ListViewItem this[int index]
            {
                get { return _list[index]; }
            }

            public ListViewItem Add(ListViewItem item)
            {
                return Insert(_list.Count, item);
            }

            public ListViewItem Insert(int index, ListViewItem item)
            {
                if (item == null)
                {
                    throw new ArgumentNullException("item");
                }
                if (item.Owner != null)
                {
                    throw new ArgumentException("The item is already in a list; remove it from there first.", "item");
                }
                _list.Insert(index, item);
                item.Owner = _owner;
                _owner.OnItemsChanged();
                return item;
            }

            public void Remove(ListViewItem item)
            {
                if (item == null || item.Owner != _owner)
                {
                    return;
                }
                int index = _list.IndexOf(item);
                if (index >= 0)
                {
                    RemoveAt(index);
                }
            }

            public void RemoveAt(int index)
            {
                ListViewItem item = _list[index];
                _list.RemoveAt(index);
                item.Owner = null;
                _owner.OnItemsChanged();
            }

            public void Clear()
            {
                foreach (ListViewItem item in _list)
                {
                    item.Owner = null;
                }
                _list.Clear();
                _owner.OnItemsChanged();
            }

            public int IndexOf(ListViewItem item)
            {
                return _list.IndexOf(item);
            }

            public bool Contains(ListViewItem item)
            {
                return _list.Contains(item);
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }
        }

        /// <summary>
        /// The columns of a <see cref="ListView"/> in Details view.
        /// </summary>
        public class ColumnHeaderCollection : IEnumerable
        {
            private readonly ListView _owner;
            private readonly List<ColumnHeader> _list = new List<ColumnHeader>();

            internal ColumnHeaderCollection(ListView owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public ColumnHeader this[int index]
            {
                get { return _list[index]; }
            }

            public ColumnHeader Add(string text, int width, HorizontalAlignment textAlign)
            {
                ColumnHeader column = new ColumnHeader();
                column.Text = text;
                column.Width = width;
                column.TextAlign = textAlign;
                _list.Add(column);
                _owner.Invalidate();
                return column;
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }
        }
    }

    /// <summary>
    /// A row of a <see cref="ListView"/>. <c>SubItems[0]</c> holds the item's own text.
    /// </summary>
    public class ListViewItem
    {
        private readonly ListViewSubItemCollection _subItems;
        private int _imageIndex = -1;
        private object _tag;

        public ListViewItem() : this(string.Empty)
        {
        }

        public ListViewItem(string text)
        {
            _subItems = new ListViewSubItemCollection(this);
            ListViewSubItem own = new ListViewSubItem();
            own.Text = text;
            _subItems.Add(own);
        }

        public string Text
        {
            get { return _subItems[0].Text; }
            set { _subItems[0].Text = value; }
        }

        public object Tag
        {
            get { return _tag; }
            set { _tag = value; }
        }

        public int ImageIndex
        {
            get
            {
                return _imageIndex;
            }
            set
            {
                _imageIndex = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The item's place in its list, -1 when it is in none.
        /// </summary>
        public int Index
        {
            get { return Owner == null ? -1 : Owner.Items.IndexOf(this); }
        }

        public ListViewSubItemCollection SubItems
        {
            get { return _subItems; }
        }

        /// <summary>
        /// The list the item is in; set by the list's item collection.
        /// </summary>
        internal ListView Owner { get; set; }

        internal void Invalidate()
        {
            if (Owner != null)
            {
                Owner.Invalidate();
            }
        }

        /// <summary>
        /// The sub-items (columns) of a <see cref="ListViewItem"/>.
        /// </summary>
        public class ListViewSubItemCollection : IEnumerable
        {
            private readonly ListViewItem _owner;
            private readonly List<ListViewSubItem> _list = new List<ListViewSubItem>();

            internal ListViewSubItemCollection(ListViewItem owner)
            {
                _owner = owner;
            }

            public int Count
            {
                get { return _list.Count; }
            }

            public ListViewSubItem this[int index]
            {
                get { return _list[index]; }
            }

            public ListViewSubItem Add(string text)
            {
                ListViewSubItem subItem = new ListViewSubItem();
                subItem.Text = text;
                return Add(subItem);
            }

            public ListViewSubItem Add(ListViewSubItem subItem)
            {
                if (subItem == null)
                {
                    throw new ArgumentNullException("subItem");
                }
                subItem.Owner = _owner;
                _list.Add(subItem);
                _owner.Invalidate();
                return subItem;
            }

            public IEnumerator GetEnumerator()
            {
                return _list.GetEnumerator();
            }
        }
    }

    /// <summary>
    /// A column value of a <see cref="ListViewItem"/>.
    /// </summary>
    public class ListViewSubItem
    {
        private string _text = string.Empty;
        private Color _foreColor = Color.Black;

        public ListViewSubItem()
        {
        }

        public string Text
        {
            get
            {
                return _text;
            }
            set
            {
                _text = value ?? string.Empty;
                Invalidate();
            }
        }

        public Color ForeColor
        {
            get
            {
                return _foreColor;
            }
            set
            {
                _foreColor = value;
                Invalidate();
            }
        }

        /// <summary>
        /// The item the sub-item belongs to; set by the item's sub-item collection.
        /// </summary>
        internal ListViewItem Owner { get; set; }

        private void Invalidate()
        {
            if (Owner != null)
            {
                Owner.Invalidate();
            }
        }
    }
}
