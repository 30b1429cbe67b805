// Stand-in for DevExpress.XtraBars (outside code no registry serves): bars become ToolStrips inside
// the BarDockControls, pop-up menus ContextMenuStrips, AlertControl a small pop-up form.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using DevExpress.Utils;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;

namespace DevExpress.XtraBars
{
    public enum BarDockStyle { None, Left, Top, Right, Bottom, Standalone }
    [Flags] public enum BarCanDockStyle { None = 0, Floating = 1, Left = 2, Top = 4, Right = 8, Bottom = 16, Standalone = 32, All = 63 }
    public enum BarItemPaintStyle { Standard, Caption, CaptionInMenu, CaptionGlyph }
    public enum BarButtonStyle { Default, Check, DropDown, CheckDropDown }
    public enum BarItemLinkAlignment { Default, Left, Right }
    public enum BarItemVisibility { Always, Never, OnlyInCustomizing, OnlyInRuntime }
    [Flags] public enum BarLinkUserDefines { None = 0, Caption = 1, Glyph = 2, PaintStyle = 4, Width = 8, KeyTip = 16 }

    public delegate void ItemClickEventHandler(object sender, ItemClickEventArgs e);

    public class ItemClickEventArgs : EventArgs
    {
        public ItemClickEventArgs(BarItem item, BarItemLink link) { Item = item; Link = link; }
        public BarItem Item { get; }
        public BarItemLink Link { get; }
    }

    /// <summary>One appearance of an item on a bar or menu.</summary>
    public class BarItemLink
    {
        internal BarItemLink(BarItem item, LinkPersistInfo info) { Item = item; Info = info; }
        public BarItem Item { get; }
        internal LinkPersistInfo Info { get; }
        public bool BeginGroup => Info != null && Info.BeginGroup;
        public string Caption => Info != null && (Info.UserDefine & BarLinkUserDefines.Caption) != 0 && !string.IsNullOrEmpty(Info.Caption) ? Info.Caption : Item.Caption;
    }

    /// <summary>How an item is placed in a bar or menu (designer form).</summary>
    public class LinkPersistInfo
    {
        public LinkPersistInfo(BarItem item) : this(item, false) { }
        public LinkPersistInfo(BarItem item, bool beginGroup) { Item = item; BeginGroup = beginGroup; Visible = true; }
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, BarItemPaintStyle paintStyle) : this(item) { UserDefine = userDefine; PaintStyle = paintStyle; }
        /// <summary>
        /// Width, glyph and mostRecentlyUsed are dropped here, whereas DevExpress's LinkPersistInfo
        /// keeps them. Of the UserDefine flags, only Caption has any effect (through
        /// BarItemLink.Caption).
        /// </summary>
        public LinkPersistInfo(BarLinkUserDefines userDefine, BarItem item, string caption, bool beginGroup, bool visible, bool mostRecentlyUsed, int width, Image glyph, BarItemPaintStyle paintStyle)
            : this(item, beginGroup) { UserDefine = userDefine; Caption = caption; Visible = visible; PaintStyle = paintStyle; }
        public BarItem Item { get; set; }
        public bool BeginGroup { get; set; }
        public bool Visible { get; set; }
        public string Caption { get; set; }
        public BarLinkUserDefines UserDefine { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
    }

    /// <summary>The links of a bar, menu or sub-item; any change rebuilds the owner's strip.</summary>
    public class LinksInfo : Collection<LinkPersistInfo>
    {
        internal Action Changed;
        public void AddRange(LinkPersistInfo[] links) { foreach (var l in links) Items.Add(l); Changed?.Invoke(); }
        protected override void InsertItem(int index, LinkPersistInfo item) { base.InsertItem(index, item); Changed?.Invoke(); }
        protected override void RemoveItem(int index) { base.RemoveItem(index); Changed?.Invoke(); }
        protected override void ClearItems() { base.ClearItems(); Changed?.Invoke(); }
        internal IEnumerable<BarItemLink> Links => this.Where(l => l.Item != null && l.Visible).Select(l => new BarItemLink(l.Item, l));

        /// <summary>Fills a strip with one view per visible link.</summary>
        internal void Fill(ToolStripItemCollection target, bool inMenu)
        {
            Forget(target);
            target.Clear();
            foreach (var link in Links)
            {
                if (link.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                target.Add(link.Item.CreateView(link, inMenu));
            }
        }

        /// <summary>Drops the views being replaced from their items' refresh lists.</summary>
        static void Forget(ToolStripItemCollection items)
        {
            foreach (ToolStripItem v in items)
                if (v.Tag is BarItemLink l)
                {
                    l.Item.Forget(v);
                    if (l.Item is BarSubItem && v is ToolStripDropDownItem d) Forget(d.DropDownItems);
                }
        }
    }

    public class BarManagerCategory
    {
        public BarManagerCategory() { }
        public BarManagerCategory(string name, Guid guid) { Name = name; Guid = guid; }
        public string Name { get; set; }
        public Guid Guid { get; set; }
    }

    public class BarItems : Collection<BarItem>
    {
        internal BarManager Manager;
        public void AddRange(BarItem[] items) { foreach (var i in items) Add(i); }
        protected override void InsertItem(int index, BarItem item) { base.InsertItem(index, item); if (item.Manager == null) item.Manager = Manager; }
    }

    /// <summary>A command shown as a tool button or menu item; property changes refresh every view.</summary>
    public class BarItem : Component
    {
        string caption = "", hint; int imageIndex = -1; bool enabled = true;
        BarItemVisibility visibility;
        readonly List<ToolStripItem> views = new List<ToolStripItem>();

        public event ItemClickEventHandler ItemClick;
        public BarManager Manager { get; set; }
        public string Name { get; set; } = "";
        public int Id { get; set; }
        public Guid CategoryGuid { get; set; }
        public object Tag { get; set; }
        public BarItemPaintStyle PaintStyle { get; set; }
        public BarItemLinkAlignment Alignment { get; set; }
        public string Caption { get => caption; set { caption = value ?? ""; Refresh(); } }
        public string Hint { get => hint; set { hint = value; Refresh(); } }
        public int ImageIndex { get => imageIndex; set { imageIndex = value; Refresh(); } }
        public bool Enabled { get => enabled; set { enabled = value; Refresh(); } }
        public BarItemVisibility Visibility { get => visibility; set { visibility = value; Refresh(); } }
        public IEnumerable<BarItemLink> Links => views.Select(v => (BarItemLink)v.Tag);
        public AppearanceObject Appearance { get; } = new AppearanceObject();

        protected internal virtual void OnClick(BarItemLink link)
        {
            var e = new ItemClickEventArgs(this, link);
            ItemClick?.Invoke(this, e);
            Manager?.RaiseItemClick(e);
        }

        Image Picture()
        {
            // Only an ImageList yields pictures here. DevExpress also accepts its own image
            // collections for Images, and this stub treats those as giving no image.
            var list = Manager?.Images as ImageList;
            return list != null && imageIndex >= 0 && imageIndex < list.Images.Count ? list.Images[imageIndex] : null;
        }

        /// <summary>Makes the Windows Forms item that shows this bar item in one place.</summary>
        protected internal virtual ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            ToolStripItem v = inMenu ? new ToolStripMenuItem() : (ToolStripItem)new ToolStripButton();
            v.Click += (s, e) => OnClick(link);
            return Track(v, link);
        }

        protected ToolStripItem Track(ToolStripItem v, BarItemLink link)
        {
            v.Tag = link;
            views.Add(v);
            v.Disposed += (s, e) => views.Remove(v);
            if (link.Info != null && link.Info.PaintStyle != BarItemPaintStyle.Standard || PaintStyle != BarItemPaintStyle.Standard)
                v.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
            if (Alignment == BarItemLinkAlignment.Right) v.Alignment = ToolStripItemAlignment.Right;
            Update(v);
            return v;
        }

        protected virtual void Update(ToolStripItem v)
        {
            v.Text = ((BarItemLink)v.Tag).Caption;
            v.ToolTipText = hint;
            v.Image = Picture();
            v.Enabled = enabled;
            v.Visible = visibility != BarItemVisibility.Never && visibility != BarItemVisibility.OnlyInCustomizing;
            if (v.Image == null) v.DisplayStyle = ToolStripItemDisplayStyle.Text;
            else if (v.DisplayStyle == ToolStripItemDisplayStyle.Text) v.DisplayStyle = v is ToolStripMenuItem ? ToolStripItemDisplayStyle.ImageAndText : ToolStripItemDisplayStyle.Image;
        }

        internal void Forget(ToolStripItem v) => views.Remove(v);
        protected void Refresh() { foreach (var v in views.ToArray()) Update(v); }
    }

    public class BarButtonItem : BarItem
    {
        bool down;
        public BarButtonItem() { }
        public BarButtonItem(BarManager manager, string caption) { Manager = manager; Caption = caption; manager?.Items.Add(this); }
        public BarButtonStyle ButtonStyle { get; set; }
        public bool ActAsDropDown { get; set; }
        public Component DropDownControl { get; set; }
        public event ItemClickEventHandler DownChanged;
        public bool Down
        {
            get => down;
            set
            {
                if (down == value) return;
                down = value; Refresh();
                DownChanged?.Invoke(this, new ItemClickEventArgs(this, null));
            }
        }

        bool IsCheck => ButtonStyle == BarButtonStyle.Check || ButtonStyle == BarButtonStyle.CheckDropDown;

        protected internal override void OnClick(BarItemLink link)
        {
            if (IsCheck) Down = !down;
            base.OnClick(link);
        }

        internal static ToolStripDropDown DropDownOf(Component c) =>
            c is PopupMenu m ? m.Strip : c is PopupControlContainer p ? p.DropDown : null;

        protected internal override ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            var drop = ButtonStyle == BarButtonStyle.DropDown ? DropDownOf(DropDownControl) : null;
            if (drop == null) return base.CreateView(link, inMenu);
            ToolStripDropDownItem v;
            if (inMenu) v = new ToolStripMenuItem();
            else if (ActAsDropDown) v = new ToolStripDropDownButton();
            else { var sb = new ToolStripSplitButton(); sb.ButtonClick += (s, e) => OnClick(link); v = sb; }
            v.DropDown = drop;
            if (inMenu || ActAsDropDown) v.Click += (s, e) => { if (inMenu) OnClick(link); };
            return Track(v, link);
        }

        protected override void Update(ToolStripItem v)
        {
            base.Update(v);
            if (v is ToolStripButton b) b.Checked = down;
            else if (v is ToolStripMenuItem m) m.Checked = down;
        }
    }

    public class BarSubItem : BarItem
    {
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public IEnumerable<BarItemLink> ItemLinks => LinksPersistInfo.Links;
        public void AddItem(BarItem item) => LinksPersistInfo.Add(new LinkPersistInfo(item));
        protected internal override ToolStripItem CreateView(BarItemLink link, bool inMenu)
        {
            ToolStripDropDownItem v = inMenu ? new ToolStripMenuItem() : (ToolStripDropDownItem)new ToolStripDropDownButton();
            v.DropDownItems.Add(new ToolStripSeparator());
            v.DropDownOpening += (s, e) => LinksPersistInfo.Fill(v.DropDownItems, true);
            return Track(v, link);
        }
    }

    /// <summary>
    /// These options are only stored and Layout never reads them, so, for example, UseWholeRow does
    /// not stretch a bar across its dock row as it does in DevExpress.
    /// </summary>
    public class BarOptions
    {
        public bool UseWholeRow { get; set; }
        public bool AllowQuickCustomization { get; set; } = true;
        public bool DisableCustomization { get; set; }
        public bool DisableClose { get; set; }
        public bool RotateWhenVertical { get; set; } = true;
        public bool DrawDragBorder { get; set; } = true;
    }

    /// <summary>A tool bar; shown as a ToolStrip in the BarDockControl of its dock side.</summary>
    public class Bar : Component
    {
        public Bar() { LinksPersistInfo.Changed = () => Manager?.Layout(); }
        public Bar(BarManager manager, string name) : this() { BarName = name; manager?.Bars.Add(this); }
        internal readonly ToolStrip Strip = new ToolStrip { GripStyle = ToolStripGripStyle.Hidden, Dock = System.Windows.Forms.DockStyle.Top };
        public BarManager Manager { get; internal set; }
        public string BarName { get; set; } = "";
        public string Text { get => Strip.Text; set => Strip.Text = value; }
        public int DockCol { get; set; }
        public int DockRow { get; set; }
        public BarDockStyle DockStyle { get; set; } = BarDockStyle.Top;
        public BarCanDockStyle CanDockStyle { get; set; } = BarCanDockStyle.All;
        public Point FloatLocation { get; set; }
        public int Offset { get; set; }
        public bool Visible { get => Strip.Visible; set => Strip.Visible = value; }
        public BarOptions OptionsBar { get; } = new BarOptions();
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public IEnumerable<BarItemLink> ItemLinks => LinksPersistInfo.Links;
        public void AddItem(BarItem item) => LinksPersistInfo.Add(new LinkPersistInfo(item));
        internal void Build() => LinksPersistInfo.Fill(Strip.Items, false);
    }

    public class Bars : Collection<Bar>
    {
        internal BarManager Manager;
        public void AddRange(Bar[] bars) { foreach (var b in bars) Add(b); }
        protected override void InsertItem(int index, Bar item) { base.InsertItem(index, item); item.Manager = Manager; Manager.Layout(); }
        public Bar this[string name] => this.FirstOrDefault(b => b.BarName == name);
    }

    /// <summary>The strip along one side of the form that holds docked bars.</summary>
    public class BarDockControl : Panel
    {
        public BarDockControl() { CausesValidation = false; TabStop = false; }
        public BarManager Manager { get; set; }
    }

    /// <summary>Owns bars, items and pop-up menus of one form or user control.</summary>
    public class BarManager : Component, ISupportInitialize
    {
        int init, update;
        Control form;
        public BarManager() { Bars = new Bars { Manager = this }; Items = new BarItems { Manager = this }; }
        public BarManager(IContainer container) : this() { container?.Add(this); }

        public Bars Bars { get; }
        public BarItems Items { get; }
        public List<BarManagerCategory> Categories { get; } = new List<BarManagerCategory>();
        public List<BarDockControl> DockControls { get; } = new List<BarDockControl>();
        public RepositoryItemCollection RepositoryItems { get; } = new RepositoryItemCollection();
        public Control Form { get => form; set { form = value; Layout(); } }
        public object Images { get; set; }
        public ToolTipController ToolTipController { get; set; }
        public int MaxItemId { get; set; }
        public Font DockWindowTabFont { get; set; }
        public bool AllowQuickCustomization { get; set; } = true;
        public event ItemClickEventHandler ItemClick;
        internal void RaiseItemClick(ItemClickEventArgs e) => ItemClick?.Invoke(this, e);

        public void BeginInit() => init++;
        public void EndInit() { if (--init <= 0) { init = 0; Layout(); } }
        public void BeginUpdate() => update++;
        public void EndUpdate() { if (--update <= 0) { update = 0; Layout(); } }

        /// <summary>Puts each bar's ToolStrip into the dock control of its side and sizes the dock controls.</summary>
        internal void Layout()
        {
            if (init > 0 || update > 0 || form == null) return;
            foreach (var bar in Bars.OrderByDescending(b => b.DockRow).ThenByDescending(b => b.DockCol))
            {
                // Bars docked as None, which float in DevExpress, and Standalone bars, which
                // DevExpress puts in a standalone dock control, both land in the top dock control
                // here. FloatLocation and Offset are never used.
                var side = bar.DockStyle == BarDockStyle.Bottom ? DockStyle.Bottom : bar.DockStyle == BarDockStyle.Left ? DockStyle.Left
                    : bar.DockStyle == BarDockStyle.Right ? DockStyle.Right : DockStyle.Top;
                var dock = DockControls.FirstOrDefault(d => d.Dock == side);
                if (dock == null)
                {
                    dock = new BarDockControl { Dock = side, Manager = this };
                    DockControls.Add(dock);
                    form.Controls.Add(dock);
                }
                bar.Build();
                bar.Strip.Dock = side;
                if (side == DockStyle.Left || side == DockStyle.Right) bar.Strip.LayoutStyle = ToolStripLayoutStyle.VerticalStackWithOverflow;
                if (bar.Strip.Parent != dock) dock.Controls.Add(bar.Strip);
            }
            foreach (var dock in DockControls)
            {
                int size = dock.Controls.OfType<ToolStrip>().Where(s => s.Visible || !dock.Visible).Sum(s => dock.Dock == DockStyle.Left || dock.Dock == DockStyle.Right ? s.Width : s.PreferredSize.Height);
                if (dock.Dock == DockStyle.Left || dock.Dock == DockStyle.Right) dock.Width = size; else dock.Height = size;
            }
        }

        public void SetPopupContextMenu(Control control, PopupMenu menu)
        {
            control.ContextMenuStrip = menu?.Strip;
        }
    }

    /// <summary>A context menu built from links each time it opens.</summary>
    public class PopupMenu : Component, ISupportInitialize
    {
        ContextMenuStrip strip;
        public PopupMenu() { }
        public PopupMenu(IContainer container) { container?.Add(this); }
        public PopupMenu(BarManager manager) { Manager = manager; }
        public BarManager Manager { get; set; }
        public string Name { get; set; } = "";
        public LinksInfo LinksPersistInfo { get; } = new LinksInfo();
        public IEnumerable<BarItemLink> ItemLinks => LinksPersistInfo.Links;
        public event CancelEventHandler BeforePopup;
        public event EventHandler Popup;
        public event EventHandler CloseUp;
        public bool Visible => strip != null && strip.Visible;

        internal ContextMenuStrip Strip
        {
            get
            {
                if (strip != null) return strip;
                strip = new ContextMenuStrip();
                strip.Items.Add(new ToolStripSeparator());
                strip.Opening += (s, e) =>
                {
                    var c = new CancelEventArgs();
                    BeforePopup?.Invoke(this, c);
                    if (c.Cancel) { e.Cancel = true; return; }
                    LinksPersistInfo.Fill(strip.Items, true);
                    e.Cancel = !strip.Items.Cast<ToolStripItem>().Any(i => i.Available);
                };
                strip.Opened += (s, e) => Popup?.Invoke(this, EventArgs.Empty);
                strip.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
                return strip;
            }
        }

        public void AddItem(BarItem item) => LinksPersistInfo.Add(new LinkPersistInfo(item));
        public void HidePopup() => strip?.Close();
        public void BeginInit() { }
        public void EndInit() { }
        protected override void Dispose(bool disposing) { if (disposing) strip?.Dispose(); base.Dispose(disposing); }
    }

    /// <summary>A panel of controls shown as a drop-down (from a bar button).</summary>
    public class PopupControlContainer : Panel, ISupportInitialize
    {
        ToolStripDropDown drop;
        public PopupControlContainer() { }
        public PopupControlContainer(IContainer container) { container?.Add(this); }
        public BarManager Manager { get; set; }
        public new BorderStyles BorderStyle { get; set; }
        public event EventHandler Popup;
        public event EventHandler CloseUp;

        internal ToolStripDropDown DropDown
        {
            get
            {
                if (drop != null) return drop;
                Parent?.Controls.Remove(this);
                Visible = true;
                drop = new ToolStripDropDown { Padding = Padding.Empty, AutoClose = true };
                drop.Items.Add(new ToolStripControlHost(this) { Margin = Padding.Empty, Padding = Padding.Empty, AutoSize = false, Size = Size });
                drop.Opened += (s, e) => Popup?.Invoke(this, EventArgs.Empty);
                drop.Closed += (s, e) => CloseUp?.Invoke(this, EventArgs.Empty);
                return drop;
            }
        }

        public void HidePopup() => drop?.Close();
        public void BeginInit() { }
        public void EndInit() { }
        protected override void Dispose(bool disposing) { if (disposing) drop?.Dispose(); base.Dispose(disposing); }
    }
}

namespace DevExpress.XtraBars.Alerter
{
    public class AlertInfo
    {
        public AlertInfo(string caption, string text) : this(caption, text, null, null, null) { }
        public AlertInfo(string caption, string text, Image image) : this(caption, text, null, image, null) { }
        /// <summary>
        /// The hotTrackedText argument is dropped, while DevExpress's AlertInfo keeps it as
        /// HotTrackedText.
        /// </summary>
        public AlertInfo(string caption, string text, string hotTrackedText, Image image, object tag)
        { Caption = caption; Text = text; Image = image; Tag = tag; }
        public string Caption { get; set; }
        public string Text { get; set; }
        public Image Image { get; set; }
        public object Tag { get; set; }
    }

    /// <summary>The small window an AlertControl shows near the screen's lower-right corner.</summary>
    public class AlertFormCore : Form
    {
        internal AlertFormCore(AlertControl owner, AlertInfo info)
        {
            Info = info;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false; TopMost = true; StartPosition = FormStartPosition.Manual;
            Text = info.Caption ?? "";
            ClientSize = new Size(300, 80);
            var pic = new PictureBox { Image = info.Image, Location = new Point(8, 8), Size = new Size(48, 48), SizeMode = PictureBoxSizeMode.CenterImage };
            var label = new Label { Text = info.Text ?? "", Location = new Point(info.Image != null ? 62 : 8, 8), Size = new Size(info.Image != null ? 230 : 284, 64), AutoEllipsis = true };
            if (owner.AllowHotTrack) { label.Cursor = Cursors.Hand; label.MouseEnter += (s, e) => label.Font = new Font(Font, FontStyle.Underline); label.MouseLeave += (s, e) => label.Font = Font; }
            Controls.Add(pic); Controls.Add(label);
            EventHandler click = (s, e) => owner.RaiseAlertClick(this);
            label.Click += click; pic.Click += click; Click += click;
            var area = Screen.PrimaryScreen.WorkingArea;
            Location = new Point(area.Right - Width - 4, area.Bottom - Height - 4);
            var timer = new Timer { Interval = 7000 };
            timer.Tick += (s, e) => { timer.Stop(); Close(); };
            Shown += (s, e) => timer.Start();
            FormClosed += (s, e) => timer.Dispose();
        }
        public AlertInfo Info { get; }
        protected override bool ShowWithoutActivation => true;
    }

    public class AlertClickEventArgs : EventArgs
    {
        public AlertClickEventArgs(AlertInfo info, AlertFormCore form) { Info = info; AlertForm = form; }
        public AlertInfo Info { get; }
        public AlertFormCore AlertForm { get; }
    }
    public delegate void AlertClickEventHandler(object sender, AlertClickEventArgs e);

    /// <summary>Shows short notices in a small pop-up window that closes after 7 s.</summary>
    public class AlertControl : Component
    {
        public AlertControl() { }
        public AlertControl(IContainer container) { container?.Add(this); }
        public bool AllowHotTrack { get; set; } = true;
        public event AlertClickEventHandler AlertClick;
        internal void RaiseAlertClick(AlertFormCore f) => AlertClick?.Invoke(this, new AlertClickEventArgs(f.Info, f));

        public void Show(Form owner, string caption, string text) => Show(owner, new AlertInfo(caption, text));
        public void Show(Form owner, string caption, string text, Image image) => Show(owner, new AlertInfo(caption, text, image));
        public void Show(Form owner, string caption, string text, string hotTrackedText, Image image, object tag) => Show(owner, new AlertInfo(caption, text, hotTrackedText, image, tag));
        public void Show(Form owner, AlertInfo info)
        {
            var f = new AlertFormCore(this, info);
            f.Show();
        }
    }
}
