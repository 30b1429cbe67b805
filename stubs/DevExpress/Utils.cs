// Stand-in for DevExpress.Utils / LookAndFeel (outside code no registry serves); appearance objects,
// alignment enums, a tool-tip controller on System.Windows.Forms.ToolTip, drawing helpers.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace DevExpress.Utils
{
    public static class Guard
    {
        public static void ArgumentNotNull(object value, string name)
        {
            if (value == null) throw new System.ArgumentNullException(name);
        }
    }

    public enum HorzAlignment { Default, Near, Center, Far }
    public enum VertAlignment { Default, Top, Center, Bottom }
    public enum WordWrap { Default, Wrap, NoWrap }
    public enum Trimming { Default, None, Character, Word, EllipsisCharacter, EllipsisWord, EllipsisPath }
    public enum FormatType { None, Numeric, DateTime, Custom }
    public enum DefaultBoolean { True, False, Default }

    public class FormatInfo
    {
        public FormatType FormatType { get; set; }
        public string FormatString { get; set; } = "";
        public string GetDisplayText(object value)
        {
            if (value == null) return "";
            if (FormatType != FormatType.None && FormatString.Length > 0 && value is IFormattable f)
                return f.ToString(FormatString, null);
            return value.ToString();
        }
    }

    public class AppearanceOptions
    {
        public bool UseFont { get; set; }
        public bool UseForeColor { get; set; }
        public bool UseBackColor { get; set; }
        public bool UseBorderColor { get; set; }
        public bool UseTextOptions { get; set; }
        public bool UseImage { get; set; }
    }

    public class TextOptions
    {
        HorzAlignment h; VertAlignment v; WordWrap wrap;
        internal Action Changed;
        public HorzAlignment HAlignment { get => h; set { h = value; Changed?.Invoke(); } }
        public VertAlignment VAlignment { get => v; set { v = value; Changed?.Invoke(); } }
        public WordWrap WordWrap { get => wrap; set { wrap = value; Changed?.Invoke(); } }
        public Trimming Trimming { get; set; }
    }

    /// <summary>Stores colours and font; Changed lets the owning control apply them.</summary>
    public class AppearanceObject
    {
        Color back, fore, border; Font font; Image image;
        ContentAlignment imageAlign = ContentAlignment.MiddleCenter;
        public event EventHandler Changed;
        public AppearanceObject() { TextOptions.Changed = () => Changed?.Invoke(this, EventArgs.Empty); }
        void Set<T>(ref T f, T v) { f = v; Changed?.Invoke(this, EventArgs.Empty); }
        public Color BackColor { get => back; set => Set(ref back, value); }
        public Color ForeColor { get => fore; set => Set(ref fore, value); }
        public Color BorderColor { get => border; set => Set(ref border, value); }
        // unset, it reads as the default font, as DevExpress's appearances do
        public Font Font { get => font ?? Control.DefaultFont; set => Set(ref font, value); }
        public Image Image { get => image; set => Set(ref image, value); }
        public ContentAlignment ImageAlign { get => imageAlign; set => Set(ref imageAlign, value); }
        public AppearanceOptions Options { get; } = new AppearanceOptions();
        public TextOptions TextOptions { get; } = new TextOptions();

        /// <summary>
        /// The cache argument is ignored here, and each call makes a new SolidBrush that the caller
        /// must dispose, whereas DevExpress hands out brushes that the cache holds.
        /// </summary>
        public Brush GetBackBrush(GraphicsCache cache) => new SolidBrush(back.IsEmpty ? SystemColors.Window : back);
        public Brush GetForeBrush(GraphicsCache cache) => new SolidBrush(fore.IsEmpty ? SystemColors.WindowText : fore);
        public StringFormat GetStringFormat()
        {
            var sf = new StringFormat();
            sf.Alignment = Align(TextOptions.HAlignment);
            sf.LineAlignment = TextOptions.VAlignment == VertAlignment.Top ? StringAlignment.Near
                : TextOptions.VAlignment == VertAlignment.Bottom ? StringAlignment.Far : StringAlignment.Center;
            if (TextOptions.WordWrap != WordWrap.Wrap) sf.FormatFlags |= StringFormatFlags.NoWrap;
            // Trimming is always ellipsis by character here and TextOptions.Trimming is never
            // read, while DevExpress carries the chosen trimming into the StringFormat.
            sf.Trimming = StringTrimming.EllipsisCharacter;
            return sf;
        }
        static StringAlignment Align(HorzAlignment h) =>
            h == HorzAlignment.Center ? StringAlignment.Center : h == HorzAlignment.Far ? StringAlignment.Far : StringAlignment.Near;

        /// <summary>Copies the set values onto a control (helper for the stand-in controls).</summary>
        internal void ApplyTo(Control c)
        {
            if (font != null) c.Font = font;
            if (!fore.IsEmpty) c.ForeColor = fore;
            // a text box cannot show through to its parent: a transparent back colour keeps its own
            // nor can controls without transparent-colour support (buttons): they keep theirs too
            if (!back.IsEmpty && (back.A == 255 || !(c is TextBoxBase)))
                try { c.BackColor = back; } catch (ArgumentException) { }
        }
        internal void Bind(Control c) { Changed += (s, e) => ApplyTo(c); }
        internal static ContentAlignment ToContent(HorzAlignment h, VertAlignment v)
        {
            int col = h == HorzAlignment.Center ? 1 : h == HorzAlignment.Far ? 2 : 0;
            int row = v == VertAlignment.Top ? 0 : v == VertAlignment.Bottom ? 2 : 1;
            return (ContentAlignment)(1 << (row * 4 + col));
        }
    }

    /// <summary>Holds the Graphics of a paint pass.</summary>
    public class GraphicsCache : IDisposable
    {
        public GraphicsCache(Graphics g) { Graphics = g; }
        public GraphicsCache(PaintEventArgs e) : this(e.Graphics) { }
        public Graphics Graphics { get; }
        public void Dispose() { }
    }

    /// <summary>Shows hints through a Windows Forms ToolTip.</summary>
    public class ToolTipController : Component
    {
        readonly ToolTip tip = new ToolTip();
        public ToolTipController() { }
        public ToolTipController(IContainer container) { container?.Add(this); }
        public int InitialDelay { get => tip.InitialDelay; set => tip.InitialDelay = value; }
        public int AutoPopDelay { get => tip.AutoPopDelay; set => tip.AutoPopDelay = value; }
        public void SetToolTip(Control c, string text) => tip.SetToolTip(c, text);
        internal ToolTip ToolTip => tip;
        protected override void Dispose(bool disposing) { if (disposing) tip.Dispose(); base.Dispose(disposing); }
    }
}

namespace DevExpress.Utils.Drawing
{
    /// <summary>Base of view-info arguments passed to custom-draw handlers.</summary>
    public class ObjectInfoArgs
    {
        public Rectangle Bounds { get; set; }
        public GraphicsCache Cache { get; set; }
        public System.Collections.Generic.List<DrawElementInfo> InnerElements { get; } = new System.Collections.Generic.List<DrawElementInfo>();
    }

    /// <summary>One inner element (e.g. a header button) of a drawn object.</summary>
    public class DrawElementInfo
    {
        public DrawElementInfo(ObjectInfoArgs elementInfo) { ElementInfo = elementInfo; }
        public ObjectInfoArgs ElementInfo { get; set; }
        public bool Visible { get; set; } = true;
    }
}

namespace DevExpress.Utils.Win
{
    /// <summary>An editor that opens a pop-up window.</summary>
    public interface IPopupControl
    {
        Form PopupWindow { get; }
    }
}

namespace DevExpress.LookAndFeel
{
    public enum LookAndFeelStyle { Flat, UltraFlat, Style3D, Office2003, WindowsXP, Skin }

    /// <summary>Stores the look-and-feel settings (Windows Forms draws the controls itself).</summary>
    public class UserLookAndFeel
    {
        public static UserLookAndFeel Default { get; } = new UserLookAndFeel();
        public LookAndFeelStyle Style { get; set; } = LookAndFeelStyle.Skin;
        public bool UseDefaultLookAndFeel { get; set; } = true;
    }
}

namespace DevExpress { internal static class Namespace { } }
namespace DevExpress.XtraWaitForm { internal static class Namespace { } }
namespace DevExpress.XtraGrid.Views.Grid { internal static class Namespace { } }
