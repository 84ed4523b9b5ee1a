// Stand-in for the DevExpress WinForms controls (DevExpress.XtraTreeList): an owner-drawn tree of unbound nodes.
// A node shows the first value given to AppendNode and its image from SelectImageList; a node with HasChildren
// shows an expand button before its children are loaded, and BeforeExpand/BeforeCollapse are raised before it
// opens or closes. The focused node is moved by mouse, keys and code. Column headers are not drawn.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraTreeList.Nodes;

namespace DevExpress.XtraTreeList.Data
{
    public enum UnboundColumnType { Bound, String }
}

namespace DevExpress.XtraTreeList.Nodes
{
    public class TreeListNodes
    {
        private readonly TreeList _tree;

        internal TreeListNodes(TreeList tree) { _tree = tree; }

        internal List<TreeListNode> List { get; } = new List<TreeListNode>();

        public TreeListNode this[int index] => List[index];

        public void RemoveAt(int index)
        {
            _tree.Removing(List[index]);
            List.RemoveAt(index);
            _tree.NodesChanged();
        }

        public void Clear()
        {
            foreach (var node in List)
                _tree.Removing(node);
            List.Clear();
            _tree.NodesChanged();
        }
    }

    public class TreeListNode
    {
        private readonly TreeList _tree;
        private bool _hasChildren, _expanded;
        private int _imageIndex = -1, _selectImageIndex = -1;

        internal TreeListNode(TreeList tree, TreeListNode parent, object nodeData, object tag)
        {
            _tree = tree;
            ParentNode = parent;
            Text = Convert.ToString(nodeData is object[] values ? values.FirstOrDefault() : nodeData);
            Tag = tag;
            Nodes = new TreeListNodes(tree);
        }

        internal string Text { get; }
        internal int Level => ParentNode == null ? 0 : ParentNode.Level + 1;
        public TreeListNodes Nodes { get; }
        public object Tag { get; set; }
        public TreeListNode ParentNode { get; }

        public int ImageIndex
        {
            get { return _imageIndex; }
            set { _imageIndex = value; _tree.Invalidate(); }
        }

        public int SelectImageIndex
        {
            get { return _selectImageIndex; }
            set { _selectImageIndex = value; _tree.Invalidate(); }
        }

        // True while the node has child nodes or has been told it will have them.
        public bool HasChildren
        {
            get { return _hasChildren || Nodes.List.Count > 0; }
            set { _hasChildren = value; _tree.NodesChanged(); }
        }

        public bool Expanded
        {
            get { return _expanded; }
            set
            {
                if (value == _expanded || (value && !HasChildren)) return;
                if (value) _tree.RaiseBeforeExpand(this);
                else _tree.RaiseBeforeCollapse(this);
                _expanded = value;
                _tree.NodesChanged();
            }
        }
    }
}

namespace DevExpress.XtraTreeList
{
    public enum DrawFocusRectStyle { CellFocus, None }
    public enum HitInfoType { None, Button, Cell }

    public class NodeEventArgs : EventArgs
    {
        internal NodeEventArgs(TreeListNode node) { Node = node; }
        public TreeListNode Node { get; }
    }

    public class BeforeExpandEventArgs : NodeEventArgs
    {
        internal BeforeExpandEventArgs(TreeListNode node) : base(node) { }
    }

    public delegate void BeforeExpandEventHandler(object sender, BeforeExpandEventArgs e);
    public delegate void BeforeCollapseEventHandler(object sender, NodeEventArgs e);

    public class TreeListHitInfo
    {
        internal TreeListHitInfo(TreeListNode node, HitInfoType hitInfoType)
        {
            Node = node;
            HitInfoType = hitInfoType;
        }

        public TreeListNode Node { get; }
        public HitInfoType HitInfoType { get; }
    }

    public class TreeListColumn
    {
        public string Caption { get; set; }
        public int VisibleIndex { get; set; }
        public Data.UnboundColumnType UnboundType { get; set; }
    }

    public class TreeListColumnCollection : List<TreeListColumn>
    {
        public TreeListColumn Add()
        {
            var column = new TreeListColumn();
            Add(column);
            return column;
        }
    }

    public class TreeListAppearances
    {
        public AppearanceObject Row { get; } = new AppearanceObject();
    }

    public class TreeListOptionsBehavior
    {
        public bool Editable { get; set; } = true;
    }

    public class TreeListOptionsSelection
    {
        public bool EnableAppearanceFocusedCell { get; set; } = true;
        public bool MultiSelect { get; set; }
    }

    public class TreeListOptionsView
    {
        public DrawFocusRectStyle FocusRectStyle { get; set; }
        public bool ShowColumns { get; set; } = true;
        public bool ShowHorzLines { get; set; } = true;
        public bool ShowIndentAsRowStyle { get; set; }
        public bool ShowIndicator { get; set; } = true;
        public bool ShowVertLines { get; set; } = true;
    }

    public class TreeList : Control, ISupportInitialize
    {
        private const int Indent = 16;
        private readonly VScrollBar _scroll = new VScrollBar { Dock = DockStyle.Right, Visible = false };
        private readonly List<TreeListNode> _rows = new List<TreeListNode>();
        private bool _rowsValid, _updatingScroll;
        private int _top, _loading;
        private TreeListNode _focused;

        public TreeList()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw | ControlStyles.Selectable, true);
            BackColor = SystemColors.Window;
            Nodes = new TreeListNodes(this);
            Controls.Add(_scroll);
            _scroll.ValueChanged += (s, e) =>
            {
                if (_updatingScroll) return;
                _top = _scroll.Value;
                Invalidate();
            };
            Appearance.Row.Changed += (s, e) => NodesChanged();
        }

        public TreeListAppearances Appearance { get; } = new TreeListAppearances();
        public TreeListColumnCollection Columns { get; } = new TreeListColumnCollection();
        public TreeListOptionsSelection OptionsSelection { get; } = new TreeListOptionsSelection();
        public TreeListOptionsBehavior OptionsBehavior { get; } = new TreeListOptionsBehavior();
        public TreeListOptionsView OptionsView { get; } = new TreeListOptionsView();
        public int RowHeight { get; set; } = -1;
        public object SelectImageList { get; set; }
        public TreeListNodes Nodes { get; }
        public event BeforeExpandEventHandler BeforeExpand;
        public event BeforeCollapseEventHandler BeforeCollapse;

        private Font RowFont => Appearance.Row.FontOr(Font);
        private int RowHeightPx => RowHeight > 0 ? RowHeight : RowFont.Height + 6;
        private int PageRows => Math.Max(1, ClientSize.Height / RowHeightPx);

        // Focusing a node opens its parents and scrolls it into view.
        public TreeListNode FocusedNode
        {
            get { return _focused; }
            set
            {
                _focused = value;
                for (var parent = value?.ParentNode; parent != null; parent = parent.ParentNode)
                    parent.Expanded = true;
                var index = Rows.IndexOf(value);
                if (index >= 0 && index < _top) _top = index;
                if (index >= _top + PageRows) _top = index - PageRows + 1;
                NodesChanged();
            }
        }

        public void BeginUnboundLoad() { _loading++; }

        public void EndUnboundLoad()
        {
            _loading--;
            NodesChanged();
        }

        public TreeListNode AppendNode(object nodeData, TreeListNode parentNode, object tag)
        {
            var node = new TreeListNode(this, parentNode, nodeData, tag);
            Siblings(node).Add(node);
            NodesChanged();
            return node;
        }

        public int GetNodeIndex(TreeListNode node) => Siblings(node).IndexOf(node);

        public void SetNodeIndex(TreeListNode node, int index)
        {
            var siblings = Siblings(node);
            siblings.Remove(node);
            siblings.Insert(Math.Max(0, Math.Min(index, siblings.Count)), node);
            NodesChanged();
        }

        public TreeListHitInfo CalcHitInfo(Point pt)
        {
            var index = _top + pt.Y / RowHeightPx;
            if (pt.Y < 0 || index >= Rows.Count || pt.X >= ClientSize.Width - (_scroll.Visible ? _scroll.Width : 0))
                return new TreeListHitInfo(null, HitInfoType.None);
            var node = Rows[index];
            var buttonLeft = 4 + node.Level * Indent;
            var onButton = node.HasChildren && pt.X >= buttonLeft && pt.X < buttonLeft + Indent;
            return new TreeListHitInfo(node, onButton ? HitInfoType.Button : HitInfoType.Cell);
        }

        private List<TreeListNode> Siblings(TreeListNode node) => (node.ParentNode?.Nodes ?? Nodes).List;

        // The shown rows: the nodes whose parents are all expanded, in tree order.
        private List<TreeListNode> Rows
        {
            get
            {
                if (!_rowsValid)
                {
                    _rows.Clear();
                    AddRows(Nodes.List);
                    _rowsValid = true;
                }
                return _rows;
            }
        }

        private void AddRows(List<TreeListNode> nodes)
        {
            foreach (var node in nodes)
            {
                _rows.Add(node);
                if (node.Expanded)
                    AddRows(node.Nodes.List);
            }
        }

        internal void RaiseBeforeExpand(TreeListNode node) { BeforeExpand?.Invoke(this, new BeforeExpandEventArgs(node)); }

        internal void RaiseBeforeCollapse(TreeListNode node)
        {
            BeforeCollapse?.Invoke(this, new NodeEventArgs(node));
            for (var n = _focused; n != null; n = n.ParentNode)
                if (n.ParentNode == node)
                    _focused = node;
        }

        // A removed node takes the focus with it.
        internal void Removing(TreeListNode node)
        {
            for (var n = _focused; n != null; n = n.ParentNode)
                if (n == node)
                    _focused = null;
        }

        internal void NodesChanged()
        {
            _rowsValid = false;
            if (_loading > 0) return;
            _top = Math.Max(0, Math.Min(_top, Rows.Count - PageRows));
            _updatingScroll = true;
            _scroll.Visible = Rows.Count > PageRows;
            _scroll.Maximum = Math.Max(0, Rows.Count - 1);
            _scroll.LargeChange = PageRows;
            _scroll.Value = _top;
            _updatingScroll = false;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var images = ImageCollection.Of(SelectImageList);
            var height = RowHeightPx;
            var width = ClientSize.Width - (_scroll.Visible ? _scroll.Width : 0);
            for (var i = _top; i < Rows.Count && (i - _top) * height < ClientSize.Height; i++)
            {
                var node = Rows[i];
                var row = new Rectangle(0, (i - _top) * height, width, height);
                var focused = node == _focused;
                var fore = focused ? SystemColors.HighlightText : SystemColors.WindowText;
                if (focused)
                    e.Graphics.FillRectangle(SystemBrushes.Highlight, row);
                var x = 4 + node.Level * Indent;
                if (node.HasChildren)
                    DrawButton(e.Graphics, new Rectangle(x, row.Top, Indent, height), node.Expanded, fore);
                x += Indent;
                if (images != null)
                {
                    var image = images.Images[focused ? node.SelectImageIndex : node.ImageIndex];
                    if (image != null)
                        e.Graphics.DrawImage(image, x, row.Top + (height - images.ImageSize.Height) / 2, images.ImageSize.Width, images.ImageSize.Height);
                    x += images.ImageSize.Width + 4;
                }
                TextRenderer.DrawText(e.Graphics, node.Text, RowFont, new Rectangle(x, row.Top, width - x, height), fore,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
            }
        }

        // A triangle pointing right (closed) or down (open).
        private static void DrawButton(Graphics g, Rectangle r, bool expanded, Color color)
        {
            var cx = r.Left + r.Width / 2;
            var cy = r.Top + r.Height / 2;
            var points = expanded
                ? new[] { new Point(cx - 4, cy - 2), new Point(cx + 4, cy - 2), new Point(cx, cy + 3) }
                : new[] { new Point(cx - 2, cy - 4), new Point(cx + 3, cy), new Point(cx - 2, cy + 4) };
            using (var brush = new SolidBrush(color))
                g.FillPolygon(brush, points);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            Focus();
            var hit = CalcHitInfo(e.Location);
            if (hit.HitInfoType == HitInfoType.Button && e.Button == MouseButtons.Left)
                hit.Node.Expanded = !hit.Node.Expanded;
            else if (hit.Node != null)
                FocusedNode = hit.Node;
            base.OnMouseDown(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            var hit = CalcHitInfo(e.Location);
            if (hit.HitInfoType == HitInfoType.Cell)
                hit.Node.Expanded = !hit.Node.Expanded;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            _top = Math.Max(0, _top - e.Delta / 40);
            NodesChanged();
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            NodesChanged();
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

        // KeyDown handlers go first; keys they leave move the focus and open or close nodes.
        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Handled || Rows.Count == 0) return;
            var index = Rows.IndexOf(_focused);
            switch (e.KeyCode)
            {
                case Keys.Up: index--; break;
                case Keys.Down: index++; break;
                case Keys.PageUp: index -= PageRows; break;
                case Keys.PageDown: index += PageRows; break;
                case Keys.Home: index = 0; break;
                case Keys.End: index = Rows.Count - 1; break;
                case Keys.Right:
                    if (_focused != null) _focused.Expanded = true;
                    break;
                case Keys.Left:
                    if (_focused != null && _focused.Expanded) _focused.Expanded = false;
                    else if (_focused?.ParentNode != null) FocusedNode = _focused.ParentNode;
                    break;
                default:
                    return;
            }
            if (e.KeyCode != Keys.Left && e.KeyCode != Keys.Right)
                FocusedNode = Rows[Math.Max(0, Math.Min(Rows.Count - 1, index))];
            e.Handled = true;
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}
