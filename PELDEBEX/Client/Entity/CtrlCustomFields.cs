/*
 * Builds a scrollable two-column form from a list of field metadata, with a label in column 0 and,
 * in column 1, an editor chosen by each field's DataType, one 30-pixel row per field. Setting Data
 * sorts the caller's metadata list in place, creates the editors and fills them from
 * Extension.Extensions by field name. Reading Data walks that same list, row by row, and writes
 * the editor contents back into the same object. Row i must therefore match Metadatas[i], and the
 * setter must run before the getter or SetEnabled. Each editor's Tag holds its metadata, which the
 * validation handler uses to check ranges, lengths and GUID format.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using log4net;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.Utils.Win;
using DevExpress.Utils;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.MetaData;
using PELDEBEX.Library.ClientLibrary;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.ServerCluster.Extension;

namespace PELDEBEX.Client.Entity
{
    public class CtrlCustomFields : UIElement<CustomFieldsData>
    {
        /// <summary>
        /// Records the exceptions that the GUID check and the calendar popup handler catch, so they
        /// are logged instead of thrown.
        /// </summary>
        private static readonly ILog m_logger = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        private XtraScrollableControl m_xtraScrollableControl;
        private TableLayoutPanel m_tableLayoutPanel;

        /// <summary>
        /// Serves as the "no date" marker: date editors use it as their NullDate, and the popup
        /// handler compares the calendar against it.
        /// </summary>
        private readonly DateTime m_dateMinValue = Constants.SqlMinimumDateTime;
        /// <summary>
        /// Set by the Data setter; the getter updates this same instance and returns it.
        /// </summary>
        private CustomFieldsData m_data;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Designer generated code

        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_xtraScrollableControl = new DevExpress.XtraEditors.XtraScrollableControl();
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_xtraScrollableControl.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_xtraScrollableControl
            // 
            this.m_xtraScrollableControl.AutoScrollMargin = new System.Drawing.Size(0, 24);
            this.m_xtraScrollableControl.Controls.Add(this.m_tableLayoutPanel);
            this.m_xtraScrollableControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_xtraScrollableControl.Location = new System.Drawing.Point(0, 0);
            this.m_xtraScrollableControl.Name = "m_xtraScrollableControl";
            this.m_xtraScrollableControl.Size = new System.Drawing.Size(600, 600);
            this.m_xtraScrollableControl.TabIndex = 0;
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 2;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 140F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(24, 24);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 1;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(552, 552);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // CtrlCustomFields
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_xtraScrollableControl);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlCustomFields";
            this.Size = new System.Drawing.Size(600, 600);
            this.m_xtraScrollableControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// Only creates the scroll host and an empty two-column table; rows and editors appear when
        /// Data is set.
        /// </summary>
        public CtrlCustomFields()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Focuses the column-1 control of the first row, which is the first field in sorted order;
        /// with no fields the cell is empty and nothing happens.
        /// </summary>
        public void FocusInput()
        {
            Control ctrl = m_tableLayoutPanel.GetControlFromPosition(1, 0);

            if (ctrl != null)
                ctrl.Focus();
        }

        override public CustomFieldsData Data
        {
            // Pairs each metadata entry with the column-1 control of the same row index, relying
            // on the setter's sort and one-row-per-field layout; reordering Metadatas between set
            // and get would pair fields with the wrong editors and make the casts fail.
            get
            {
                int i = 0;

                foreach (IEntityMeta meta in m_data.Metadatas)
                {
                    Control ctrl = m_tableLayoutPanel.GetControlFromPosition(1, i);
                    // A DataType with no case here also got no editor from the setter, so skipping
                    // it leaves its stored value untouched.
                    switch (meta.DataType)
                    {
                        case PELDEBEX.ServerCluster.MetaData.DataType.Int16:
                            SpinEdit seShort = (SpinEdit)ctrl;
                            // An emptied editor has a null EditValue, so the stored entry is left
                            // as it was rather than overwritten with zero.
                            if (seShort.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = (short)seShort.Value;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Int32:
                            SpinEdit seInt = (SpinEdit)ctrl;
                            if (seInt.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = (int)seInt.Value;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Int64:
                            SpinEdit seLong = (SpinEdit)ctrl;
                            if (seLong.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = (long)seLong.Value;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Single:
                            SpinEdit seSingle = (SpinEdit)ctrl;
                            // Converts the decimal to the nearest float, so 0.1 is stored as the
                            // closest single-precision value rather than exactly.
                            if (seSingle.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = Convert.ToSingle(seSingle.Value);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Double:
                            SpinEdit seDouble = (SpinEdit)ctrl;
                            if (seDouble.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = Convert.ToDouble(seDouble.Value);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Decimal:
                            SpinEdit seDecimal = (SpinEdit)ctrl;
                            // Decimal fields share the float editor of Single and Double in the
                            // setter, so their fractions reach this line.
                            if (seDecimal.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = seDecimal.Value;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Guid:
                            TextEdit teGuid = (TextEdit)ctrl;
                            // An empty box leaves the stored GUID unchanged; non-empty text has
                            // already been parsed once by ctrl_Validating.
                            if (!string.IsNullOrEmpty((String)teGuid.EditValue))
                                m_data.Extension.Extensions[meta.Name] = new Guid(teGuid.EditValue.ToString());
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Char:
                        case PELDEBEX.ServerCluster.MetaData.DataType.String:
                            TextEdit teString = (TextEdit)ctrl;
                            // Char and String are both stored as the text string and written even
                            // when empty, so clearing the box stores an empty string.
                            m_data.Extension.Extensions[meta.Name] = teString.Text;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Boolean:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Custom:
                            CheckEdit teCheck = (CheckEdit)ctrl;
                            // Stores EditValue as it is; the setter starts it at false when there
                            // is no value, so an untouched box writes false.
                            m_data.Extension.Extensions[meta.Name] = teCheck.EditValue;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.DateTime:
                            DateEdit deDate = (DateEdit)ctrl;
                            if (deDate.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = deDate.DateTime;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.TimeSpan:
                            TimeEdit teTime = (TimeEdit)ctrl;
                            if (teTime.EditValue != null)
                                m_data.Extension.Extensions[meta.Name] = teTime.Time;
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.DateTimeLocal:
                        case PELDEBEX.ServerCluster.MetaData.DataType.DateTimeUtc:
                            // The setter placed the date editor first and the time editor second
                            // in this panel, and this code reads them by those positions.
                            FlowLayoutPanel flowLayout = (FlowLayoutPanel)ctrl;
                            DateEdit deDateTime = (DateEdit)flowLayout.Controls[0];
                            TimeEdit teDateTime = (TimeEdit)flowLayout.Controls[1];
                            // Both parts must be present; the result takes the year, month and day
                            // from the date editor and the hour, minute and second from the time
                            // editor, so a time of 14:30:15.250 is stored as 14:30:15.
                            if ((deDateTime.EditValue != null) && (teDateTime.EditValue != null))
                                m_data.Extension.Extensions[meta.Name] = new DateTime(deDateTime.DateTime.Year,
                                                                                                                 deDateTime.DateTime.Month,
                                                                                                                 deDateTime.DateTime.Day,
                                                                                                                 teDateTime.Time.Hour,
                                                                                                                 teDateTime.Time.Minute,
                                                                                                                 teDateTime.Time.Second);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.StringChoice:
                            ComboBoxEdit comboBoxEditStringChoice = (ComboBoxEdit)ctrl;
                            // Stores the displayed text, which is either a listed item or text
                            // typed into the box; an empty box leaves the entry unchanged.
                            if (!string.IsNullOrEmpty((String)comboBoxEditStringChoice.EditValue))
                                m_data.Extension.Extensions[meta.Name] = comboBoxEditStringChoice.Text;
                            break;
                    }
                    i++;
                }

                // Returns the same object passed to the setter, now updated in place.
                return m_data;
            }
            set
            {
                m_data = value;
                // Removes every editor from the previous data so that the row indexes start again
                // at 0.
                m_tableLayoutPanel.Controls.Clear();

                EntityMetaComparer entityMetaComparer = new EntityMetaComparer();
                // Sorts the caller's list itself, not a copy; the getter, FocusInput and
                // SetEnabled all depend on this order.
                value.Metadatas.Sort(entityMetaComparer);

                int i = 0;
                // Replaces the designer's single percent-sized row with one fixed 30-pixel row per
                // field, which the height calculation below sums.
                m_tableLayoutPanel.RowStyles.Clear();

                foreach (IEntityMeta meta in value.Metadatas)
                {
                    m_tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Absolute, 30F));
                    Label ctrl = new Label();
                    // The 6-pixel top margin moves the label down within its 30-pixel row.
                    ctrl.Margin = new Padding(0, 6, 0, 0);
                    // A Description of "Weight" shows as "Weight:".
                    ctrl.Text = meta.Description + ":";
                    ctrl.AutoSize = true;                    
                    m_tableLayoutPanel.Controls.Add(ctrl, 0, i);
                    // With no Extension object, every editor starts empty or at its default.
                    Object obj = (value.Extension != null) ? value.Extension.Extensions[meta.Name] : null;
                    switch (meta.DataType)
                    {
                        case PELDEBEX.ServerCluster.MetaData.DataType.Int16:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Int32:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Int64:
                            SpinEdit seInt = new SpinEdit();
                            // Int16, Int32 and Int64 share an integer-only editor, so fractions
                            // cannot be typed.
                            seInt.Properties.IsFloatValue = false;
                            // The metadata in Tag lets ctrl_Validating find the field's type and
                            // length limit from the sender alone.
                            seInt.Tag = meta;
                            if (obj != null)
                                seInt.Value = Convert.ToDecimal(obj);
                            seInt.Validating += ctrl_Validating;
                            m_tableLayoutPanel.Controls.Add(seInt, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Single:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Double:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Decimal:
                            SpinEdit seDouble = new SpinEdit();
                            // Single, Double and Decimal share this fractional editor, so the
                            // getter converts its decimal back to each type.
                            seDouble.Properties.IsFloatValue = true;
                            seDouble.Tag = meta;
                            if (obj != null)
                                seDouble.Value = Convert.ToDecimal(obj);
                            seDouble.Validating += ctrl_Validating;
                            m_tableLayoutPanel.Controls.Add(seDouble, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Guid:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Char:
                        case PELDEBEX.ServerCluster.MetaData.DataType.String:
                            TextEdit teString = new TextEdit();
                            teString.Width = 205;
                            teString.Tag = meta;
                            if (obj != null)
                                teString.Text = obj.ToString();
                            teString.Validating += ctrl_Validating;
                            m_tableLayoutPanel.Controls.Add(teString, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.Boolean:
                        case PELDEBEX.ServerCluster.MetaData.DataType.Custom:
                            CheckEdit teCheck = new CheckEdit();
                            teCheck.Tag = meta;
                            // Blank caption, so the box shows no text of its own; the label in
                            // column 0 names the field.
                            teCheck.Text = "";
                            // Starting at false means the getter reads a bool for a field that had
                            // no stored value. This editor gets no Validating handler.
                            if (obj == null)
                                teCheck.EditValue = false;
                            else
                                teCheck.EditValue = obj;
                            m_tableLayoutPanel.Controls.Add(teCheck, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.DateTime:
                            DateEdit deDate = new DateEdit();
                            // A stored minimum SQL date, or no value at all, is displayed as
                            // "None" instead of that date.
                            deDate.Properties.NullDate = m_dateMinValue;
                            deDate.Properties.NullText = "None";
                            deDate.Tag = meta;
                            if (obj != null)
                                deDate.EditValue = obj;
                            else
                                deDate.EditValue = deDate.Properties.NullDate;
                            // Opens the calendar on today instead of on the minimum date; see
                            // m_dateEditProperties_Popup.
                            deDate.Properties.Popup += m_dateEditProperties_Popup;
                            m_tableLayoutPanel.Controls.Add(deDate, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.TimeSpan:
                            TimeEdit teTime = new TimeEdit();
                            teTime.Properties.NullText = "";
                            // A time field with no stored value starts blank, and the getter then
                            // leaves its entry untouched.
                            teTime.Properties.AllowNullInput = DefaultBoolean.True;
                            teTime.EditValue = null;
                            teTime.Tag = meta;
                            if (obj != null)
                                teTime.EditValue = obj;
                            m_tableLayoutPanel.Controls.Add(teTime, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.DateTimeLocal:
                        case PELDEBEX.ServerCluster.MetaData.DataType.DateTimeUtc:
                            // DateTimeLocal and DateTimeUtc get a date editor and a time editor
                            // side by side in one cell, kept in that order for the getter and
                            // SetEnabled.
                            FlowLayoutPanel flowLayout = new FlowLayoutPanel();
                            flowLayout.Padding = new Padding(0);
                            flowLayout.Margin = new Padding(0);
                            flowLayout.Dock = DockStyle.Fill;

                            DateEdit deDateTime = new DateEdit();
                            deDateTime.Properties.NullDate = m_dateMinValue;
                            deDateTime.Properties.NullText = "None";
                            deDateTime.Properties.Popup += m_dateEditProperties_Popup;

                            TimeEdit teDateTime = new TimeEdit();
                            teDateTime.Properties.NullText = "";
                            teDateTime.Properties.AllowNullInput = DefaultBoolean.True;
                            teDateTime.EditValue = null;

                            deDateTime.Tag = meta;
                            teDateTime.Tag = meta;
                            flowLayout.Controls.Add(deDateTime);
                            flowLayout.Controls.Add(teDateTime);
                            // Sizes the panel to fit its two editors: four pixels taller than the
                            // date editor, and wide enough to reach the right edge of the time
                            // editor.
                            flowLayout.Height = deDateTime.Height + 4;
                            flowLayout.Width = teDateTime.Right;

                            if (obj != null)
                            {
                                // The date editor gets only the date part, and the time editor
                                // gets the full value and shows its time; the cast expects the
                                // stored value to be a DateTime.
                                deDateTime.EditValue = ((DateTime)(obj)).Date;
                                teDateTime.EditValue = (DateTime)obj;
                            }
                            else
                            {
                                // With no value the date shows "None" and the time stays blank.
                                deDateTime.EditValue = deDateTime.Properties.NullDate;
                            }

                            deDateTime.Validating += ctrl_Validating;
                            teDateTime.Validating += ctrl_Validating;

                            m_tableLayoutPanel.Controls.Add(flowLayout, 1, i);
                            break;
                        case PELDEBEX.ServerCluster.MetaData.DataType.StringChoice:
                            ComboBoxEdit comboBoxEditStringChoice = new ComboBoxEdit();                            
                            comboBoxEditStringChoice.Width = 205;
                            comboBoxEditStringChoice.Tag = meta;

                            if (!string.IsNullOrEmpty(meta.DataValues))
                            {
                                // Items come from a semicolon-separated list, so "Red;Green;Blue"
                                // gives three choices, and "A;;B" gives an empty choice between A
                                // and B.
                                string[] strarr = meta.DataValues.Split(';');

                                foreach (string s in strarr)
                                    comboBoxEditStringChoice.Properties.Items.Add(s);
                            }

                            if (obj != null)
                                comboBoxEditStringChoice.Text = (String)obj;

                            comboBoxEditStringChoice.Validating += ctrl_Validating;

                            m_tableLayoutPanel.Controls.Add(comboBoxEditStringChoice, 1, i);
                            break;
                    }
                    i++;
                }
                // Sets the table height to the sum of the row heights, so 5 fields give 150 pixels
                // and the scroll host scrolls when this exceeds its view; no fields give 0.
                int height = 0;
                foreach (RowStyle row in m_tableLayoutPanel.RowStyles)
                    height += (int)Math.Ceiling(row.Height);
                m_tableLayoutPanel.Height = height;
            }
        }

        /// <summary>
        /// Runs when an editor with this handler loses focus; setting e.Cancel keeps the focus in
        /// that editor until the value passes. The field type comes from the metadata stored in
        /// Tag. DateTimeLocal and DateTimeUtc have no case and are never rejected.
        /// </summary>
        void ctrl_Validating(object sender, CancelEventArgs e)
        {
            IEntityMeta meta = (IEntityMeta)((Control)sender).Tag;

            switch (meta.DataType)
            {
                case PELDEBEX.ServerCluster.MetaData.DataType.Int16:
                    decimal seInt16 = ((SpinEdit)sender).Value;
                    // Rejects values outside -32768..32767, so 40000 shows the message and keeps
                    // the focus in the editor.
                    if ((seInt16 < Int16.MinValue) || (seInt16 > Int16.MaxValue))
                    {
                        PELDEBEXMessageBox.Show(this, "Value out of range!", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                    }
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Int32:
                    decimal seInt32 = ((SpinEdit)sender).Value;
                    if ((seInt32 < Int32.MinValue) || (seInt32 > Int32.MaxValue))
                    {
                        PELDEBEXMessageBox.Show(this, "Value out of range!", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                    }
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Int64:
                    // Int64, Double and Decimal values are not range-checked here.
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Single:
                    decimal seSingle = ((SpinEdit)sender).Value;
                    // The decimal is compared as a double against float's limits of about plus or
                    // minus 3.4e38.
                    if (((double)seSingle < Single.MinValue) || ((double)seSingle > Single.MaxValue))
                    {
                        PELDEBEXMessageBox.Show(this, "Value out of range!", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        e.Cancel = true;
                    }
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Double:
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Decimal:
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Guid:
                    string guid = ((TextEdit)sender).Text;
                    // An empty box is accepted, and the getter then stores nothing for it.
                    if (!String.IsNullOrEmpty(guid))
                    {
                        try
                        {
                            // Parsing is used only as a format check; text that is not a GUID
                            // throws, and the exception is logged, reported and cancels the focus
                            // change.
                            Guid id = new Guid(guid);
                        }
                        catch (Exception ex)
                        {
                            m_logger.Error(ex);
                            PELDEBEXMessageBox.Show(this, "Invalid GUID format!", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            e.Cancel = true;
                        }
                    }
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Char:
                case PELDEBEX.ServerCluster.MetaData.DataType.String:
                case PELDEBEX.ServerCluster.MetaData.DataType.StringChoice:
                    // StringChoice senders are ComboBoxEdit, which derives from TextEdit, so this
                    // cast also works for them.
                    string text = ((TextEdit)sender).Text;
                    if (!String.IsNullOrEmpty(text))
                    {
                        // With a ColumnLength of 10, an 11-character entry is rejected; empty text
                        // is always accepted.
                        if (text.Length > meta.ColumnLength)
                        {
                            PELDEBEXMessageBox.Show(this, "Too many characters!", "Invalid Value", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            e.Cancel = true;
                        }
                    }
                    break;
                case PELDEBEX.ServerCluster.MetaData.DataType.Boolean:
                    break;
            }
        }

        /// <summary>
        /// Switches each field between editable and read-only rather than disabling it, visiting
        /// one row per row style, which is one per field. Exact type equality is why a
        /// ComboBoxEdit, though derived from TextEdit, reaches its own branch and not the TextEdit
        /// one.
        /// </summary>
        public override void SetEnabled(bool isEnabled)
        {
            for (int i = 0; i < m_tableLayoutPanel.RowStyles.Count; i++)
            {
                Control ctrl = m_tableLayoutPanel.GetControlFromPosition(1, i);
                Type tControl = ctrl.GetType();
                if (tControl == typeof(SpinEdit))
                {
                    ((SpinEdit)ctrl).Properties.ReadOnly = !isEnabled;
                    continue;
                }
                if (tControl == typeof(TextEdit))
                {
                    ((TextEdit)ctrl).Properties.ReadOnly = !isEnabled;
                    continue;
                }
                if (tControl == typeof(DateEdit))
                {
                    ((DateEdit)ctrl).Properties.ReadOnly = !isEnabled;
                    continue;
                }
                if (tControl == typeof(TimeEdit))
                {
                    ((TimeEdit)ctrl).Properties.ReadOnly = !isEnabled;
                    continue;
                }
                if (tControl == typeof(CheckEdit))
                {
                    ((CheckEdit)ctrl).Properties.ReadOnly = !isEnabled;
                    continue;
                }
                if (tControl == typeof(ComboBoxEdit))
                {
                    ((ComboBoxEdit)ctrl).Properties.ReadOnly = !isEnabled;
                    continue;
                }
                // The combined date-time cell is a panel, so both of its editors, date at index 0
                // and time at index 1, get the same ReadOnly state.
                if (tControl == typeof(FlowLayoutPanel))
                {
                    FlowLayoutPanel flp = (FlowLayoutPanel)ctrl;
                    DateEdit deDateTime = (DateEdit)flp.Controls[0];
                    TimeEdit teDateTime = (TimeEdit)flp.Controls[1];
                    deDateTime.Properties.ReadOnly = teDateTime.Properties.ReadOnly = !isEnabled;
                }
            }
        }

        /// <summary>
        /// When the calendar opens on the minimum-date marker, meaning no date is set, it moves to
        /// today so the user does not start browsing from the minimum date. Any error is logged and
        /// swallowed so the popup still opens.
        /// </summary>
        void m_dateEditProperties_Popup(object sender, EventArgs e)
        {
            try
            {
                if (sender is IPopupControl)
                {
                    if (((((IPopupControl)(sender as DateEdit)).PopupWindow as DevExpress.XtraEditors.Popup.PopupDateEditForm).Calendar).DateTime == m_dateMinValue)
                    {
                        (((((IPopupControl)(sender as DateEdit)).PopupWindow as DevExpress.XtraEditors.Popup.PopupDateEditForm).Calendar) as DevExpress.XtraEditors.Controls.DateEditCalendarBase).DateTime = DateTime.Today;
                    }
                }
            }
            catch (Exception ex)
            {
                m_logger.Error(ex);
            }
        }        
    }
}
