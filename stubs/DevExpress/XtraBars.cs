// Stand-in for the DevExpress WinForms controls (DevExpress.XtraBars): bar items, the bar manager with its
// standalone toolbar and item shortcuts, the ribbon (caption, application button, page tabs whose items drop down
// under the tab while minimized), the ribbon status bar, the ribbon form and the backstage view, built on plain
// WinForms controls and ToolStrips.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Skins.XtraForm;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;

namespace DevExpress.XtraBars
{
    public enum BarItemVisibility { Always, Never }
    public enum BarItemPaintStyle { Standard, CaptionGlyph }
    public enum BarDockStyle { None, Standalone }
    public enum BarStaticItemSize { Content, None, Spring }

    public class BarShortcut
    {
        public BarShortcut(Keys key) { Key = key; }
        internal Keys Key { get; }
    }

    public class ItemClickEventArgs : EventArgs
    {
        internal ItemClickEventArgs(BarItem item) { Item = item; }
        public BarItem Item { get; }
    }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class BarItemAppearance
    {
        public AppearanceObject Normal { get; } = new AppearanceObject();
    }

    public class BarItem : Component
    {
        private string _caption;
        private bool _enabled = true;
        private BarItemVisibility _visibility;

        // Raised when the caption, state or size shown by the item's ToolStrip items changes.
        internal event EventHandler Changed;

        public int Id { get; set; }
        public string Name { get; set; }
        public int ImageIndex { get; set; } = -1;
        public int LargeImageIndex { get; set; } = -1;
        public DefaultBoolean AllowGlyphSkinning { get; set; }
        public DefaultBoolean AllowHtmlText { get; set; }
        public Guid CategoryGuid { get; set; }
        public BarShortcut ItemShortcut { get; set; }
        public BarItemAppearance ItemAppearance { get; } = new BarItemAppearance();
        public BarItemAppearance ItemInMenuAppearance { get; } = new BarItemAppearance();
        public BarItemPaintStyle PaintStyle { get; set; }
        public event ItemClickEventHandler ItemClick;

        public string Caption { get { return _caption; } set { _caption = value; OnChanged(); } }
        public bool Enabled { get { return _enabled; } set { _enabled = value; OnChanged(); } }
        public BarItemVisibility Visibility { get { return _visibility; } set { _visibility = value; OnChanged(); } }

        private protected void OnChanged() { Changed?.Invoke(this, EventArgs.Empty); }

        internal void PerformClick() { ItemClick?.Invoke(this, new ItemClickEventArgs(this)); }

        internal ToolStripItem CreateToolStripItem(ImageCollection images, int imageIndex, bool large)
        {
            var item = CreateToolStripItem();
            item.Image = images?.Images[imageIndex];
            item.ImageScaling = ToolStripItemImageScaling.None;
            item.TextImageRelation = large ? TextImageRelation.ImageAboveText : TextImageRelation.ImageBeforeText;
            Sync(item);
            Changed += (s, e) => Sync(item);
            return item;
        }

        private protected virtual ToolStripItem CreateToolStripItem()
        {
            var button = new ToolStripButton();
            button.Click += (s, e) => PerformClick();
            return button;
        }

        private protected virtual void Sync(ToolStripItem item)
        {
            item.Text = Caption;
            item.Enabled = Enabled;
            item.Visible = Visibility != BarItemVisibility.Never;
            item.ToolTipText = ItemShortcut == null ? Caption : Caption + " (" + new KeysConverter().ConvertToString(ItemShortcut.Key) + ")";
        }

        internal virtual int GetStatusWidth(Font font) => TextRenderer.MeasureText(Caption ?? "", font).Width + 12;
        internal virtual StringAlignment Alignment => StringAlignment.Near;
    }

    public class BarButtonItem : BarItem { }

    public class BarStaticItem : BarItem
    {
        private int _width;

        public BarStaticItemSize AutoSize { get; set; }
        public BorderStyles Border { get; set; }
        public StringAlignment TextAlignment { get; set; }
        public int Width { get { return _width; } set { _width = value; OnChanged(); } }

        internal override StringAlignment Alignment => TextAlignment;

        internal override int GetStatusWidth(Font font) =>
            AutoSize == BarStaticItemSize.None ? Width : Math.Max(Width, base.GetStatusWidth(font));

        private protected override ToolStripItem CreateToolStripItem() =>
            new ToolStripLabel { TextAlign = ContentAlignment.MiddleLeft, Font = ItemAppearance.Normal.FontOr(null) };

        private protected override void Sync(ToolStripItem item)
        {
            base.Sync(item);
            item.AutoSize = AutoSize != BarStaticItemSize.None;
            if (!item.AutoSize) item.Width = Math.Max(0, Width);
        }
    }

    public class BarItems : List<BarItem> { }

    public class BarItemLinkCollection
    {
        internal List<KeyValuePair<BarItem, bool>> Links { get; } = new List<KeyValuePair<BarItem, bool>>();
        public void Add(BarItem item) { Add(item, false); }
        public void Add(BarItem item, bool beginGroup) { Links.Add(new KeyValuePair<BarItem, bool>(item, beginGroup)); }
    }

    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item, bool beginGroup = false)
        {
            Item = item;
            BeginGroup = beginGroup;
        }

        internal BarItem Item { get; }
        internal bool BeginGroup { get; }
    }

    public class LinksInfo : List<LinkPersistInfo> { }

    public class BarOptions
    {
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DisableClose { get; set; }
        public bool DisableCustomization { get; set; }
        public bool DrawBorder { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
    }

    public class Bar
    {
        public string BarName { get; set; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; }
        public Point FloatLocation { get; set; }
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public BarOptions OptionsBar { get; } = new BarOptions();
        public StandaloneBarDockControl StandaloneBarDockControl { get; set; }
        public string Text { get; set; }
    }

    public class Bars : List<Bar> { }

    public class BarDockControl : Control { }

    // Shows a standalone bar as a ToolStrip.
    public class StandaloneBarDockControl : BarDockControl
    {
        internal void ShowBar(Bar bar, ImageCollection images)
        {
            var strip = new BarStrip { Dock = DockStyle.Fill, GripStyle = ToolStripGripStyle.Hidden, CanOverflow = false };
            foreach (var link in bar.LinksPersistInfo)
            {
                if (link.BeginGroup) strip.Items.Add(new ToolStripSeparator());
                var item = link.Item.CreateToolStripItem(images, link.Item.ImageIndex, false);
                if (link.Item is BarStaticItem staticItem) strip.FixedWidths[item] = staticItem;
                strip.Items.Add(item);
            }
            Controls.Add(strip);
        }

        // A fixed-width static item wider than the room left is cut to that room, as the bar clips it,
        // where a ToolStrip would drop it.
        private sealed class BarStrip : ToolStrip
        {
            internal readonly Dictionary<ToolStripItem, BarStaticItem> FixedWidths = new Dictionary<ToolStripItem, BarStaticItem>();

            protected override void OnLayout(LayoutEventArgs e)
            {
                foreach (var pair in FixedWidths.Where(p => !p.Key.AutoSize && Items.Contains(p.Key)))
                {
                    var room = DisplayRectangle.Width - pair.Key.Margin.Horizontal -
                               Items.Cast<ToolStripItem>().Where(i => i != pair.Key && i.Available).Sum(i => i.Width + i.Margin.Horizontal);
                    var width = Math.Max(0, Math.Min(pair.Value.Width, room));
                    if (pair.Key.Width != width) pair.Key.Width = width;
                }
                base.OnLayout(e);
            }
        }
    }

    public class BarDockControls : List<BarDockControl> { }

    public class BarManagerProperties
    {
        public bool ScaleIcons { get; set; }
        public Size DefaultGlyphSize { get; set; }
        public Size DefaultLargeGlyphSize { get; set; }
    }

    public class RibbonAppearances
    {
        public AppearanceObject FormCaption { get; } = new AppearanceObject();
    }

    public class BarAndDockingController : Component, ISupportInitialize
    {
        public BarManagerProperties PropertiesBar { get; } = new BarManagerProperties();
        public BarManagerProperties PropertiesRibbon { get; } = new BarManagerProperties();
        public RibbonAppearances AppearancesRibbon { get; } = new RibbonAppearances();
        public void BeginInit() { }
        public void EndInit() { }
    }

    // Puts its standalone bars into their dock controls and runs an item's ItemClick on its shortcut in the form.
    public class BarManager : Component, ISupportInitialize
    {
        private Control _form;

        public Bars Bars { get; } = new Bars();
        public BarAndDockingController Controller { get; set; }
        public BarDockControls DockControls { get; } = new BarDockControls();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public BarItems Items { get; } = new BarItems();
        public int MaxItemId { get; set; }

        public Control Form
        {
            get { return _form; }
            set
            {
                _form = value;
                if (value is Form form)
                {
                    form.KeyPreview = true;
                    form.KeyDown += FormKeyDown;
                }
            }
        }

        private void FormKeyDown(object sender, KeyEventArgs e)
        {
            var item = Items.FirstOrDefault(a => a.ItemShortcut?.Key == e.KeyData && a.Enabled && a.Visibility != BarItemVisibility.Never);
            if (e.Handled || item == null) return;
            item.PerformClick();
            e.Handled = true;
        }

        public void BeginInit() { }

        public void EndInit()
        {
            foreach (var bar in Bars.Where(a => a.DockStyle == BarDockStyle.Standalone && a.StandaloneBarDockControl != null))
                bar.StandaloneBarDockControl.ShowBar(bar, ImageCollection.Of(Images));
        }
    }
}

namespace DevExpress.XtraBars.Ribbon
{
    public enum RibbonControlStyle { Default, Office2013 }
    public enum RibbonControlColorScheme { Default }

    public class RibbonPageGroup
    {
        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public string Name { get; set; }
        public bool ShowCaptionButton { get; set; } = true;
        public string Text { get; set; }
    }

    public class RibbonPageGroupCollection : List<RibbonPageGroup> { }

    public class RibbonPage
    {
        public RibbonPageGroupCollection Groups { get; } = new RibbonPageGroupCollection();
        public string Name { get; set; }
        public string Text { get; set; }
    }

    public class RibbonPageCollection : List<RibbonPage> { }

    public class RibbonToolbar
    {
        public bool ShowCustomizeItem { get; set; } = true;
    }

    // The caption row, then the application button (it shows and hides the backstage view) and the page tabs.
    // While minimized a tab drops its page's items down under it; otherwise the first page's items are shown
    // under the tabs.
    public class RibbonControl : Control, ISupportInitialize, IDXMenuManager
    {
        internal static readonly Color Accent = Color.FromArgb(43, 87, 154);
        private const int CaptionHeight = 26, TabHeight = 26;
        private readonly ToolStrip _pageStrip = new ToolStrip { Dock = DockStyle.Bottom, GripStyle = ToolStripGripStyle.Hidden, Visible = false };
        private readonly Dictionary<RibbonPage, ToolStripDropDown> _pagePopups = new Dictionary<RibbonPage, ToolStripDropDown>();
        private readonly List<KeyValuePair<RibbonPage, Rectangle>> _tabs = new List<KeyValuePair<RibbonPage, Rectangle>>();
        private Rectangle _applicationButton;
        private string _applicationCaption;
        private bool _minimized;

        public RibbonControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Dock = DockStyle.Top;
            Controls.Add(_pageStrip);
            UpdateHeight();
        }

        public Control ApplicationButtonDropDownControl { get; set; }
        public BarAndDockingController Controller { get; set; }
        public BarItem ExpandCollapseItem { get; } = new BarButtonItem();
        public object Images { get; set; }
        public object LargeImages { get; set; }
        public BarItems Items { get; } = new BarItems();
        public int MaxItemId { get; set; }
        public RibbonPageCollection Pages { get; } = new RibbonPageCollection();
        public RibbonControlStyle RibbonStyle { get; set; }
        public DefaultBoolean ShowFullScreenButton { get; set; }
        public bool ShowToolbarCustomizeItem { get; set; }
        public RibbonStatusBar StatusBar { get; set; }
        public RibbonToolbar Toolbar { get; } = new RibbonToolbar();
        public event EventHandler BeforeApplicationButtonContentControlShow;
        public event EventHandler AfterApplicationButtonContentControlHidden;

        // The form's caption.
        public string ApplicationCaption
        {
            get { return _applicationCaption; }
            set
            {
                _applicationCaption = value;
                var form = FindForm();
                if (form != null) form.Text = value;
                Invalidate();
            }
        }

        public bool Minimized
        {
            get { return _minimized; }
            set { _minimized = value; UpdateHeight(); }
        }

        // The backstage view covers the form below the ribbon.
        public void ShowApplicationButtonContentControl()
        {
            var control = ApplicationButtonDropDownControl;
            BeforeApplicationButtonContentControlShow?.Invoke(this, EventArgs.Empty);
            var form = FindForm();
            if (control.Parent != form)
            {
                form.Controls.Add(control);
                control.Dock = DockStyle.Fill;
            }
            control.BringToFront();
            control.Visible = true;
            Invalidate();
        }

        public void HideApplicationButtonContentControl()
        {
            ApplicationButtonDropDownControl.Visible = false;
            AfterApplicationButtonContentControlHidden?.Invoke(this, EventArgs.Empty);
            Invalidate();
        }

        private void UpdateHeight()
        {
            _pageStrip.Visible = !_minimized && Pages.Count > 0;
            if (_pageStrip.Visible && _pageStrip.Items.Count == 0)
                FillPageItems(_pageStrip, Pages[0]);
            Height = CaptionHeight + TabHeight + (_pageStrip.Visible ? _pageStrip.Height : 0);
        }

        private void FillPageItems(ToolStrip strip, RibbonPage page)
        {
            strip.ImageScalingSize = new Size(32, 32);
            var images = ImageCollection.Of(LargeImages);
            foreach (var group in page.Groups)
            {
                if (strip.Items.Count > 0) strip.Items.Add(new ToolStripSeparator());
                foreach (var link in group.ItemLinks.Links)
                    strip.Items.Add(link.Key.CreateToolStripItem(images, link.Key.LargeImageIndex, true));
            }
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            var centered = TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis;
            var captionFont = Controller?.AppearancesRibbon.FormCaption.FontOr(Font) ?? Font;
            TextRenderer.DrawText(g, ApplicationCaption ?? FindForm()?.Text, captionFont, new Rectangle(0, 0, Width, CaptionHeight), ForeColor, centered);
            _applicationButton = new Rectangle(0, CaptionHeight, 64, TabHeight);
            var backstageShown = ApplicationButtonDropDownControl?.Visible == true;
            using (var brush = new SolidBrush(backstageShown ? ControlPaint.Dark(Accent) : Accent))
                g.FillRectangle(brush, _applicationButton);
            TextRenderer.DrawText(g, "FILE", Font, _applicationButton, Color.White, centered);
            _tabs.Clear();
            var x = _applicationButton.Right + 4;
            foreach (var page in Pages)
            {
                var text = (page.Text ?? "").ToUpperInvariant();
                var tab = new Rectangle(x, CaptionHeight, TextRenderer.MeasureText(text, Font).Width + 24, TabHeight);
                TextRenderer.DrawText(g, text, Font, tab, Accent, centered);
                _tabs.Add(new KeyValuePair<RibbonPage, Rectangle>(page, tab));
                x = tab.Right;
            }
            g.DrawLine(SystemPens.ControlDark, 0, Height - 1, Width, Height - 1);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_applicationButton.Contains(e.Location) && ApplicationButtonDropDownControl != null)
            {
                if (ApplicationButtonDropDownControl.Visible) HideApplicationButtonContentControl();
                else ShowApplicationButtonContentControl();
                return;
            }
            foreach (var tab in _tabs.Where(a => _minimized && a.Value.Contains(e.Location)))
            {
                ToolStripDropDown popup;
                if (!_pagePopups.TryGetValue(tab.Key, out popup))
                {
                    _pagePopups[tab.Key] = popup = new ToolStripDropDown();
                    FillPageItems(popup, tab.Key);
                }
                popup.Show(this, new Point(tab.Value.Left, tab.Value.Bottom));
            }
        }

        public void BeginInit() { }
        public void EndInit() { UpdateHeight(); }
    }

    // Shows its items' captions side by side; a Spring item takes the width the others leave.
    public class RibbonStatusBar : Control
    {
        public RibbonStatusBar()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            Dock = DockStyle.Bottom;
            Height = 24;
        }

        public BarItemLinkCollection ItemLinks { get; } = new BarItemLinkCollection();
        public RibbonControl Ribbon { get; set; }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var links = ItemLinks.Links;
            var springs = links.Where(a => (a.Key as BarStaticItem)?.AutoSize == BarStaticItemSize.Spring).Select(a => a.Key).ToList();
            var widths = links.Select(a => springs.Contains(a.Key) ? 0 : a.Key.GetStatusWidth(Font)).ToList();
            var spare = Math.Max(0, Width - widths.Sum());
            var x = 0;
            for (var i = 0; i < links.Count; i++)
            {
                var width = springs.Contains(links[i].Key) ? spare / springs.Count : widths[i];
                if (links[i].Value)
                    e.Graphics.DrawLine(SystemPens.ControlDark, x, 4, x, Height - 4);
                var alignment = links[i].Key.Alignment;
                TextRenderer.DrawText(e.Graphics, links[i].Key.Caption, Font, new Rectangle(x + 6, 0, Math.Max(0, width - 12), Height), ForeColor,
                    TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis |
                    (alignment == StringAlignment.Center ? TextFormatFlags.HorizontalCenter : alignment == StringAlignment.Far ? TextFormatFlags.Right : 0));
                x += width;
            }
            e.Graphics.DrawLine(SystemPens.ControlDark, 0, 0, Width, 0);
        }
    }

    public class RibbonForm : XtraForm
    {
        private FormPainter _borderPainter;

        public RibbonControl Ribbon { get; set; }
        public RibbonStatusBar StatusBar { get; set; }

        protected virtual FormPainter CreateFormBorderPainter() => new RibbonFormPainter(this, LookAndFeel);

        // The frame is the window manager's: the painter is made and kept.
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            _borderPainter = CreateFormBorderPainter();
        }
    }

    public class BackstageViewItemBase
    {
        public object Tag { get; set; }
    }

    public class BackstageViewItem : BackstageViewItemBase
    {
        public string Caption { get; set; }
        public Image Glyph { get; set; }
        public DefaultBoolean AllowGlyphSkinning { get; set; }
    }

    public class BackstageViewTabItem : BackstageViewItem
    {
        public BackstageViewClientControl ContentControl { get; set; }
    }

    public class BackstageViewItemEventArgs : EventArgs
    {
        internal BackstageViewItemEventArgs(BackstageViewItemBase item) { Item = item; }
        public BackstageViewItemBase Item { get; }
    }

    public delegate void BackstageViewItemEventHandler(object sender, BackstageViewItemEventArgs e);

    public class BackstageViewButtonItem : BackstageViewItem
    {
        public string KeyTip { get; set; }
        public event BackstageViewItemEventHandler ItemClick;
        internal void RaiseItemClick(object sender) { ItemClick?.Invoke(sender, new BackstageViewItemEventArgs(this)); }
    }

    public class BackstageViewItemSeparator : BackstageViewItemBase { }

    public class BackstageViewItemCollection : List<BackstageViewItemBase> { }

    public class BackstageViewClientControl : ScrollableControl
    {
        public Color GetBackgroundColor() => BackColor;
    }

    // A pane of items at the left (a back button that hides the view, tabs, buttons, separators) and the
    // selected tab's content control filling the rest. The view starts hidden.
    public class BackstageViewControl : Control, ISupportInitialize
    {
        private const int PaneWidth = 170, ItemHeight = 34;
        private readonly List<KeyValuePair<BackstageViewItemBase, Rectangle>> _itemBounds = new List<KeyValuePair<BackstageViewItemBase, Rectangle>>();
        private Rectangle _backButton;
        private BackstageViewTabItem _selectedTab;

        public BackstageViewControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.ResizeRedraw, true);
            BackColor = SystemColors.Window;
            Visible = false;
        }

        public BackstageViewItemCollection Items { get; } = new BackstageViewItemCollection();
        public RibbonControlColorScheme ColorScheme { get; set; }
        public BarAndDockingController Controller { get; set; }
        public RibbonControl Ribbon { get; set; }

        public BackstageViewTabItem SelectedTab
        {
            get { return _selectedTab; }
            set
            {
                if (value == _selectedTab) return;
                if (_selectedTab?.ContentControl != null) _selectedTab.ContentControl.Visible = false;
                _selectedTab = value;
                if (value?.ContentControl != null)
                {
                    value.ContentControl.Bounds = ContentBounds;
                    value.ContentControl.Visible = true;
                }
                Invalidate();
            }
        }

        public void BeginUpdate() { SuspendLayout(); }

        public void EndUpdate()
        {
            ResumeLayout();
            Invalidate();
        }

        private Rectangle ContentBounds => new Rectangle(PaneWidth, 0, Math.Max(0, Width - PaneWidth), Height);

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            foreach (Control control in Controls)
                control.Bounds = ContentBounds;
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            var g = e.Graphics;
            using (var pane = new SolidBrush(RibbonControl.Accent))
                g.FillRectangle(pane, 0, 0, PaneWidth, Height);
            _backButton = new Rectangle(12, 12, 32, 32);
            using (var pen = new Pen(Color.White, 2))
            {
                g.DrawEllipse(pen, _backButton);
                g.DrawLine(pen, 20, 28, 36, 28);
                g.DrawLine(pen, 20, 28, 27, 21);
                g.DrawLine(pen, 20, 28, 27, 35);
            }
            _itemBounds.Clear();
            var y = _backButton.Bottom + 16;
            using (var font = new Font(Font.FontFamily, Font.Size + 2))
            {
                foreach (var item in Items)
                {
                    if (item is BackstageViewItemSeparator)
                    {
                        g.DrawLine(Pens.LightSteelBlue, 16, y + 6, PaneWidth - 16, y + 6);
                        y += 12;
                        continue;
                    }
                    var viewItem = (BackstageViewItem)item;
                    var bounds = new Rectangle(0, y, PaneWidth, ItemHeight);
                    if (item == _selectedTab)
                        using (var selected = new SolidBrush(ControlPaint.Dark(RibbonControl.Accent)))
                            g.FillRectangle(selected, bounds);
                    var x = 24;
                    if (viewItem.Glyph != null)
                    {
                        g.DrawImage(viewItem.Glyph, x, y + (ItemHeight - 16) / 2, 16, 16);
                        x += 24;
                    }
                    TextRenderer.DrawText(g, viewItem.Caption, font, new Rectangle(x, y, PaneWidth - x, ItemHeight), Color.White,
                        TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
                    _itemBounds.Add(new KeyValuePair<BackstageViewItemBase, Rectangle>(item, bounds));
                    y += ItemHeight;
                }
            }
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            if (_backButton.Contains(e.Location))
            {
                Ribbon?.HideApplicationButtonContentControl();
                return;
            }
            var item = _itemBounds.FirstOrDefault(a => a.Value.Contains(e.Location)).Key;
            if (item is BackstageViewTabItem tab) SelectedTab = tab;
            (item as BackstageViewButtonItem)?.RaiseItemClick(this);
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraBars.Ribbon.Drawing
{
    public static class BackstageViewPainter
    {
        // The view has no corner image to draw over its pages.
        public static void DrawBackstageViewImage(PaintEventArgs e, Control c, BackstageViewControl view) { }
    }
}
