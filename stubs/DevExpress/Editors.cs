// Stand-in for DevExpress.XtraEditors (outside code no registry serves); each editor is the Windows
// Forms control doing the same work (TextEdit a TextBox, SimpleButton a Button, ...), with the
// Properties/Appearance members the callers set.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.LookAndFeel;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraEditors.Controls
{
    public enum BorderStyles { Default, NoBorder, Simple, Flat, HotFlat, UltraFlat, Style3D, Office2003 }
    public enum ButtonPredefines { Ellipsis, Close, Right, Left, Up, Down, OK, Plus, Minus, Delete, Search, Clear, Combo, DropDown, Glyph }
    public enum TextEditStyles { Standard, DisableTextEditor, HideTextEditor }
    public enum PictureSizeMode { Clip, Stretch, Zoom, StretchHorizontal, StretchVertical, Squeeze }

    public class EditorButton
    {
        public EditorButton() : this(ButtonPredefines.Ellipsis) { }
        public EditorButton(ButtonPredefines kind) { Kind = kind; }
        public ButtonPredefines Kind { get; set; }
        public string Caption { get; set; } = "";
        public bool Visible { get; set; } = true;
    }

    public class EditorButtonCollection : List<EditorButton> { }

    public enum StringId
    {
        None, CloseText, OK, Cancel, XtraMessageBoxOkButtonText, XtraMessageBoxCancelButtonText,
        XtraMessageBoxYesButtonText, XtraMessageBoxNoButtonText, XtraMessageBoxAbortButtonText,
        XtraMessageBoxRetryButtonText, XtraMessageBoxIgnoreButtonText
    }

    /// <summary>Supplies the editors' captions; Active may be replaced by a translating subclass.</summary>
    public class Localizer
    {
        static Localizer active = new Localizer();
        public static Localizer Active { get => active; set => active = value ?? new Localizer(); }
        public virtual string GetLocalizedString(StringId id)
        {
            switch (id)
            {
                case StringId.CloseText: return "Close";
                case StringId.OK: case StringId.XtraMessageBoxOkButtonText: return "OK";
                case StringId.Cancel: case StringId.XtraMessageBoxCancelButtonText: return "Cancel";
                case StringId.XtraMessageBoxYesButtonText: return "&Yes";
                case StringId.XtraMessageBoxNoButtonText: return "&No";
                case StringId.XtraMessageBoxAbortButtonText: return "&Abort";
                case StringId.XtraMessageBoxRetryButtonText: return "&Retry";
                case StringId.XtraMessageBoxIgnoreButtonText: return "&Ignore";
            }
            return "";
        }
    }

    /// <summary>The calendar of a DateEdit's pop-up: reads and moves the shown date.</summary>
    public class DateEditCalendarBase
    {
        readonly DateEdit edit;
        internal DateEditCalendarBase(DateEdit e) { edit = e; }
        public DateTime DateTime { get => edit.DateTime; set => edit.ShowDate(value); }
    }

    public class ImageListBoxItem
    {
        public ImageListBoxItem() { }
        public ImageListBoxItem(object value, int imageIndex = -1) { Value = value; ImageIndex = imageIndex; }
        public object Value { get; set; }
        public int ImageIndex { get; set; }
        public override string ToString() => Value?.ToString() ?? "";
    }

    public class CheckedListBoxItem
    {
        CheckState state;
        internal CheckedListBoxControl Owner;
        public CheckedListBoxItem() { }
        public CheckedListBoxItem(object value, bool isChecked = false) : this(value, null, isChecked ? CheckState.Checked : CheckState.Unchecked) { }
        public CheckedListBoxItem(object value, string description, CheckState state = CheckState.Unchecked, bool enabled = true)
        { Value = value; Description = description; this.state = state; Enabled = enabled; }
        public object Value { get; set; }
        public string Description { get; set; }
        public bool Enabled { get; set; }
        public CheckState CheckState
        {
            get => state;
            set { state = value; int i = Owner == null ? -1 : Owner.Items.IndexOf(this); if (i >= 0) Owner.SetItemCheckState(i, value); }
        }
        internal void Set(CheckState s) => state = s;
        public override string ToString() => Description ?? Value?.ToString() ?? "";
    }

    /// <summary>The items of a combo box; a live view of the owning ComboBox's items when attached.</summary>
    public class ComboBoxItemCollection : IEnumerable
    {
        IList list = new ArrayList();
        public event CollectionChangeEventHandler CollectionChanged;
        internal void Attach(ComboBox box)
        {
            foreach (object o in list) box.Items.Add(o);
            list = box.Items;
        }
        void Changed(CollectionChangeAction a, object o) => CollectionChanged?.Invoke(this, new CollectionChangeEventArgs(a, o));
        public int Add(object item) { int i = list.Add(item); Changed(CollectionChangeAction.Add, item); return i; }
        public void AddRange(object[] items) { foreach (object o in items) list.Add(o); Changed(CollectionChangeAction.Refresh, null); }
        public void Insert(int index, object item) { list.Insert(index, item); Changed(CollectionChangeAction.Add, item); }
        public void Remove(object item) { list.Remove(item); Changed(CollectionChangeAction.Remove, item); }
        public void RemoveAt(int index) { object o = list[index]; list.RemoveAt(index); Changed(CollectionChangeAction.Remove, o); }
        public void Clear() { list.Clear(); Changed(CollectionChangeAction.Refresh, null); }
        public bool Contains(object item) => list.Contains(item);
        public int IndexOf(object item) => list.IndexOf(item);
        public int Count => list.Count;
        public object this[int index] { get => list[index]; set => list[index] = value; }
        public IEnumerator GetEnumerator() => list.GetEnumerator();
    }
}

namespace DevExpress.XtraEditors.Repository
{
    /// <summary>Editor settings; Changed lets the owning control re-apply them.</summary>
    public class RepositoryItem : Component, ISupportInitialize
    {
        bool readOnly; BorderStyles border;
        internal event EventHandler Changed;
        protected void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public bool ReadOnly { get => readOnly; set { readOnly = value; OnChanged(); } }
        public BorderStyles BorderStyle { get => border; set { border = value; OnChanged(); } }
        public string Name { get; set; } = "";
        public string NullText { get; set; } = "";
        public DefaultBoolean AllowNullInput { get; set; } = DefaultBoolean.Default;
        public event EventHandler EditValueChanged;
        internal void RaiseEditValueChanged(object sender) => EditValueChanged?.Invoke(sender, EventArgs.Empty);
        public void BeginInit() { }
        public void EndInit() { }
        /// <summary>
        /// BeginUpdate here suspends nothing, so each property set in between still raises Changed
        /// at once; EndUpdate only raises one more Changed. DevExpress holds change notifications
        /// until the matching EndUpdate.
        /// </summary>
        public void BeginUpdate() { }
        public void EndUpdate() { OnChanged(); }
    }

    public class RepositoryItemTextEdit : RepositoryItem
    {
    }

    public class RepositoryItemButtonEdit : RepositoryItemTextEdit
    {
        TextEditStyles style;
        /// <summary>
        /// Buttons starts empty, and no editor in this stub ever draws or clicks these buttons,
        /// unlike DevExpress, whose ButtonEdit shows its buttons and gives a new one a single
        /// ellipsis button by default.
        /// </summary>
        public EditorButtonCollection Buttons { get; } = new EditorButtonCollection();
        public TextEditStyles TextEditStyle { get => style; set { style = value; OnChanged(); } }
    }

    public class RepositoryItemComboBox : RepositoryItemButtonEdit
    {
        public ComboBoxItemCollection Items { get; } = new ComboBoxItemCollection();
        public bool Sorted { get; set; }
    }

    public class RepositoryItemMemoEdit : RepositoryItemTextEdit
    {
        ScrollBars bars = ScrollBars.Vertical; bool wrap = true;
        public ScrollBars ScrollBars { get => bars; set { bars = value; OnChanged(); } }
        public bool WordWrap { get => wrap; set { wrap = value; OnChanged(); } }
    }

    public class RepositoryItemHyperLinkEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemSpinEdit : RepositoryItemButtonEdit
    {
        bool isFloat = true;
        public bool IsFloatValue { get => isFloat; set { isFloat = value; OnChanged(); } }
    }

    public class RepositoryItemDateEdit : RepositoryItemButtonEdit
    {
        public DateTime NullDate { get; set; } = DateTime.MinValue;
        public event EventHandler Popup;
        internal void RaisePopup(object sender) => Popup?.Invoke(sender, EventArgs.Empty);
    }

    public class RepositoryItemTimeEdit : RepositoryItemButtonEdit { }

    public class RepositoryItemCheckEdit : RepositoryItem
    {
        string caption = "";
        public string Caption { get => caption; set { caption = value ?? ""; OnChanged(); } }
        public bool AutoWidth { get; set; }
    }

    public class RepositoryItemPictureEdit : RepositoryItem
    {
        PictureSizeMode size;
        public bool ShowMenu { get; set; } = true;
        public PictureSizeMode SizeMode { get => size; set { size = value; OnChanged(); } }
    }

    public class RepositoryItemProgressBar : RepositoryItem
    {
        int min, max = 100, step = 10;
        public int Minimum { get => min; set { min = value; OnChanged(); } }
        public int Maximum { get => max; set { max = value; OnChanged(); } }
        public int Step { get => step; set { step = value; OnChanged(); } }
    }

    public class RepositoryItemCollection : List<RepositoryItem> { }
}

namespace DevExpress.XtraEditors
{
    public enum LabelAutoSizeMode { Default, None, Horizontal, Vertical, SmartAutoSize }
    public enum ImageLocation { Default, TopLeft, TopCenter, TopRight, MiddleLeft, MiddleCenter, MiddleRight, BottomLeft, BottomCenter, BottomRight }
    public enum ImageAlignToText { None, LeftTop, LeftCenter, LeftBottom, RightTop, RightCenter, RightBottom, TopNear, TopCenter, TopFar, BottomNear, BottomCenter, BottomFar, LeftText }
    public enum LabelLineOrientation { Default, Horizontal, Vertical }

    static class Dx
    {
        /// <summary>Maps the DevExpress border kind onto the Windows Forms one.</summary>
        internal static BorderStyle Border(BorderStyles b) =>
            b == BorderStyles.NoBorder ? BorderStyle.None : b == BorderStyles.Style3D || b == BorderStyles.Default ? BorderStyle.Fixed3D : BorderStyle.FixedSingle;
        internal static ContentAlignment Align(ImageLocation l) =>
            l == ImageLocation.Default ? ContentAlignment.MiddleLeft : (ContentAlignment)(1 << ((int)l - 1) / 3 * 4 + ((int)l - 1) % 3);
        internal static Image ToImage(object v) =>
            v as Image ?? (v is byte[] b && b.Length > 0 ? Image.FromStream(new System.IO.MemoryStream(b)) : null);
    }

    public class XtraForm : Form
    {
        public XtraForm() { Appearance.Bind(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        /// <summary>
        /// This LookAndFeel is created but never read, so skins and paint styles set on it change
        /// nothing here, unlike DevExpress, where it drives how the form is painted; the same holds
        /// for the LookAndFeel of the other controls in this stub.
        /// </summary>
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    public class XtraUserControl : UserControl
    {
        public XtraUserControl() { Appearance.Bind(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
    }

    public class XtraScrollableControl : Panel, ISupportInitialize
    {
        public XtraScrollableControl() { AutoScroll = true; }
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class PanelControl : Panel, ISupportInitialize
    {
        BorderStyles border;
        public PanelControl() { Appearance.Bind(this); BorderStyle = BorderStyles.Default; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public new BorderStyles BorderStyle { get => border; set { border = value; base.BorderStyle = value == BorderStyles.NoBorder ? System.Windows.Forms.BorderStyle.None : System.Windows.Forms.BorderStyle.FixedSingle; } }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class GroupControl : GroupBox, ISupportInitialize
    {
        public GroupControl() { Appearance.Bind(this); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        /// <summary>
        /// This value is only stored and never reaches the GroupBox, unlike DevExpress, where it
        /// changes how the group's border is painted; ListBoxControl.BorderStyle,
        /// CheckedListBoxControl.BorderStyle and SimpleButton.ButtonStyle are likewise stored and
        /// never applied.
        /// </summary>
        public BorderStyles BorderStyle { get; set; }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class LabelControl : Label
    {
        LabelAutoSizeMode mode = LabelAutoSizeMode.Default;
        ImageAlignToText imageAlignToText;
        public LabelControl() { AutoSize = true; Appearance.Changed += (s, e) => ApplyAppearance(); }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public LabelLineOrientation LineOrientation { get; set; }
        public ImageAlignToText ImageAlignToText { get => imageAlignToText; set { imageAlignToText = value; ApplyAppearance(); } }
        public new BorderStyles BorderStyle { get => base.BorderStyle == System.Windows.Forms.BorderStyle.None ? BorderStyles.NoBorder : BorderStyles.Simple; set => base.BorderStyle = value == BorderStyles.NoBorder || value == BorderStyles.Default ? System.Windows.Forms.BorderStyle.None : Dx.Border(value); }
        public LabelAutoSizeMode AutoSizeMode
        {
            get => mode;
            set { mode = value; AutoSize = value == LabelAutoSizeMode.Default || value == LabelAutoSizeMode.Horizontal; FitHeight(); }
        }
        void ApplyAppearance()
        {
            Appearance.ApplyTo(this);
            Image = Appearance.Image;
            ImageAlign = Appearance.ImageAlign;
            // image beside the text: keep the text clear of it
            if (imageAlignToText != ImageAlignToText.None && Image != null) Padding = new Padding(Image.Width + 4, 0, 0, 0);
            if (Appearance.TextOptions.HAlignment != HorzAlignment.Default || Appearance.TextOptions.VAlignment != VertAlignment.Default)
                TextAlign = AppearanceObject.ToContent(Appearance.TextOptions.HAlignment, Appearance.TextOptions.VAlignment);
            FitHeight();
        }
        /// <summary>Vertical mode keeps the width and wraps the text to the needed height.</summary>
        void FitHeight()
        {
            if (mode != LabelAutoSizeMode.Vertical && mode != LabelAutoSizeMode.SmartAutoSize || Width <= 0) return;
            int h = TextRenderer.MeasureText(Text ?? "", Font, new Size(Width - Padding.Horizontal, int.MaxValue), TextFormatFlags.WordBreak).Height + Padding.Vertical;
            if (Height != h) Height = h;
        }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); FitHeight(); }
        protected override void OnFontChanged(EventArgs e) { base.OnFontChanged(e); FitHeight(); }
        protected override void OnSizeChanged(EventArgs e) { base.OnSizeChanged(e); FitHeight(); }
    }

    public class SimpleButton : Button
    {
        ImageLocation location;
        public SimpleButton() { Appearance.Changed += (s, e) => { Appearance.ApplyTo(this); if (Appearance.Image != null) Image = Appearance.Image; }; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public UserLookAndFeel LookAndFeel { get; } = new UserLookAndFeel();
        public BorderStyles ButtonStyle { get; set; }
        public bool AllowFocus { get => TabStop; set => TabStop = value; }
        string toolTip; static ToolTip tips;
        public string ToolTip
        {
            get => toolTip;
            set { toolTip = value; if (tips == null && string.IsNullOrEmpty(value)) return; (tips ?? (tips = new ToolTip())).SetToolTip(this, value ?? ""); }
        }
        public ImageLocation ImageLocation
        {
            get => location;
            set { location = value; ImageAlign = Dx.Align(value); TextImageRelation = value == ImageLocation.MiddleCenter ? TextImageRelation.Overlay : TextImageRelation.ImageBeforeText; }
        }
    }

    /// <summary>Base of the text editors: a TextBox with Properties and EditValue.</summary>
    public class TextEdit : TextBox
    {
        RepositoryItemTextEdit props;
        public TextEdit() { props = CreateProperties(); props.Changed += (s, e) => ApplyProperties(); props.Appearance.Bind(this); }
        protected virtual RepositoryItemTextEdit CreateProperties() => new RepositoryItemTextEdit();
        public RepositoryItemTextEdit Properties => props;
        public event EventHandler EditValueChanged;
        /// <summary>
        /// EditValue is always the box's text, so a number or date assigned to it comes back as a
        /// string. DevExpress keeps the object that was assigned, with its own type.
        /// </summary>
        public virtual object EditValue { get => Text; set => Text = value?.ToString() ?? ""; }
        public new BorderStyles BorderStyle { get => props.BorderStyle; set => props.BorderStyle = value; }
        protected virtual void ApplyProperties()
        {
            ReadOnly = props.ReadOnly;
            base.BorderStyle = Dx.Border(props.BorderStyle);
        }
        protected override void OnTextChanged(EventArgs e)
        {
            base.OnTextChanged(e);
            EditValueChanged?.Invoke(this, EventArgs.Empty);
            props.RaiseEditValueChanged(this);
        }
    }

    public class ButtonEdit : TextEdit
    {
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemButtonEdit();
        public new RepositoryItemButtonEdit Properties => (RepositoryItemButtonEdit)base.Properties;
    }

    /// <summary>
    /// Clicking this editor does nothing more than a TextBox would, unlike DevExpress, whose
    /// HyperLinkEdit starts the link when it is clicked.
    /// </summary>
    public class HyperLinkEdit : ButtonEdit
    {
        public HyperLinkEdit() { Cursor = Cursors.Hand; ForeColor = Color.Blue; }
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemHyperLinkEdit();
        public new RepositoryItemHyperLinkEdit Properties => (RepositoryItemHyperLinkEdit)base.Properties;
    }

    public class MemoEdit : TextEdit
    {
        public MemoEdit() { Multiline = true; ScrollBars = ScrollBars.Vertical; AcceptsReturn = true; }
        protected override RepositoryItemTextEdit CreateProperties() => new RepositoryItemMemoEdit();
        public new RepositoryItemMemoEdit Properties => (RepositoryItemMemoEdit)base.Properties;
        protected override void ApplyProperties() { base.ApplyProperties(); ScrollBars = Properties.ScrollBars; WordWrap = Properties.WordWrap; }
    }

    public class ComboBoxEdit : ComboBox
    {
        public ComboBoxEdit()
        {
            Properties.Items.Attach(this);
            Properties.Changed += (s, e) => ApplyProperties();
            Properties.Appearance.Bind(this);
        }
        public RepositoryItemComboBox Properties { get; } = new RepositoryItemComboBox();
        public event EventHandler EditValueChanged;
        public object EditValue
        {
            get => SelectedItem ?? (object)Text;
            set { int i = value == null ? -1 : Items.IndexOf(value); if (i >= 0) SelectedIndex = i; else Text = value?.ToString() ?? ""; }
        }
        public BorderStyles BorderStyle { get => Properties.BorderStyle; set => Properties.BorderStyle = value; }
        // an index outside the items is ignored, as DevExpress does
        public override int SelectedIndex { get => base.SelectedIndex; set { if (value >= -1 && value < Items.Count) base.SelectedIndex = value; } }
        void ApplyProperties()
        {
            DropDownStyle = Properties.TextEditStyle == TextEditStyles.Standard ? ComboBoxStyle.DropDown : ComboBoxStyle.DropDownList;
            // ReadOnly disables the whole combo box here, so it greys out and cannot take focus. A
            // read-only DevExpress editor stays enabled and focusable and only refuses edits;
            // DateEdit below does the same.
            Enabled = !Properties.ReadOnly;
            Sorted = Properties.Sorted;
        }
        protected override void OnTextChanged(EventArgs e) { base.OnTextChanged(e); EditValueChanged?.Invoke(this, EventArgs.Empty); }
        protected override void OnSelectedIndexChanged(EventArgs e) { base.OnSelectedIndexChanged(e); EditValueChanged?.Invoke(this, EventArgs.Empty); }
    }

    public class CheckEdit : CheckBox
    {
        public CheckEdit()
        {
            Properties.Changed += (s, e) => { AutoCheck = !Properties.ReadOnly; base.Text = Properties.Caption; if (Properties.AutoWidth) AutoSize = true; };
            Properties.Appearance.Bind(this);
        }
        public RepositoryItemCheckEdit Properties { get; } = new RepositoryItemCheckEdit();
        public event EventHandler EditValueChanged;
        public override string Text { get => base.Text; set => Properties.Caption = value; }
        public object EditValue { get => Checked; set => Checked = value is bool b ? b : value != null && value != DBNull.Value && Convert.ToBoolean(value); }
        protected override void OnCheckedChanged(EventArgs e) { base.OnCheckedChanged(e); EditValueChanged?.Invoke(this, EventArgs.Empty); }
    }

    public class PictureEdit : PictureBox
    {
        object value;
        public PictureEdit() { Properties.Changed += (s, e) => ApplyProperties(); base.SizeMode = PictureBoxSizeMode.Normal; }
        public RepositoryItemPictureEdit Properties { get; } = new RepositoryItemPictureEdit();
        public event EventHandler EditValueChanged;
        public object EditValue
        {
            get => value ?? Image;
            set { this.value = value; Image = Dx.ToImage(value); EditValueChanged?.Invoke(this, EventArgs.Empty); }
        }
        void ApplyProperties()
        {
            base.BorderStyle = Dx.Border(Properties.BorderStyle);
            var m = Properties.SizeMode;
            // Squeeze maps to CenterImage, which centres the image but never shrinks one larger
            // than the box, while DevExpress Squeeze shrinks such an image to fit.
            // StretchHorizontal and StretchVertical both fall to Zoom here, which keeps the aspect
            // ratio instead of stretching along one axis.
            base.SizeMode = m == PictureSizeMode.Clip ? PictureBoxSizeMode.Normal : m == PictureSizeMode.Stretch ? PictureBoxSizeMode.StretchImage
                : m == PictureSizeMode.Squeeze ? PictureBoxSizeMode.CenterImage : PictureBoxSizeMode.Zoom;
        }
    }

    public class SpinEdit : NumericUpDown
    {
        public SpinEdit()
        {
            Minimum = decimal.MinValue; Maximum = decimal.MaxValue;
            Properties.Changed += (s, e) => { ReadOnly = Properties.ReadOnly; InterceptArrowKeys = !Properties.ReadOnly; DecimalPlaces = Properties.IsFloatValue ? 2 : 0; };
            Properties.Appearance.Bind(this);
            DecimalPlaces = 2;
        }
        public RepositoryItemSpinEdit Properties { get; } = new RepositoryItemSpinEdit();
        public object EditValue { get => Value; set => Value = value == null ? 0 : Convert.ToDecimal(value); }
    }

    /// <summary>Date/time picker whose EditValue may be empty (shows NullText).</summary>
    public class DateEdit : DateTimePicker, Utils.Win.IPopupControl
    {
        object value;
        public DateEdit()
        {
            Format = DateTimePickerFormat.Short;
            Properties.Changed += (s, e) => Enabled = !Properties.ReadOnly;
            Properties.Appearance.Bind(this);
            ShowNull();
        }
        public RepositoryItemDateEdit Properties { get; } = new RepositoryItemDateEdit();
        public event EventHandler EditValueChanged;
        bool IsNull(object v) => v == null || v == DBNull.Value || v is DateTime d && d == Properties.NullDate;
        void ShowNull() { Format = DateTimePickerFormat.Custom; CustomFormat = "'" + (Properties.NullText ?? "").Replace("'", "") + " '"; }
        protected virtual void ShowValue() { Format = DateTimePickerFormat.Short; }
        public object EditValue
        {
            get => value;
            set
            {
                this.value = value;
                if (IsNull(value)) ShowNull();
                else
                {
                    var d = Convert.ToDateTime(value);
                    if (d >= MinimumDateTime && d <= MaximumDateTime) base.Value = d;
                    ShowValue();
                }
                EditValueChanged?.Invoke(this, EventArgs.Empty);
            }
        }
        public DateTime DateTime { get => IsNull(value) ? Properties.NullDate : Convert.ToDateTime(value); set => EditValue = value; }
        bool quiet;
        /// <summary>Moves the shown date without changing EditValue (the pop-up calendar's date).</summary>
        internal void ShowDate(DateTime d)
        {
            if (d < MinimumDateTime || d > MaximumDateTime) return;
            quiet = true; try { base.Value = d; } finally { quiet = false; }
        }
        protected override void OnValueChanged(EventArgs e)
        {
            base.OnValueChanged(e);
            if (quiet || value is DateTime d && d == Value) return;
            value = Value; ShowValue();
            EditValueChanged?.Invoke(this, EventArgs.Empty);
        }
        protected override void OnDropDown(EventArgs e) { base.OnDropDown(e); Properties.RaisePopup(this); }
        Form popup;
        Form Utils.Win.IPopupControl.PopupWindow => popup ?? (popup = new Popup.PopupDateEditForm(new DateEditCalendarBase(this)));
    }

    public class TimeEdit : DateEdit
    {
        public TimeEdit() { ShowUpDown = true; }
        public DateTime Time { get => DateTime; set => EditValue = value; }
        protected override void ShowValue() { Format = DateTimePickerFormat.Time; }
    }

    public class ProgressBarControl : ProgressBar, ISupportInitialize
    {
        public ProgressBarControl() { Properties.Changed += (s, e) => { Minimum = Properties.Minimum; Maximum = Properties.Maximum; Step = Properties.Step; }; }
        public RepositoryItemProgressBar Properties { get; } = new RepositoryItemProgressBar();
        public int Position { get => Value; set => Value = Math.Max(Minimum, Math.Min(Maximum, value)); }
        public object EditValue { get => Value; set => Position = Convert.ToInt32(value); }
        public void BeginInit() { }
        public void EndInit() { }
    }

    public class ListBoxControl : ListBox, ISupportInitialize
    {
        public ListBoxControl() { Appearance.Bind(this); IntegralHeight = false; }
        public AppearanceObject Appearance { get; } = new AppearanceObject();
        public new BorderStyles BorderStyle { get; set; }
        public int ItemCount => base.Items.Count;
        public void BeginInit() { }
        public void EndInit() { }
    }

    /// <summary>Typed view of a list box's items; plain values are wrapped in TItem.</summary>
    public class ListItems<TItem> : IEnumerable where TItem : class
    {
        readonly IList inner; readonly Func<object, TItem> wrap;
        internal ListItems(IList inner, Func<object, TItem> wrap) { this.inner = inner; this.wrap = wrap; }
        public TItem this[int index] => (TItem)inner[index];
        public int Count => inner.Count;
        public int Add(object value) => inner.Add(value as TItem ?? wrap(value));
        public void AddRange(TItem[] items) { foreach (var i in items) inner.Add(i); }
        public void Insert(int index, object value) => inner.Insert(index, value as TItem ?? wrap(value));
        public void Remove(TItem item) => inner.Remove(item);
        public void RemoveAt(int index) => inner.RemoveAt(index);
        public int IndexOf(TItem item) => inner.IndexOf(item);
        public void Clear() => inner.Clear();
        public IEnumerator GetEnumerator() => inner.GetEnumerator();
    }

    /// <summary>An owner-drawn list box showing each item's image from ImageList.</summary>
    public class ImageListBoxControl : ListBoxControl
    {
        public ImageListBoxControl() { DrawMode = DrawMode.OwnerDrawFixed; ItemHeight = 18; Items = new ListItems<ImageListBoxItem>(base.Items, v => new ImageListBoxItem(v)); }
        public new ListItems<ImageListBoxItem> Items { get; }
        public ImageList ImageList { get; set; }
        protected override void OnDrawItem(DrawItemEventArgs e)
        {
            e.DrawBackground();
            if (e.Index < 0 || e.Index >= Items.Count) return;
            var it = Items[e.Index];
            int x = e.Bounds.X + 2;
            if (ImageList != null && it.ImageIndex >= 0 && it.ImageIndex < ImageList.Images.Count)
            {
                ImageList.Draw(e.Graphics, x, e.Bounds.Y + (e.Bounds.Height - ImageList.ImageSize.Height) / 2, it.ImageIndex);
                x += ImageList.ImageSize.Width + 2;
            }
            TextRenderer.DrawText(e.Graphics, it.ToString(), e.Font, new Rectangle(x, e.Bounds.Y, e.Bounds.Right - x, e.Bounds.Height),
                e.ForeColor, TextFormatFlags.VerticalCenter | TextFormatFlags.EndEllipsis);
            e.DrawFocusRectangle();
        }
    }

    public class CheckedListBoxItemCollection : ListItems<CheckedListBoxItem>
    {
        readonly CheckedListBoxControl owner;
        internal CheckedListBoxItemCollection(CheckedListBoxControl o) : base(((CheckedListBox)o).Items, v => new CheckedListBoxItem(v)) { owner = o; }
        public int Add(object value, bool isChecked) => Add(new CheckedListBoxItem(value, isChecked));
        public int Add(object value, string description, CheckState state, bool enabled) => Add(new CheckedListBoxItem(value, description, state, enabled));
        public new int Add(object value)
        {
            int i = base.Add(value);
            var it = this[i];
            it.Owner = owner;
            owner.SetItemCheckState(i, it.CheckState);
            return i;
        }
    }

    public class CheckedListBoxControl : CheckedListBox, ISupportInitialize
    {
        public CheckedListBoxControl() { CheckOnClick = true; IntegralHeight = false; Items = new CheckedListBoxItemCollection(this); }
        public new CheckedListBoxItemCollection Items { get; }
        public new BorderStyles BorderStyle { get; set; }
        public int ItemCount => base.Items.Count;
        public void UnCheckAll() { for (int i = 0; i < ItemCount; i++) SetItemChecked(i, false); }
        public void UnSelectAll() => ClearSelected();
        protected override void OnItemCheck(ItemCheckEventArgs e)
        {
            base.OnItemCheck(e);
            if (base.Items[e.Index] is CheckedListBoxItem it) it.Set(e.NewValue);
        }
        public void BeginInit() { }
        public void EndInit() { }
    }
}

namespace DevExpress.XtraEditors.Popup
{
    /// <summary>The pop-up of a DateEdit, giving access to its calendar.</summary>
    public class PopupDateEditForm : Form
    {
        internal PopupDateEditForm(DateEditCalendarBase calendar) { Calendar = calendar; }
        public DateEditCalendarBase Calendar { get; }
    }
}

namespace DevExpress.XtraEditors.DXErrorProvider
{
    public enum ErrorType { None, Default, Information, Warning, Critical, User1, User2, User3 }

    /// <summary>Shows validation errors through a Windows Forms ErrorProvider.</summary>
    public class DXErrorProvider : Component, ISupportInitialize
    {
        public void BeginInit() { }
        public void EndInit() { }
        readonly ErrorProvider provider = new ErrorProvider { BlinkStyle = ErrorBlinkStyle.NeverBlink };
        public DXErrorProvider() { }
        public DXErrorProvider(IContainer container) { container?.Add(this); }
        public ContainerControl ContainerControl { get => provider.ContainerControl; set => provider.ContainerControl = value; }
        public void SetError(Control control, string text) => SetError(control, text, ErrorType.Default);
        public void SetError(Control control, string text, ErrorType type)
        {
            // The type only tells None from the rest: None clears the error, and every other type
            // shows the one ErrorProvider icon. DevExpress DXErrorProvider shows a different icon
            // for Information, Warning and Critical.
            provider.SetError(control, type == ErrorType.None ? "" : text ?? "");
        }
        public void ClearErrors() => provider.Clear();
        protected override void Dispose(bool disposing) { if (disposing) provider.Dispose(); base.Dispose(disposing); }
    }
}
