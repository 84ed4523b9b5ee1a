// Stand-in for the DevExpress WinForms controls (DevExpress.XtraGrid): an owner-drawn grid. GridControl shows the
// rows of its DataSource (an IList, followed when it raises CollectionChanged) through its GridView: one row per
// item, columns bound by FieldName or unbound (CustomUnboundColumnData), cells drawn by their repository item
// (text, picture, progress bar, check box, button editor; controls of RepositoryItemAnyControl are put over their
// cells), a focused row moved by mouse, keys and code, and a find filter. Column headers are not drawn.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.CustomEditor;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraGrid.Columns;
using DevExpress.XtraGrid.Views.Base;
using DevExpress.XtraGrid.Views.Grid;

namespace DevExpress.XtraGrid.Views.Base
{
    public enum ShowButtonModeEnum { Default, ShowAlways }

    public abstract class BaseView : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class CustomColumnDataEventArgs : EventArgs
    {
        internal CustomColumnDataEventArgs(GridColumn column, object row)
        {
            Column = column;
            Row = row;
        }

        public GridColumn Column { get; }
        public object Row { get; }
        public object Value { get; set; }
    }

    public delegate void CustomColumnDataEventHandler(object sender, CustomColumnDataEventArgs e);

    public class FocusedRowObjectChangedEventArgs : EventArgs
    {
        internal FocusedRowObjectChangedEventArgs(object row) { Row = row; }
        public object Row { get; }
    }

    public delegate void FocusedRowObjectChangedEventHandler(object sender, FocusedRowObjectChangedEventArgs e);
}

namespace DevExpress.XtraGrid.Columns
{
    public class OptionsColumn
    {
        public bool AllowEdit { get; set; } = true;
        public bool AllowFocus { get; set; } = true;
        public bool AllowSize { get; set; } = true;
        public bool FixedWidth { get; set; }
        public bool ReadOnly { get; set; }
        public bool TabStop { get; set; } = true;
    }

    public class GridColumn
    {
        public string Caption { get; set; }
        public RepositoryItem ColumnEdit { get; set; }
        public string FieldName { get; set; }
        public int MinWidth { get; set; } = 20;
        public string Name { get; set; }
        public OptionsColumn OptionsColumn { get; } = new OptionsColumn();
        public UnboundColumnType UnboundType { get; set; }
        public bool Visible { get; set; }
        public int VisibleIndex { get; set; } = -1;
        public int Width { get; set; } = 75;
        public AppearanceObject AppearanceCell { get; } = new AppearanceObject();
        public ShowButtonModeEnum ShowButtonMode { get; set; }

        // The view that shows the column.
        public GridView View { get; internal set; }
    }

    public class GridColumnCollection : Collection<GridColumn>
    {
        private readonly GridView _view;

        internal GridColumnCollection(GridView view) { _view = view; }

        public void AddRange(GridColumn[] columns)
        {
            foreach (var column in columns)
                Add(column);
        }

        protected override void InsertItem(int index, GridColumn item)
        {
            item.View = _view;
            base.InsertItem(index, item);
        }
    }
}

namespace DevExpress.XtraGrid.Views.Grid
{
    public enum DrawFocusRectStyle { CellFocus, None }

    public class CustomRowCellEditEventArgs : EventArgs
    {
        internal CustomRowCellEditEventArgs(int rowHandle, GridColumn column, RepositoryItem repositoryItem)
        {
            RowHandle = rowHandle;
            Column = column;
            RepositoryItem = repositoryItem;
        }

        public int RowHandle { get; }
        public GridColumn Column { get; }
        public RepositoryItem RepositoryItem { get; set; }
    }

    public delegate void CustomRowCellEditEventHandler(object sender, CustomRowCellEditEventArgs e);

    public class GridOptionsBehavior
    {
        public bool Editable { get; set; } = true;
        public bool ReadOnly { get; set; }
        public DefaultBoolean AllowPixelScrolling { get; set; }
    }

    public class GridOptionsDetail
    {
        public bool EnableMasterViewMode { get; set; } = true;
    }

    public class GridOptionsFind
    {
        public bool AllowFindPanel { get; set; } = true;
        public int FindDelay { get; set; } = 1000;
        public string FindFilterColumns { get; set; } = "*";
        public FindMode FindMode { get; set; }
        public bool ShowClearButton { get; set; } = true;
        public bool ShowCloseButton { get; set; } = true;
        public bool ShowFindButton { get; set; } = true;
    }

    public class GridOptionsNavigation
    {
        public bool UseTabKey { get; set; } = true;
    }

    public class GridOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool UseIndicatorForSelection { get; set; } = true;
    }

    public class GridOptionsView
    {
        public bool ShowColumnHeaders { get; set; } = true;
        public bool ShowGroupPanel { get; set; } = true;
        public DefaultBoolean ShowHorizontalLines { get; set; }
        public DefaultBoolean ShowVerticalLines { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public ShowButtonModeEnum ShowButtonMode { get; set; }
    }

    public class GridViewAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    public class GridView : BaseView
    {
        private const int InvalidRowHandle = int.MinValue;
        private readonly List<int> _rows = new List<int>();
        private readonly Dictionary<RepositoryItemAnyControl, List<Control>> _hosts = new Dictionary<RepositoryItemAnyControl, List<Control>>();
        private readonly Dictionary<Control, int> _hostRows = new Dictionary<Control, int>();
        private int _focused = InvalidRowHandle;
        private int _top;
        private object _focusedRow;
        private string _findText = "";

        public GridView() { Columns = new GridColumnCollection(this); }

        public GridViewAppearances Appearance { get; } = new GridViewAppearances();
        public BorderStyles BorderStyle { get; set; }
        public GridColumnCollection Columns { get; }
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public GridControl GridControl { get; set; }
        public string Name { get; set; }
        public string PreviewFieldName { get; set; }
        public int RowHeight { get; set; } = -1;
        public GridOptionsBehavior OptionsBehavior { get; } = new GridOptionsBehavior();
        public GridOptionsDetail OptionsDetail { get; } = new GridOptionsDetail();
        public GridOptionsFind OptionsFind { get; } = new GridOptionsFind();
        public GridOptionsNavigation OptionsNavigation { get; } = new GridOptionsNavigation();
        public GridOptionsSelection OptionsSelection { get; } = new GridOptionsSelection();
        public GridOptionsView OptionsView { get; } = new GridOptionsView();
        public event FocusedRowObjectChangedEventHandler FocusedRowObjectChanged;
        public event CustomColumnDataEventHandler CustomUnboundColumnData;
        public event CustomRowCellEditEventHandler CustomRowCellEdit;

        private IList List => GridControl.DataSource as IList;
        private Font RowFont => Appearance.Row.FontOr(GridControl.Font);
        private int RowHeightPx => RowHeight > 0 ? RowHeight : RowFont.Height + 8;
        private int PageRows => Math.Max(1, GridControl.RowArea.Height / RowHeightPx);

        // Row handles are the indexes of the rows in the data source; the shown rows are those the find filter
        // keeps, in the data source's order.
        public void RefreshData()
        {
            _rows.Clear();
            var list = List;
            for (var i = 0; list != null && i < list.Count; i++)
                if (MatchesFindFilter(i))
                    _rows.Add(i);
            if (!_rows.Contains(_focused))
                _focused = _rows.Count > 0 ? _rows[0] : InvalidRowHandle;
            LayoutChanged();
        }

        public void LayoutChanged()
        {
            _top = Math.Max(0, Math.Min(_top, _rows.Count - PageRows));
            GridControl.UpdateScrollBar(_rows.Count, PageRows, _top);
            PlaceHosts();
            GridControl.Invalidate();
            var row = GetFocusedRow();
            if (!ReferenceEquals(row, _focusedRow))
            {
                _focusedRow = row;
                FocusedRowObjectChanged?.Invoke(this, new FocusedRowObjectChangedEventArgs(row));
            }
        }

        public int FocusedRowHandle
        {
            get { return _focused; }
            set
            {
                _focused = _rows.Contains(value) ? value : InvalidRowHandle;
                var index = _rows.IndexOf(_focused);
                if (index >= 0 && index < _top) _top = index;
                if (index >= _top + PageRows) _top = index - PageRows + 1;
                LayoutChanged();
            }
        }

        public object FocusedValue
        {
            get
            {
                var column = VisibleColumns.FirstOrDefault(a => a.OptionsColumn.AllowFocus);
                return column == null || _focused == InvalidRowHandle ? null : GetValue(_focused, column);
            }
        }

        public int GetRowHandle(int dataSourceIndex) => List != null && dataSourceIndex >= 0 && dataSourceIndex < List.Count ? dataSourceIndex : InvalidRowHandle;
        public object GetRow(int rowHandle) => List != null && rowHandle >= 0 && rowHandle < List.Count ? List[rowHandle] : null;
        public object GetFocusedRow() => GetRow(_focused);
        public int GetVisibleRowHandle(int visibleIndex) => visibleIndex >= 0 && visibleIndex < _rows.Count ? _rows[visibleIndex] : InvalidRowHandle;
        public int GetNextVisibleRow(int visibleIndex) => visibleIndex + 1 < _rows.Count ? visibleIndex + 1 : InvalidRowHandle;
        public void MovePrev() { MoveBy(-1); }
        public void MoveNext() { MoveBy(1); }

        public void RefreshRowCell(int rowHandle, GridColumn column)
        {
            var index = _rows.IndexOf(rowHandle) - _top;
            if (index >= 0 && index < PageRows + 1)
                GridControl.Invalidate(RowBounds(index + _top));
        }

        // Keeps the rows whose find-filter columns contain every word of the text.
        public void ApplyFindFilter(string text)
        {
            _findText = text ?? "";
            RefreshData();
        }

        private bool MatchesFindFilter(int handle)
        {
            var words = _findText.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0) return true;
            var names = OptionsFind.FindFilterColumns.Split(';');
            var texts = Columns.Where(a => names.Contains("*") || names.Contains(a.FieldName))
                .Select(a => Convert.ToString(GetValue(handle, a)) ?? "").ToList();
            return words.All(w => texts.Any(t => t.IndexOf(w, StringComparison.OrdinalIgnoreCase) >= 0));
        }

        private void MoveBy(int delta)
        {
            if (_rows.Count == 0) return;
            var index = Math.Max(0, Math.Min(_rows.Count - 1, _rows.IndexOf(_focused) + delta));
            FocusedRowHandle = _rows[index];
        }

        internal void ScrollTo(int top)
        {
            _top = top;
            LayoutChanged();
        }

        internal object GetValue(int handle, GridColumn column)
        {
            var row = GetRow(handle);
            if (row == null) return null;
            if (column.UnboundType != UnboundColumnType.Bound)
            {
                var e = new CustomColumnDataEventArgs(column, row);
                CustomUnboundColumnData?.Invoke(this, e);
                return e.Value;
            }
            return TypeDescriptor.GetProperties(row)[column.FieldName]?.GetValue(row);
        }

        private IEnumerable<GridColumn> VisibleColumns => Columns.Where(a => a.Visible && a.VisibleIndex >= 0).OrderBy(a => a.VisibleIndex);

        private RepositoryItem CellEdit(int handle, GridColumn column)
        {
            var e = new CustomRowCellEditEventArgs(handle, column, column.ColumnEdit);
            CustomRowCellEdit?.Invoke(this, e);
            return e.RepositoryItem;
        }

        private Font CellFont(RepositoryItem item, GridColumn column) =>
            item != null && item.Appearance.HasFont ? item.Appearance.Font : column.AppearanceCell.FontOr(RowFont);

        private Rectangle RowBounds(int visibleIndex)
        {
            var area = GridControl.RowArea;
            return new Rectangle(area.Left, area.Top + (visibleIndex - _top) * RowHeightPx, area.Width, RowHeightPx);
        }

        // Fixed-width columns keep their width; the others share the rest in proportion to theirs.
        private List<KeyValuePair<GridColumn, Rectangle>> CellBounds(Rectangle row)
        {
            var columns = VisibleColumns.ToList();
            var flexible = columns.Where(a => !a.OptionsColumn.FixedWidth).ToList();
            var spare = row.Width - columns.Where(a => a.OptionsColumn.FixedWidth).Sum(a => a.Width);
            var total = Math.Max(1, flexible.Sum(a => a.Width));
            var widths = columns.Select(a => a.OptionsColumn.FixedWidth ? a.Width : Math.Max(a.MinWidth, spare * a.Width / total)).ToList();
            if (flexible.Count > 0)
                widths[columns.IndexOf(flexible.Last())] += row.Width - widths.Sum();
            var result = new List<KeyValuePair<GridColumn, Rectangle>>();
            var x = row.Left;
            for (var i = 0; i < columns.Count; i++)
            {
                result.Add(new KeyValuePair<GridColumn, Rectangle>(columns[i], new Rectangle(x, row.Top, widths[i], row.Height)));
                x += widths[i];
            }
            return result;
        }

        private IEnumerable<int> ShownRows()
        {
            for (var i = _top; i < _rows.Count && i < _top + PageRows + 1; i++)
                yield return i;
        }

        internal void Draw(Graphics g)
        {
            foreach (var i in ShownRows())
            {
                var handle = _rows[i];
                var row = RowBounds(i);
                var focused = handle == _focused;
                var fore = focused ? SystemColors.HighlightText : SystemColors.WindowText;
                if (focused)
                    g.FillRectangle(SystemBrushes.Highlight, row);
                foreach (var cell in CellBounds(row))
                {
                    var item = CellEdit(handle, cell.Key);
                    DrawCell(g, item, cell.Key, GetValue(handle, cell.Key), cell.Value, fore, focused);
                    if (OptionsView.ShowVerticalLines != DefaultBoolean.False)
                        g.DrawLine(SystemPens.ControlLight, cell.Value.Right - 1, row.Top, cell.Value.Right - 1, row.Bottom);
                }
                if (OptionsView.ShowHorizontalLines != DefaultBoolean.False)
                    g.DrawLine(SystemPens.ControlLight, row.Left, row.Bottom - 1, row.Right, row.Bottom - 1);
            }
        }

        private void DrawCell(Graphics g, RepositoryItem item, GridColumn column, object value, Rectangle r, Color fore, bool focused)
        {
            var font = CellFont(item, column);
            if (item is RepositoryItemPictureEdit)
            {
                if (value is Image image)
                    g.DrawImage(image, r.Left + (r.Width - image.Width) / 2, r.Top + (r.Height - image.Height) / 2, image.Width, image.Height);
            }
            else if (item is RepositoryItemProgressBar progress)
            {
                var percent = Math.Max(0, Math.Min(100, Convert.ToInt32(value ?? 0)));
                var pad = progress.ProgressPadding;
                var bar = new Rectangle(r.Left + pad.Left, r.Top + pad.Top, r.Width - pad.Horizontal - 1, r.Height - pad.Vertical - 1);
                g.FillRectangle(SystemBrushes.Window, bar);
                g.FillRectangle(SystemBrushes.Highlight, bar.Left, bar.Top, bar.Width * percent / 100, bar.Height);
                g.DrawRectangle(SystemPens.ControlDark, bar);
                if (progress.ShowTitle)
                    TextRenderer.DrawText(g, progress.GetDisplayText(percent + "%"), font, bar, SystemColors.ControlText,
                        TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix);
            }
            else if (item is RepositoryItemCheckEdit)
            {
                var box = new Rectangle(r.Left + (r.Width - 14) / 2, r.Top + (r.Height - 14) / 2, 14, 14);
                ControlPaint.DrawCheckBox(g, box, value as bool? == true ? ButtonState.Checked : ButtonState.Normal);
            }
            else if (item is RepositoryItemButtonEdit edit)
            {
                var buttons = edit.GetButtonBounds(Rectangle.Inflate(r, -2, -2), font);
                if (edit.TextEditStyle != TextEditStyles.HideTextEditor)
                    DrawText(g, item, column, value, font, fore, new Rectangle(r.Left, r.Top, (buttons.Count > 0 ? buttons[0].Value.Left : r.Right) - r.Left, r.Height));
                foreach (var button in buttons)
                    button.Key.Draw(g, button.Value, font);
                if (focused && edit.AppearanceFocused.Options.UseBorderColor)
                    using (var pen = new Pen(edit.AppearanceFocused.BorderColor))
                        g.DrawRectangle(pen, r.Left + 1, r.Top + 1, r.Width - 3, r.Height - 3);
            }
            else if (!(item is RepositoryItemAnyControl))
                DrawText(g, item, column, value, font, fore, r);
        }

        private static void DrawText(Graphics g, RepositoryItem item, GridColumn column, object value, Font font, Color fore, Rectangle r)
        {
            var text = value == null ? "" : value.ToString();
            if (item != null)
                text = item.GetDisplayText(text);
            TextRenderer.DrawText(g, text, font, Rectangle.Inflate(r, -4, 0), fore, column.AppearanceCell.TextOptions.Flags(VertAlignment.Center));
        }

        // Each shown cell of a RepositoryItemAnyControl gets its own instance of the item's control (the control
        // itself, then clones), placed over the cell with the cell's value.
        private void PlaceHosts()
        {
            var used = new Dictionary<RepositoryItemAnyControl, int>();
            foreach (var i in ShownRows())
            {
                var handle = _rows[i];
                foreach (var cell in CellBounds(RowBounds(i)))
                {
                    var any = CellEdit(handle, cell.Key) as RepositoryItemAnyControl;
                    if (any?.Control == null) continue;
                    int n;
                    used.TryGetValue(any, out n);
                    used[any] = n + 1;
                    var host = Host(any, n);
                    _hostRows[host] = handle;
                    host.Bounds = cell.Value;
                    host.BackColor = handle == _focused ? SystemColors.Highlight : SystemColors.Window;
                    host.ForeColor = handle == _focused ? SystemColors.HighlightText : SystemColors.WindowText;
                    ((IAnyControlEdit)host).EditValue = GetValue(handle, cell.Key);
                    host.Visible = true;
                }
            }
            foreach (var pool in _hosts)
            {
                int n;
                used.TryGetValue(pool.Key, out n);
                for (var k = n; k < pool.Value.Count; k++)
                    pool.Value[k].Visible = false;
            }
        }

        private Control Host(RepositoryItemAnyControl any, int n)
        {
            List<Control> pool;
            if (!_hosts.TryGetValue(any, out pool))
                _hosts[any] = pool = new List<Control>();
            while (pool.Count <= n)
            {
                var host = (Control)(pool.Count == 0 ? any.Control : ((ICloneable)any.Control).Clone());
                ((IAnyControlEdit)host).SetupAsEditControl();
                host.MouseDown += (s, e) => FocusedRowHandle = _hostRows[host];
                GridControl.Controls.Add(host);
                pool.Add(host);
            }
            return pool[n];
        }

        // A click focuses the row; on an editable cell it presses the button under it or toggles a bound check box.
        internal void HandleMouseDown(MouseEventArgs e)
        {
            var index = _top + (e.Y - GridControl.RowArea.Top) / RowHeightPx;
            if (e.Y < GridControl.RowArea.Top || index >= _rows.Count) return;
            var handle = _rows[index];
            FocusedRowHandle = handle;
            foreach (var cell in CellBounds(RowBounds(index)).Where(a => a.Value.Contains(e.Location)))
            {
                var item = CellEdit(handle, cell.Key);
                if (item == null || item.ReadOnly || !OptionsBehavior.Editable || OptionsBehavior.ReadOnly || !cell.Key.OptionsColumn.AllowEdit || cell.Key.OptionsColumn.ReadOnly)
                    return;
                if (item is RepositoryItemButtonEdit edit)
                {
                    foreach (var button in edit.GetButtonBounds(Rectangle.Inflate(cell.Value, -2, -2), CellFont(item, cell.Key)))
                        if (button.Value.Contains(e.Location))
                            edit.RaiseButtonClick(edit, button.Key);
                }
                else if (item is RepositoryItemCheckEdit && cell.Key.UnboundType == UnboundColumnType.Bound)
                {
                    var row = GetRow(handle);
                    var property = TypeDescriptor.GetProperties(row)[cell.Key.FieldName];
                    property.SetValue(row, property.GetValue(row) as bool? != true);
                    GridControl.Invalidate();
                }
            }
        }

        internal void HandleKeyDown(KeyEventArgs e)
        {
            switch (e.KeyCode)
            {
                case Keys.Up: MoveBy(-1); break;
                case Keys.Down: MoveBy(1); break;
                case Keys.PageUp: MoveBy(-PageRows); break;
                case Keys.PageDown: MoveBy(PageRows); break;
                case Keys.Home: MoveBy(-_rows.Count); break;
                case Keys.End: MoveBy(_rows.Count); break;
                default: return;
            }
            e.Handled = true;
        }
    }
}

namespace DevExpress.XtraGrid
{
    public class EmbeddedNavigator
    {
        public Padding Margin { get; set; }
    }

    public class ViewCollection : List<BaseView> { }

    public class GridControl : Control, ISupportInitialize
    {
        private readonly VScrollBar _scroll = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private object _dataSource;
        private bool _updatingScroll;

        public GridControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Controls.Add(_scroll);
            _scroll.ValueChanged += (s, e) =>
            {
                if (!_updatingScroll) View?.ScrollTo(_scroll.Value);
            };
        }

        private BaseView _mainView;

        public BaseView MainView
        {
            get { return _mainView; }
            set
            {
                _mainView = value;
                if (value is GridView view) view.GridControl = this;
            }
        }

        public IDXMenuManager MenuManager { get; set; }
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public ViewCollection ViewCollection { get; } = new ViewCollection();
        public EmbeddedNavigator EmbeddedNavigator { get; } = new EmbeddedNavigator();
        public event KeyEventHandler ProcessGridKey;

        public object DataSource
        {
            get { return _dataSource; }
            set
            {
                if (_dataSource is INotifyCollectionChanged old) old.CollectionChanged -= DataSourceCollectionChanged;
                _dataSource = value;
                if (value is INotifyCollectionChanged list) list.CollectionChanged += DataSourceCollectionChanged;
                View?.RefreshData();
            }
        }

        private GridView View => MainView as GridView;

        internal Rectangle RowArea => new Rectangle(0, 0, ClientSize.Width - (_scroll.Visible ? _scroll.Width : 0), ClientSize.Height);

        private void DataSourceCollectionChanged(object sender, NotifyCollectionChangedEventArgs e) { View?.RefreshData(); }

        internal void UpdateScrollBar(int rows, int pageRows, int top)
        {
            _updatingScroll = true;
            _scroll.Visible = rows > pageRows;
            _scroll.Maximum = Math.Max(0, rows - 1);
            _scroll.LargeChange = pageRows;
            _scroll.Value = top;
            _updatingScroll = false;
        }

        protected override bool IsInputKey(Keys keyData)
        {
            switch (keyData & Keys.KeyCode)
            {
                case Keys.Up: case Keys.Down: case Keys.Left: case Keys.Right:
                case Keys.PageUp: case Keys.PageDown: case Keys.Home: case Keys.End:
                    return true;
            }
            return base.IsInputKey(keyData);
        }

        // KeyDown first, then ProcessGridKey, then the view's navigation, each only while the key is not handled.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled) return;
            ProcessGridKey?.Invoke(this, e);
            if (!e.Handled) View?.HandleKeyDown(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            base.OnMouseDown(e);
            View?.HandleMouseDown(e);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (_scroll.Visible)
                View?.ScrollTo(Math.Max(0, _scroll.Value - e.Delta / 40));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            View?.LayoutChanged();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            View?.Draw(e.Graphics);
        }

        public void BeginInit() { }
        public void EndInit() { View?.RefreshData(); }
    }
}
