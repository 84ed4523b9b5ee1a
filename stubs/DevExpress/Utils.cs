// Stand-in for the DevExpress WinForms controls (DevExpress.Utils, .Data, .LookAndFeel, .Skins): appearances,
// image collections, the flyout panel, the taskbar assistant and the look-and-feel types, on plain WinForms.
// There are no skins here: every control draws in the system colours.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Skins;
using DevExpress.Utils.Win;

namespace DevExpress.Data
{
    public enum UnboundColumnType { Bound, Object }
}

namespace DevExpress.Skins
{
    public interface ISkinProvider { }

    public static class SkinManager
    {
        // No form skins here: forms keep the window manager's frame.
        public static void EnableFormSkins() { }
    }
}

namespace DevExpress.Skins.XtraForm
{
    public class FormPainter
    {
        public FormPainter(Control owner, ISkinProvider provider) { }
    }

    public class RibbonFormPainter : FormPainter
    {
        public RibbonFormPainter(XtraBars.Ribbon.RibbonForm form, ISkinProvider provider) : base(form, provider) { }
    }
}

namespace DevExpress.LookAndFeel
{
    public class UserLookAndFeel : ISkinProvider
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();

        // The skin name is accepted; the stand-in has no skins.
        public void SetSkinStyle(string skinName) { }
    }

    public static class LookAndFeelHelper
    {
        // Without skins the colour of the skin in use is the system colour itself.
        public static Color GetSystemColor(ISkinProvider lookAndFeel, Color systemColor) => systemColor;
    }
}

namespace DevExpress.Utils
{
    public enum DefaultBoolean { True, False, Default }
    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum Trimming { Default, EllipsisCharacter }

    public class TextOptions
    {
        public HorzAlignment HAlignment { get; set; }
        public VertAlignment VAlignment { get; set; }
        public Trimming Trimming { get; set; }

        internal TextFormatFlags Flags(VertAlignment defaultV)
        {
            var f = TextFormatFlags.NoPrefix | TextFormatFlags.SingleLine | TextFormatFlags.EndEllipsis;
            f |= HAlignment == HorzAlignment.Center ? TextFormatFlags.HorizontalCenter : HAlignment == HorzAlignment.Far ? TextFormatFlags.Right : 0;
            var v = VAlignment == VertAlignment.Default ? defaultV : VAlignment;
            return f | (v == VertAlignment.Center ? TextFormatFlags.VerticalCenter : v == VertAlignment.Bottom ? TextFormatFlags.Bottom : 0);
        }
    }

    public class AppearanceOptions
    {
        public bool UseBorderColor { get; set; }
        public bool UseFont { get; set; }
        public bool UseImage { get; set; }
        public bool UseTextOptions { get; set; }
    }

    public class AppearanceObject
    {
        private Font _font;
        private Color _foreColor;

        internal event EventHandler Changed;

        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();
        public Color BackColor2 { get; set; }
        public Color BorderColor { get; set; }

        public Color ForeColor
        {
            get { return _foreColor; }
            set { _foreColor = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        public Font Font
        {
            get { return _font ?? Control.DefaultFont; }
            set { _font = value; Changed?.Invoke(this, EventArgs.Empty); }
        }

        internal bool HasFont => _font != null;

        internal Font FontOr(Font fallback) => _font ?? fallback;
        internal Color ForeColorOr(Color fallback) => _foreColor.IsEmpty ? fallback : _foreColor;
    }

    public class SerializableAppearanceObject : AppearanceObject { }

    public class KeyShortcut
    {
        public KeyShortcut(Keys key) { }
    }

    public class SuperToolTip { }

    public class HyperlinkClickEventArgs : EventArgs
    {
        public string Link { get; set; }
    }

    public delegate void HyperlinkClickEventHandler(object sender, HyperlinkClickEventArgs e);

    // Stands for the binary-serialized image stream of a designer resx; the images are inserted again in code.
    [Serializable]
    public class ImageCollectionStreamer { }

    public class ImageCollectionResolveImageEventArgs : EventArgs
    {
        internal ImageCollectionResolveImageEventArgs(string resourceName, SizeF dpi)
        {
            ResourceName = resourceName;
            Dpi = dpi;
        }

        public string ResourceName { get; }
        public SizeF Dpi { get; }
        public Image Image { get; set; }
    }

    public delegate void ImageCollectionResolveImageEventHandler(object sender, ImageCollectionResolveImageEventArgs e);

    public class ImageCollectionImages
    {
        private readonly System.Collections.Generic.List<Image> _images = new System.Collections.Generic.List<Image>();
        private readonly System.Collections.Generic.List<string> _keys = new System.Collections.Generic.List<string>();

        public int Count => _images.Count;
        internal Image this[int index] => index >= 0 && index < _images.Count ? _images[index] : null;

        public void SetKeyName(int index, string name) { _keys[index] = name; }

        internal void Insert(int index, Image image, string key)
        {
            index = Math.Min(Math.Max(index, 0), _images.Count);
            _images.Insert(index, image);
            _keys.Insert(index, key);
        }
    }

    public class ImageCollection : Component, ISupportInitialize
    {
        public Size ImageSize { get; set; } = new Size(16, 16);
        public ImageCollectionImages Images { get; } = new ImageCollectionImages();
        public ImageCollectionStreamer ImageStream { get; set; }
        public DefaultBoolean IsDpiAware { get; set; } = DefaultBoolean.Default;
        public event ImageCollectionResolveImageEventHandler ResolveImage;

        public void AddImage(Image image) { Images.Insert(Images.Count, image, null); }

        // A DPI-aware collection asks ResolveImage for the named image at the screen's DPI and keeps the given one
        // when nothing is resolved.
        public void InsertImage(Image image, string name, Type resourceType, int index)
        {
            if (IsDpiAware == DefaultBoolean.True && ResolveImage != null)
            {
                SizeF dpi;
                using (var g = Graphics.FromHwnd(IntPtr.Zero))
                    dpi = new SizeF(g.DpiX, g.DpiY);
                var e = new ImageCollectionResolveImageEventArgs(name, dpi);
                ResolveImage(this, e);
                image = e.Image ?? image;
            }
            Images.Insert(index, image, name);
        }

        // Image lists are given as an ImageCollection or as a SharedImageCollection.
        internal static ImageCollection Of(object images) => images as ImageCollection ?? (images as SharedImageCollection)?.ImageSource;

        public void BeginInit() { }
        public void EndInit() { }
    }

    public class SharedImageCollection : Component, ISupportInitialize
    {
        public ImageCollection ImageSource { get; } = new ImageCollection();
        public Control ParentControl { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public enum FlyoutPanelButtonPanelLocation { Top, Bottom }

    public class FlyoutPanelButtonOptions
    {
        public FlyoutPanelButtonPanelLocation ButtonPanelLocation { get; set; }
    }

    public class FlyoutPanelOptions
    {
        public PopupToolWindowAnchor AnchorType { get; set; }
        public int HorzIndent { get; set; }
    }

    public class FlyoutPanelEventArgs : EventArgs { }

    public delegate void FlyoutPanelEventHandler(object sender, FlyoutPanelEventArgs e);

    // A panel that stays hidden until ShowPopup, which puts it over the top-left corner of OwnerControl (moved
    // right by HorzIndent), above its siblings.
    public class FlyoutPanel : Panel, ISupportInitialize
    {
        public FlyoutPanel()
        {
            Visible = false;
            BorderStyle = BorderStyle.FixedSingle;
        }

        public Control OwnerControl { get; set; }
        public FlyoutPanelOptions Options { get; } = new FlyoutPanelOptions();
        public FlyoutPanelButtonOptions OptionsButtonPanel { get; } = new FlyoutPanelButtonOptions();
        public event FlyoutPanelEventHandler Showing;
        public event FlyoutPanelEventHandler Hiding;
        public event FlyoutPanelEventHandler Hidden;

        public void ShowPopup()
        {
            if (Visible)
                return;
            Showing?.Invoke(this, new FlyoutPanelEventArgs());
            Location = Parent.PointToClient(OwnerControl.PointToScreen(new Point(Options.HorzIndent, 0)));
            BringToFront();
            Visible = true;
        }

        public void HidePopup()
        {
            if (!Visible)
                return;
            Hiding?.Invoke(this, new FlyoutPanelEventArgs());
            Visible = false;
            Hidden?.Invoke(this, new FlyoutPanelEventArgs());
        }

        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.Utils.Win
{
    public enum PopupToolWindowAnchor { TopLeft }
}

namespace DevExpress.Utils.Menu
{
    // The menu manager that editors and grids take their context menus from (the ribbon).
    public interface IDXMenuManager { }
}

namespace DevExpress.Utils.Drawing
{
    public class GraphicsCache { }

    public static class ImageColorizer
    {
        // Paints every pixel in the colour, keeping the image's alpha.
        public static Image GetColoredImage(Image image, Color color)
        {
            var source = new Bitmap(image);
            var result = new Bitmap(source.Width, source.Height);
            for (var x = 0; x < source.Width; x++)
                for (var y = 0; y < source.Height; y++)
                    result.SetPixel(x, y, Color.FromArgb(source.GetPixel(x, y).A, color));
            return result;
        }
    }
}

namespace DevExpress.Utils.Text
{
    public static class TextUtils
    {
        public static Size GetStringSize(Graphics g, string text, Font font) => Size.Ceiling(g.MeasureString(text, font));
    }
}

namespace DevExpress.Utils.Taskbar.Core
{
    public enum TaskbarButtonProgressMode { NoProgress, Normal }
}

namespace DevExpress.Utils.Taskbar
{
    // There is no taskbar button here: the progress values are only kept.
    public class TaskbarAssistant : Component
    {
        public Control ParentControl { get; set; }
        public Core.TaskbarButtonProgressMode ProgressMode { get; set; }
        public int ProgressCurrentValue { get; set; }
    }
}
