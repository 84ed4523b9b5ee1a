// Stand-in for the DevExpress WinForms controls (DevExpress.XtraEditors): editors, labels, buttons, panels, the
// split container, forms and message boxes, built on plain WinForms controls. Repository items hold an editor's
// settings and are shared by the standalone editors and the grid's cells; editors find their repository item
// type by name in the editor registry.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.Utils.Menu;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Registrator;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder }
    public enum ButtonPredefines { Glyph, Close, Combo, SpinDown, SpinUp }
    public enum ProgressViewStyle { Broken, Solid }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }

    public class ButtonPressedEventArgs : EventArgs
    {
        public ButtonPressedEventArgs(EditorButton button) { Button = button; }
        public EditorButton Button { get; }
    }

    public delegate void ButtonPressedEventHandler(object sender, ButtonPressedEventArgs e);

    public class CustomDisplayTextEventArgs : EventArgs
    {
        internal CustomDisplayTextEventArgs(string displayText) { DisplayText = displayText; }

        public string DisplayText { get; set; }
    }

    public delegate void CustomDisplayTextEventHandler(object sender, CustomDisplayTextEventArgs e);

    public class EditorButton
    {
        private readonly int _width = -1;

        public EditorButton(ButtonPredefines kind) { Kind = kind; }

        public EditorButton(ButtonPredefines kind, string caption, int width, bool enabled, bool visible, bool isLeft,
            ImageLocation imageLocation, Image image, KeyShortcut shortcut, AppearanceObject appearance, string toolTip,
            object tag, SuperToolTip superTip, bool enableImageTransparency) : this(kind)
        {
            Caption = caption;
            _width = width;
            Visible = visible;
            Image = image;
        }

        public ButtonPredefines Kind { get; }
        public string Caption { get; set; }
        public Image Image { get; set; }
        internal bool Visible { get; } = true;

        internal int GetWidth(Font font, int height)
        {
            if (_width > 0) return _width;
            if (!string.IsNullOrEmpty(Caption)) return TextRenderer.MeasureText(Caption, font).Width + 16;
            return Image != null ? Math.Max(Image.Width + 8, height) : 18;
        }

        internal void Draw(Graphics g, Rectangle r, Font font)
        {
            switch (Kind)
            {
                case ButtonPredefines.Close:
                    ControlPaint.DrawCaptionButton(g, r, CaptionButton.Close, ButtonState.Normal);
                    return;
                case ButtonPredefines.SpinUp:
                case ButtonPredefines.SpinDown:
                    ControlPaint.DrawScrollButton(g, r, Kind == ButtonPredefines.SpinUp ? ScrollButton.Up : ScrollButton.Down, ButtonState.Normal);
                    return;
                case ButtonPredefines.Combo:
                    ControlPaint.DrawComboButton(g, r, ButtonState.Normal);
                    return;
            }
            ButtonRenderer.DrawButton(g, r, PushButtonState.Normal);
            if (Image != null)
                g.DrawImage(Image, r.Left + (r.Width - Image.Width) / 2, r.Top + (r.Height - Image.Height) / 2, Image.Width, Image.Height);
            if (!string.IsNullOrEmpty(Caption))
                TextRenderer.DrawText(g, Caption, font, r, SystemColors.ControlText,
                    TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis | TextFormatFlags.NoPrefix);
        }
    }

    public class EditorButtonCollection : Collection<EditorButton>
    {
        private readonly RepositoryItem _owner;

        internal EditorButtonCollection(RepositoryItem owner) { _owner = owner; }

        public void AddRange(EditorButton[] buttons)
        {
            foreach (var button in buttons)
                Add(button);
        }

        protected override void InsertItem(int index, EditorButton item)
        {
            base.InsertItem(index, item);
            _owner.OnChanged();
        }
    }

    public class ImageComboBoxItem
    {
        public ImageComboBoxItem(string description, object value, int imageIndex)
        {
            Description = description;
            Value = value;
            ImageIndex = imageIndex;
        }

        public string Description { get; }
        public object Value { get; }
        public int ImageIndex { get; }
        public override string ToString() => Description;
    }

    public class ImageComboBoxItemCollection : IEnumerable
    {
        private readonly List<ImageComboBoxItem> _items = new List<ImageComboBoxItem>();
        private readonly RepositoryItem _owner;

        internal ImageComboBoxItemCollection(RepositoryItem owner) { _owner = owner; }

        public int Count => _items.Count;

        public ImageComboBoxItem this[int index]
        {
            get { return _items[index]; }
            set { _items[index] = value; _owner.OnChanged(); }
        }

        public void Insert(int index, ImageComboBoxItem item) { _items.Insert(index, item); _owner.OnChanged(); }
        public void RemoveAt(int index) { _items.RemoveAt(index); _owner.OnChanged(); }
        public void Clear() { _items.Clear(); _owner.OnChanged(); }
        public IEnumerator GetEnumerator() => _items.GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    public class RepositoryItem : Component, ISupportInitialize
    {
        private int _updating;
        private BorderStyles _borderStyle;

        // Raised when a setting an editor shows has changed (after EndUpdate when updating).
        internal event EventHandler Changed;

        public string Name { get; set; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public AppearanceObject AppearanceFocused { get; } = new AppearanceObject();
        public DefaultBoolean AllowHtmlDraw { get; set; }
        public bool AutoHeight { get; set; } = true;
        public bool ReadOnly { get; set; }
        public event CustomDisplayTextEventHandler CustomDisplayText;

        public BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; OnChanged(); }
        }

        public void BeginUpdate() { _updating++; }

        public void EndUpdate()
        {
            _updating--;
            OnChanged();
        }

        public void BeginInit() { BeginUpdate(); }
        public void EndInit() { EndUpdate(); }

        internal void OnChanged()
        {
            if (_updating == 0)
                Changed?.Invoke(this, EventArgs.Empty);
        }

        internal string GetDisplayText(string text)
        {
            var e = new CustomDisplayTextEventArgs(text);
            CustomDisplayText?.Invoke(this, e);
            return e.DisplayText;
        }
    }

    public class RepositoryItemTextEdit : RepositoryItem { }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        private TextEditStyles _textEditStyle;

        public virtual string EditorTypeName => "ButtonEdit";
        public RepositoryItemButtonEdit() { Buttons = new EditorButtonCollection(this); }

        public EditorButtonCollection Buttons { get; }
        public event ButtonPressedEventHandler ButtonClick;

        public TextEditStyles TextEditStyle
        {
            get { return _textEditStyle; }
            set { _textEditStyle = value; OnChanged(); }
        }

        internal void RaiseButtonClick(object sender, EditorButton button) { ButtonClick?.Invoke(sender, new ButtonPressedEventArgs(button)); }

        // The buttons' places within the editor's bounds: they share the whole width when the text box is hidden,
        // otherwise they stand at the right in their order.
        internal List<KeyValuePair<EditorButton, Rectangle>> GetButtonBounds(Rectangle r, Font font)
        {
            var buttons = Buttons.Where(b => b.Visible).ToList();
            var result = new List<KeyValuePair<EditorButton, Rectangle>>();
            var right = r.Right;
            for (var i = buttons.Count - 1; i >= 0; i--)
            {
                var width = TextEditStyle == TextEditStyles.HideTextEditor
                    ? right - r.Left - r.Width * i / buttons.Count
                    : buttons[i].GetWidth(font, r.Height);
                right -= width;
                result.Insert(0, new KeyValuePair<EditorButton, Rectangle>(buttons[i], new Rectangle(right, r.Top, width, r.Height)));
            }
            return result;
        }
    }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        private string _caption;

        public string Caption
        {
            get { return _caption; }
            set { _caption = value; OnChanged(); }
        }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public bool AllowFocused { get; set; } = true;
        public int DropDownItemHeight { get; set; }
        public int DropDownRows { get; set; } = 7;
    }

    public class RepositoryItemImageComboBox : RepositoryItemComboBox
    {
        public RepositoryItemImageComboBox() { Items = new ImageComboBoxItemCollection(this); }

        public override string EditorTypeName => "ImageComboBoxEdit";
        public ImageComboBoxItemCollection Items { get; }
        public object SmallImages { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem { }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        public Padding ProgressPadding { get; set; }
        public ProgressViewStyle ProgressViewStyle { get; set; }
        public bool ShowTitle { get; set; }
    }

    public class RepositoryItemCollection : List<RepositoryItem> { }
}

namespace DevExpress.XtraEditors.CustomEditor
{
    public class AnyControlEditViewInfo { }

    // A control shown in a grid cell: the grid puts one instance (the control or a clone of it) over each shown
    // cell and gives it the cell's value.
    public interface IAnyControlEdit
    {
        object EditValue { get; set; }
        void SetupAsEditControl();
    }

    public class RepositoryItemAnyControl : RepositoryItem
    {
        public IAnyControlEdit Control { get; set; }

        public static string GetBasicDisplayText(object editValue) => editValue == null ? "" : editValue.ToString();
    }
}

namespace DevExpress.XtraEditors.Registrator
{
    public class EditorClassInfo
    {
        private readonly Type _repositoryType;

        public EditorClassInfo(string name, Type editorType, Type repositoryType)
        {
            Name = name;
            _repositoryType = repositoryType;
        }

        public string Name { get; }

        internal RepositoryItem CreateRepositoryItem() => (RepositoryItem)Activator.CreateInstance(_repositoryType);
    }

    public class EditorClassInfoCollection : Collection<EditorClassInfo>
    {
        public EditorClassInfo this[string name] => this.Last(a => a.Name == name);
    }

    // Maps an editor's EditorTypeName to its repository item type; every editor makes its Properties from here.
    public class EditorRegistrationInfo
    {
        private EditorRegistrationInfo()
        {
            Editors.Add(new EditorClassInfo("TextEdit", typeof(TextEdit), typeof(RepositoryItemTextEdit)));
            Editors.Add(new EditorClassInfo("ButtonEdit", typeof(ButtonEdit), typeof(RepositoryItemButtonEdit)));
            Editors.Add(new EditorClassInfo("ImageComboBoxEdit", typeof(ImageComboBoxEdit), typeof(RepositoryItemImageComboBox)));
            Editors.Add(new EditorClassInfo("CheckEdit", typeof(CheckEdit), typeof(RepositoryItemCheckEdit)));
        }

        public static EditorRegistrationInfo Default { get; } = new EditorRegistrationInfo();
        public EditorClassInfoCollection Editors { get; } = new EditorClassInfoCollection();
    }
}

namespace DevExpress.XtraEditors
{
    public enum FindMode { Default, Always }
    public enum FormBorderEffect { Default, Glow }
    public enum ImageLocation { Default, MiddleCenter }
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical }
    public enum LabelLineOrientation { Default, Horizontal }
    public enum LineLocation { Default, Top, Bottom, Left, Right, Center }

    public abstract class BaseEdit : Control
    {
        private readonly System.Windows.Forms.ToolTip _toolTip = new System.Windows.Forms.ToolTip();
        private readonly RepositoryItem _properties;
        private string _toolTipText;

        protected BaseEdit()
        {
            _properties = EditorRegistrationInfo.Default.Editors[EditorTypeName].CreateRepositoryItem();
            _properties.Changed += (s, e) => OnPropertiesChanged();
        }

        public abstract string EditorTypeName { get; }
        public RepositoryItem Properties => _properties;
        protected override Size DefaultSize => new Size(100, 20);
        public abstract object EditValue { get; set; }
        public event EventHandler EditValueChanged;
        public IDXMenuManager MenuManager { get; set; }
        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
        public bool EditorContainsFocus => ContainsFocus;

        public string ToolTip
        {
            get { return _toolTipText; }
            set
            {
                _toolTipText = value;
                _toolTip.SetToolTip(this, value);
                foreach (Control c in Controls)
                    _toolTip.SetToolTip(c, value);
            }
        }

        protected void OnEditValueChanged() { EditValueChanged?.Invoke(this, EventArgs.Empty); }

        protected virtual void OnPropertiesChanged() { }

        // Keys pressed in the inner control are the editor's keys.
        protected void Forward(Control inner)
        {
            inner.KeyDown += (s, e) => OnKeyDown(e);
            inner.KeyUp += (s, e) => OnKeyUp(e);
            inner.KeyPress += (s, e) => OnKeyPress(e);
        }

        protected override void OnGotFocus(EventArgs e)
        {
            base.OnGotFocus(e);
            if (Controls.Count > 0)
                Controls[0].Focus();
        }
    }

    public class TextEdit : BaseEdit
    {
        internal readonly TextBox Box = new TextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.FixedSingle };

        public TextEdit()
        {
            Controls.Add(Box);
            Forward(Box);
            Box.TextChanged += (s, e) =>
            {
                OnTextChanged(e);
                OnEditValueChanged();
            };
        }

        public override string EditorTypeName => "TextEdit";
        public new RepositoryItemTextEdit Properties => (RepositoryItemTextEdit)base.Properties;

        public override string Text
        {
            get { return Box.Text; }
            set { Box.Text = value; }
        }

        public override object EditValue
        {
            get { return Text; }
            set { Text = value == null ? "" : value.ToString(); }
        }

        public int SelectionStart
        {
            get { return Box.SelectionStart; }
            set { Box.SelectionStart = value; }
        }

        public int SelectionLength
        {
            get { return Box.SelectionLength; }
            set { Box.SelectionLength = value; }
        }

        public void SelectAll() { Box.SelectAll(); }

        protected override void OnPropertiesChanged()
        {
            Box.BorderStyle = base.Properties.BorderStyle == BorderStyles.NoBorder ? BorderStyle.None : BorderStyle.FixedSingle;
        }
    }

    public class ButtonEdit : TextEdit
    {
        public override string EditorTypeName => "ButtonEdit";
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;

        public event ButtonPressedEventHandler ButtonClick
        {
            add { Properties.ButtonClick += value; }
            remove { Properties.ButtonClick -= value; }
        }

        public ButtonEdit() { Box.Dock = DockStyle.None; }

        // The text box takes what the buttons leave.
        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            var buttons = Properties.GetButtonBounds(ClientRectangle, Font);
            Box.SetBounds(0, 0, buttons.Count > 0 ? buttons[0].Value.Left : Width, Height);
        }

        protected override void OnPropertiesChanged()
        {
            base.OnPropertiesChanged();
            Box.ReadOnly = Properties.TextEditStyle != TextEditStyles.Standard;
            Box.Visible = Properties.TextEditStyle != TextEditStyles.HideTextEditor;
            PerformLayout();
            Invalidate();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            foreach (var b in Properties.GetButtonBounds(ClientRectangle, Font))
                b.Key.Draw(e.Graphics, b.Value, Font);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            foreach (var b in Properties.GetButtonBounds(ClientRectangle, Font))
                if (b.Value.Contains(e.Location))
                    Properties.RaiseButtonClick(this, b.Key);
        }
    }

    public abstract class ComboBoxEdit : BaseEdit
    {
        internal readonly ComboBox Combo = new ComboBox { Dock = DockStyle.Fill, DropDownStyle = ComboBoxStyle.DropDownList, DrawMode = DrawMode.OwnerDrawFixed };
        private protected bool Syncing;

        protected ComboBoxEdit()
        {
            Controls.Add(Combo);
            Forward(Combo);
            Combo.SelectedIndexChanged += (s, e) =>
            {
                if (Syncing) return;
                SelectedValueChanged?.Invoke(this, e);
                OnEditValueChanged();
            };
        }

        public object SelectedItem
        {
            get { return Combo.SelectedItem; }
            set { Combo.SelectedItem = value; }
        }

        // An index past the items selects nothing.
        public int SelectedIndex
        {
            get { return Combo.SelectedIndex; }
            set { Combo.SelectedIndex = value < Combo.Items.Count ? value : -1; }
        }

        public event EventHandler SelectedValueChanged;
    }

    public class ImageComboBoxEdit : ComboBoxEdit
    {
        public ImageComboBoxEdit() { Combo.DrawItem += ComboDrawItem; }

        public override string EditorTypeName => "ImageComboBoxEdit";
        public new RepositoryItemImageComboBox Properties => (RepositoryItemImageComboBox)base.Properties;

        public override object EditValue
        {
            get { return (SelectedItem as ImageComboBoxItem)?.Value; }
            set { SelectedItem = Properties.Items.Cast<ImageComboBoxItem>().FirstOrDefault(a => Equals(a.Value, value)); }
        }

        protected override void OnPropertiesChanged()
        {
            Syncing = true;
            var selected = Combo.SelectedItem;
            Combo.Items.Clear();
            Combo.Items.AddRange(Properties.Items.Cast<object>().ToArray());
            if (selected != null && Combo.Items.Contains(selected))
                Combo.SelectedItem = selected;
            Syncing = false;
            if (Properties.DropDownItemHeight > 0)
                Combo.ItemHeight = Properties.DropDownItemHeight;
            Combo.MaxDropDownItems = Math.Max(1, Properties.DropDownRows);
            Combo.DropDownWidth = Properties.Items.Cast<ImageComboBoxItem>()
                .Select(a => TextRenderer.MeasureText(a.Description, Font).Width + 40)
                .DefaultIfEmpty(Width).Max();
        }

        private void ComboDrawItem(object sender, DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0) return;
            var item = (ImageComboBoxItem)Combo.Items[e.Index];
            var image = ImageCollection.Of(Properties.SmallImages)?.Images[item.ImageIndex];
            var x = e.Bounds.Left + 2;
            if (image != null)
            {
                e.Graphics.DrawImage(image, x, e.Bounds.Top + (e.Bounds.Height - image.Height) / 2, image.Width, image.Height);
                x += image.Width + 4;
            }
            TextRenderer.DrawText(e.Graphics, item.Description, e.Font, new Rectangle(x, e.Bounds.Top, e.Bounds.Right - x, e.Bounds.Height),
                e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.NoPrefix | TextFormatFlags.EndEllipsis);
        }
    }

    public class CheckEdit : BaseEdit
    {
        private readonly CheckBox _box = new CheckBox { Dock = DockStyle.Fill };

        public CheckEdit()
        {
            Controls.Add(_box);
            Forward(_box);
            _box.CheckedChanged += (s, e) =>
            {
                CheckedChanged?.Invoke(this, e);
                OnEditValueChanged();
            };
        }

        public override string EditorTypeName => "CheckEdit";
        public new RepositoryItemCheckEdit Properties => (RepositoryItemCheckEdit)base.Properties;
        public event EventHandler CheckedChanged;

        public bool Checked
        {
            get { return _box.Checked; }
            set { _box.Checked = value; }
        }

        public override object EditValue
        {
            get { return Checked; }
            set { Checked = value as bool? ?? false; }
        }

        protected override void OnPropertiesChanged() { _box.Text = Properties.Caption; }
    }

    public class LabelControlAppearanceObject : AppearanceObject { }

    public class HyperlinkLabelControlAppearanceObject : LabelControlAppearanceObject
    {
        public Color LinkColor { get; set; }
        public Color VisitedColor { get; set; }
    }

    // A painted label: its text may carry <b> and <href=address> tags (AllowHtmlString); a click on a link raises
    // HyperlinkClick with the address. It sizes itself to the text by AutoSizeMode and can draw a rule.
    public class LabelControl : Control
    {
        private protected readonly HyperlinkLabelControlAppearanceObject LabelAppearance = new HyperlinkLabelControlAppearanceObject();
        private readonly List<KeyValuePair<Rectangle, string>> _links = new List<KeyValuePair<Rectangle, string>>();
        private LabelAutoSizeMode _autoSizeMode;
        private bool _lineVisible, _allowHtmlString, _useMnemonic = true;
        private Color _lineColor;
        private LineLocation _lineLocation;

        private struct Run
        {
            public string Text;
            public bool Bold;
            public string Link;
        }

        public LabelControl()
        {
            SetStyle(ControlStyles.UserPaint | ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer |
                     ControlStyles.ResizeRedraw, true);
            SetStyle(ControlStyles.Selectable, false);
            TabStop = false;
            LabelAppearance.Changed += (s, e) => Changed();
        }

        public LabelControlAppearanceObject Appearance => LabelAppearance;
        public LabelAutoSizeMode AutoSizeMode { get { return _autoSizeMode; } set { _autoSizeMode = value; Changed(); } }
        public Color LineColor { get { return _lineColor; } set { _lineColor = value; Changed(); } }
        public LineLocation LineLocation { get { return _lineLocation; } set { _lineLocation = value; Changed(); } }
        public LabelLineOrientation LineOrientation { get; set; }
        public bool LineVisible { get { return _lineVisible; } set { _lineVisible = value; Changed(); } }
        public bool ShowLineShadow { get; set; }
        public bool AllowHtmlString { get { return _allowHtmlString; } set { _allowHtmlString = value; Changed(); } }
        public bool UseMnemonic { get { return _useMnemonic; } set { _useMnemonic = value; Changed(); } }
        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
        public event HyperlinkClickEventHandler HyperlinkClick;

        private protected virtual bool WholeTextIsLink => false;

        private static readonly Graphics Measuring = Graphics.FromImage(new Bitmap(1, 1));

        // Runs are measured with their trailing spaces, so that the next run starts after them.
        private StringFormat CreateFormat()
        {
            var format = (StringFormat)StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= StringFormatFlags.MeasureTrailingSpaces | StringFormatFlags.NoWrap;
            format.HotkeyPrefix = UseMnemonic ? System.Drawing.Text.HotkeyPrefix.Show : System.Drawing.Text.HotkeyPrefix.None;
            return format;
        }
        private Font TextFont => LabelAppearance.FontOr(Font);

        private void Changed()
        {
            if (_autoSizeMode != LabelAutoSizeMode.None && Text.Length > 0)
            {
                var lines = Parse();
                var lineSizes = lines.Select(MeasureLine).ToList();
                if (_autoSizeMode != LabelAutoSizeMode.Vertical)
                    Width = lineSizes.Max() + Padding.Horizontal;
                if (_autoSizeMode == LabelAutoSizeMode.Default || _autoSizeMode == LabelAutoSizeMode.Vertical)
                    Height = lines.Count * TextFont.Height + Padding.Vertical;
            }
            Invalidate();
        }

        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); Changed(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); Changed(); }
        protected override void OnPaddingChanged(EventArgs e) { base.OnPaddingChanged(e); Changed(); }

        private List<List<Run>> Parse()
        {
            var lines = new List<List<Run>> { new List<Run>() };
            var bold = false;
            var link = WholeTextIsLink ? Text : null;
            foreach (var part in AllowHtmlString ? Regex.Split(Text, "(<[^>]*>)") : new[] { Text })
            {
                if (AllowHtmlString && part.StartsWith("<") && part.EndsWith(">"))
                {
                    var tag = part.Substring(1, part.Length - 2).Trim();
                    if (tag == "b") bold = true;
                    else if (tag == "/b") bold = false;
                    else if (tag.StartsWith("href=")) link = tag.Substring(5).Trim('"');
                    else if (tag == "/href") link = WholeTextIsLink ? Text : null;
                    continue;
                }
                var pieces = part.Replace("\r\n", "\n").Split('\n');
                for (var i = 0; i < pieces.Length; i++)
                {
                    if (i > 0) lines.Add(new List<Run>());
                    if (pieces[i].Length > 0) lines[lines.Count - 1].Add(new Run { Text = pieces[i], Bold = bold, Link = link });
                }
            }
            return lines;
        }

        private int MeasureLine(List<Run> line) => line.Sum(r => MeasureRun(r).Width);

        private Size MeasureRun(Run r)
        {
            using (var bold = new Font(TextFont, FontStyle.Bold))
            using (var format = CreateFormat())
                return Size.Ceiling(Measuring.MeasureString(r.Text, r.Bold ? bold : TextFont, PointF.Empty, format));
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            _links.Clear();
            var lines = Parse();
            var font = TextFont;
            var area = new Rectangle(Padding.Left, Padding.Top, Width - Padding.Horizontal, Height - Padding.Vertical);
            var total = Text.Length == 0 ? 0 : lines.Count * font.Height;
            var options = LabelAppearance.TextOptions;
            var y = options.VAlignment == VertAlignment.Center ? area.Top + (area.Height - total) / 2
                : options.VAlignment == VertAlignment.Bottom ? area.Bottom - total : area.Top;
            var textRight = area.Left;
            using (var bold = new Font(font, FontStyle.Bold))
            using (var format = CreateFormat())
            {
                foreach (var line in lines)
                {
                    var width = MeasureLine(line);
                    var x = options.HAlignment == HorzAlignment.Center ? area.Left + (area.Width - width) / 2
                        : options.HAlignment == HorzAlignment.Far ? area.Right - width : area.Left;
                    foreach (var run in line)
                    {
                        var rect = new Rectangle(new Point(x, y), MeasureRun(run));
                        var color = run.Link != null
                            ? (LabelAppearance.LinkColor.IsEmpty ? Color.Blue : LabelAppearance.LinkColor)
                            : LabelAppearance.ForeColorOr(ForeColor);
                        using (var brush = new SolidBrush(color))
                            e.Graphics.DrawString(run.Text, run.Bold ? bold : font, brush, rect.Location, format);
                        if (run.Link != null)
                            _links.Add(new KeyValuePair<Rectangle, string>(rect, run.Link));
                        x = rect.Right;
                    }
                    textRight = Math.Max(textRight, x);
                    y += font.Height;
                }
            }
            if (!LineVisible) return;
            using (var pen = new Pen(LineColor.IsEmpty ? SystemColors.ControlDark : LineColor))
            {
                if (LineLocation == LineLocation.Bottom) e.Graphics.DrawLine(pen, 0, Height - 1, Width, Height - 1);
                else if (LineLocation == LineLocation.Top) e.Graphics.DrawLine(pen, 0, 0, Width, 0);
                else e.Graphics.DrawLine(pen, Text.Length == 0 ? 0 : textRight + 4, Height / 2, Width, Height / 2);
            }
        }

        private string LinkAt(Point p) => _links.FirstOrDefault(a => a.Key.Contains(p)).Value;

        protected virtual void UpdateHyperlinkCursor(MouseEventArgs e)
        {
            Cursor = LinkAt(e.Location) != null ? Cursors.Hand : Cursors.Default;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            UpdateHyperlinkCursor(e);
        }

        protected override void OnMouseClick(MouseEventArgs e)
        {
            base.OnMouseClick(e);
            var link = LinkAt(e.Location);
            if (link != null)
                HyperlinkClick?.Invoke(this, new HyperlinkClickEventArgs { Link = link });
        }
    }

    // A label whose whole text is one link.
    public class HyperlinkLabelControl : LabelControl
    {
        public new HyperlinkLabelControlAppearanceObject Appearance => LabelAppearance;
        private protected override bool WholeTextIsLink => true;
    }

    public class SimpleButton : Button { }

    public class PanelControl : Panel, ISupportInitialize
    {
        private BorderStyles _borderStyle;

        public PanelControl() { base.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle; }

        public new BorderStyles BorderStyle
        {
            get { return _borderStyle; }
            set
            {
                _borderStyle = value;
                base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle;
            }
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XtraScrollableControl : ScrollableControl { }

    public class SplitGroupPanel : Panel { }

    // Two panels side by side; Panel1 keeps its width when the control is resized.
    public class SplitContainerControl : Control, ISupportInitialize
    {
        private readonly SplitContainer _split = new SplitContainer { Dock = DockStyle.Fill, FixedPanel = FixedPanel.Panel1 };
        private int _position = 100;

        public SplitContainerControl()
        {
            _split.Panel1.Controls.Add(Panel1);
            _split.Panel2.Controls.Add(Panel2);
            Controls.Add(_split);
            _split.SplitterMoved += (s, e) =>
            {
                _position = _split.SplitterDistance;
                SplitterPositionChanged?.Invoke(this, EventArgs.Empty);
            };
        }

        public SplitGroupPanel Panel1 { get; } = new SplitGroupPanel { Dock = DockStyle.Fill };
        public SplitGroupPanel Panel2 { get; } = new SplitGroupPanel { Dock = DockStyle.Fill };
        public Rectangle SplitterBounds => _split.SplitterRectangle;
        public event EventHandler SplitterPositionChanged;

        public int SplitterPosition
        {
            get { return _position; }
            set { _position = value; ApplyPosition(); }
        }

        // The position waits until the control is wide enough to take it.
        private void ApplyPosition()
        {
            if (_split.Width > _position + _split.SplitterWidth + _split.Panel2MinSize && _split.SplitterDistance != _position)
                _split.SplitterDistance = _position;
        }

        protected override void OnLayout(LayoutEventArgs e)
        {
            base.OnLayout(e);
            ApplyPosition();
        }

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class XtraForm : Form
    {
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel => UserLookAndFeel.Default;
        public FormBorderEffect FormBorderEffect { get; set; }
    }

    public static class XtraMessageBox
    {
        public static DialogResult Show(string text, string caption) => MessageBox.Show(text, caption);
        public static DialogResult Show(string text, string caption, MessageBoxButtons buttons) => MessageBox.Show(text, caption, buttons);
        public static DialogResult Show(IWin32Window owner, string text, string caption) => MessageBox.Show(owner, text, caption);

        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon)
            => MessageBox.Show(owner, text, caption, buttons, icon);
    }

    public class XtraMessageBoxArgs
    {
        public XtraMessageBoxArgs(IWin32Window owner, string text, string caption, DialogResult[] buttons, Icon icon, int defaultButtonIndex)
        {
            Owner = owner;
            Text = text;
            Caption = caption;
            Buttons = buttons;
            Icon = icon;
            DefaultButtonIndex = defaultButtonIndex;
        }

        internal IWin32Window Owner { get; }
        internal string Text { get; }
        internal string Caption { get; }
        internal DialogResult[] Buttons { get; }
        internal Icon Icon { get; }
        internal int DefaultButtonIndex { get; }
    }

    // A modal box with the message, the icon and one button per result, right-aligned in their order.
    public class XtraMessageBoxForm : XtraForm
    {
        public DialogResult ShowMessageBoxDialog(XtraMessageBoxArgs args)
        {
            Text = args.Caption;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            StartPosition = args.Owner == null ? FormStartPosition.CenterScreen : FormStartPosition.CenterParent;
            var left = 12;
            if (args.Icon != null)
            {
                Controls.Add(new PictureBox { Image = args.Icon.ToBitmap(), Location = new Point(12, 12), Size = args.Icon.Size });
                left += args.Icon.Width + 12;
            }
            var size = TextRenderer.MeasureText(args.Text, Font, new Size(420, 0), TextFormatFlags.WordBreak);
            size.Width += 8;
            Controls.Add(new Label { Text = args.Text, Location = new Point(left, 12), Size = size });
            var top = Math.Max(size.Height, 32) + 24;
            var width = Math.Max(left + size.Width + 12, args.Buttons.Length * 81 + 12);
            ClientSize = new Size(width, top + 35);
            for (var i = 0; i < args.Buttons.Length; i++)
            {
                var button = new SimpleButton
                {
                    Text = args.Buttons[i].ToString(),
                    DialogResult = args.Buttons[i],
                    Size = new Size(75, 23),
                    Location = new Point(width - 81 * (args.Buttons.Length - i), top)
                };
                Controls.Add(button);
                if (i == args.DefaultButtonIndex) AcceptButton = button;
                if (args.Buttons[i] == DialogResult.Cancel) CancelButton = button;
            }
            return ShowDialog(args.Owner);
        }
    }
}
