/*
 * Lays out a title row, a separator row, one CtrlPhone row per phone number and a final New button
 * row in a single-column TableLayoutPanel. m_ctrlList holds the phone rows in the same
 * top-to-bottom order as the table. AddUI and DeleteUI are the only paths that add or remove rows,
 * and the Data setter and the click handlers call them. After rows are added, deleted or loaded,
 * the first row is made the default when no row holds that flag. Every layout change ends in
 * OnHeightChanged, which reports the summed row heights to the host through DesiredHeightChanged.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.XtraEditors.Controls;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    /// <summary>
    /// Edits a list of phone numbers as one CtrlPhone row per number, keeping the New button in the
    /// last table row and at most one number marked as the default.
    /// </summary>
    public class CtrlPhones : UIElement<IList<PhoneNumber>>
    {
        private TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.SimpleButton m_cmdNew;
        private DevExpress.XtraEditors.LabelControl m_lblSeparator;
        private IContainer components = null;
        /// <summary>
        /// Each CtrlPhone is also handed this same list through its List property.
        /// </summary>
        private List<CtrlPhone> m_ctrlList;
        /// <summary>
        /// Holds 28, the button row height set in InitializeComponent.
        /// </summary>
        private float m_cmdNewRowHeight;

        /// <summary>
        /// Carries the desired height in whole pixels; nothing is raised when no handler is
        /// attached.
        /// </summary>
        public event DesiredHeightChangedDelegate DesiredHeightChanged;
        protected override void Dispose(bool disposing)
        {
            if ((disposing && (components != null)))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Starts with three rows of 20, 9 and 28 pixels, which sum to 57, with the New button in
        /// row 2.
        /// </summary>
        private void InitializeComponent()
        {
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_cmdNew = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();

            //
            // m_tableLayoutPanel
            //
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100.0F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20.0F));
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20.0F));
            this.m_tableLayoutPanel.Controls.Add(this.m_cmdNew, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblTitle, 0, 0);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(4);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 3;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20.0F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9.0F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28.0F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.TabIndex = 0;

            //
            // m_cmdNew
            //
            this.m_cmdNew.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdNew.Appearance.Options.UseBackColor = true;
            this.m_cmdNew.ButtonStyle=BorderStyles.HotFlat;
            this.m_cmdNew.Image = Properties.Resources.add;
            this.m_cmdNew.Location = new System.Drawing.Point(3, 35);
            this.m_cmdNew.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_cmdNew.Name = "m_cmdNew";
            this.m_cmdNew.Size = new System.Drawing.Size(67, 20);
            this.m_cmdNew.TabIndex = 2;
            this.m_cmdNew.Text = "New";
            //
            // m_lblSeparator
            //
            this.m_lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblSeparator.BorderStyle = BorderStyles.Simple;
            this.m_lblSeparator.Location = new System.Drawing.Point(3, 23);
            this.m_lblSeparator.Name = "m_lblSeparator";
            this.m_lblSeparator.Size = new System.Drawing.Size(748, 1);
            this.m_lblSeparator.TabIndex = 1;
            //
            // m_lblTitle
            //
            this.m_lblTitle.Appearance.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
            this.m_lblTitle.Location = new System.Drawing.Point(3, 3);
            this.m_lblTitle.Name = "m_lblTitle";
            this.m_lblTitle.Size = new System.Drawing.Size(41, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Phones";
            //
            // CtrlPhones
            //
            this.AutoScaleDimensions = new System.Drawing.SizeF(6.0F, 13.0F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlPhones";
            this.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
        }


        public CtrlPhones()
        {
            InitializeComponent();
            m_ctrlList = new List<CtrlPhone>();
            // The button row's height must be read after InitializeComponent has created the row
            // styles.
            m_cmdNew.Click += new System.EventHandler(m_cmdNew_Click);

            TableLayoutPanelCellPosition position;
            position = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            // Saved so SetEnabled can restore the New button's row after collapsing it to zero
            // height.
            m_cmdNewRowHeight = m_tableLayoutPanel.RowStyles[position.Row].Height;
        }

        private void m_cmdNew_Click(object sender, EventArgs e)
        {
            CtrlPhone ctrl;
            string type;

            ctrl = AddUI();
            // AutoType runs only after AddUI, so the new control is already in m_ctrlList when it
            // is called.
            type = ctrl.AutoType();

            // The count already includes the new row, so only the first row added to an empty
            // editor starts as default, with Count equal to 1.
            ctrl.Data = new PhoneNumber
                            {
                                Label = type,
                                IsDefault = m_ctrlList.Count == 1
                            };

            // Raised after every add, delete or show/hide so the host can resize this control to
            // the sum of its row heights.
            OnHeightChanged();
        }

        private CtrlPhone AddUI()
        {
            int position;
            CtrlPhone ctrl;

            ctrl = new CtrlPhone();
            // The row gets a reference to the same list that it is appended to on the next line.
            ctrl.List = m_ctrlList;

            m_ctrlList.Add(ctrl);

            ctrl.SetAsDefaultClick += new EventHandler(ctrl_SetAsDefaultClick);
            ctrl.DeleteClicked += new EventHandler(ctrl_DeleteClicked);

            // The new row goes in just above the New button's row, which is always the last one,
            // and the button is moved down one row.
            position = m_tableLayoutPanel.RowStyles.Count - 1;
            // The row is one pixel taller than the control, so a 28-pixel CtrlPhone gets a
            // 29-pixel row.
            m_tableLayoutPanel.RowStyles.Insert(position, new RowStyle(SizeType.Absolute, ctrl.Height + 1));
            // The insert pushes the button's style down by one index, so the button follows it to
            // the new last row. With 3 styles, position is 2, the count becomes 4 and the button
            // moves to row 3.
            m_tableLayoutPanel.SetCellPosition(m_cmdNew, new TableLayoutPanelCellPosition(0, m_tableLayoutPanel.RowStyles.Count - 1));
            m_tableLayoutPanel.Controls.Add(ctrl, 0, position);

            return ctrl;
        }

        private void ctrl_SetAsDefaultClick(object sender, EventArgs e)
        {
            PhoneNumber data;

            foreach (CtrlPhone ctrl in m_ctrlList)
            {
                data = ctrl.Data;
                // Data is copied back after editing, so every row gets written and only the row
                // that raised the event ends up as the default.
                data.IsDefault = ctrl == sender;
                ctrl.Data = data;
            }
        }

        private void ctrl_DeleteClicked(object sender, EventArgs e)
        {
            bool found;
            PhoneNumber data;

            // DeleteUI runs first, so the default search below sees only the remaining rows.
            DeleteUI((CtrlPhone)sender);

            // If the deleted row held the default and rows remain, the first remaining row becomes
            // the default. An empty list keeps no default.
            if (m_ctrlList.Count > 0)
            {
                found = false;
                foreach (CtrlPhone ctrl in m_ctrlList)
                {
                    data = ctrl.Data;
                    if (data.IsDefault == true)
                    {
                        found = true;
                        break;
                    }
                }

                if (found == false)
                {
                    data = m_ctrlList[0].Data;
                    data.IsDefault = true;
                    m_ctrlList[0].Data = data;
                }
            }

            OnHeightChanged();
        }

        private void DeleteUI(CtrlPhone sender)
        {
            TableLayoutPanelCellPosition position;
            int index;
            Control ctrl;

            // The row index is taken while the control is still in the panel.
            position = m_tableLayoutPanel.GetCellPosition(sender);
            m_tableLayoutPanel.Controls.Remove(sender);
            m_ctrlList.Remove(sender);
            sender.SetAsDefaultClick -= new EventHandler(ctrl_SetAsDefaultClick);
            sender.DeleteClicked -= new EventHandler(ctrl_DeleteClicked);

            // Every control below the removed row moves up one cell before its RowStyle is
            // dropped, so no row is left empty. This includes the New button.
            for (index = position.Row + 1; index < m_tableLayoutPanel.RowStyles.Count; index++)
            {
                ctrl = m_tableLayoutPanel.GetControlFromPosition(0, index);
                // When no control is reported at that row, the New button is used if its stored
                // cell is that row.
                if (ctrl == null && m_tableLayoutPanel.GetCellPosition(m_cmdNew).Row == index)
                    ctrl = m_cmdNew;
                m_tableLayoutPanel.SetCellPosition(ctrl, new TableLayoutPanelCellPosition(0, index - 1));
            }

            // The style is removed only after the loop, so the loop bound still counts the removed
            // row.
            m_tableLayoutPanel.RowStyles.RemoveAt(position.Row);
        }

        private void OnHeightChanged()
        {
            float height;

            height = 0;
            // The row heights are summed and rounded up, e.g. 20 + 9 + 29 + 28 = 86 for a single
            // 28-pixel phone row.
            foreach (RowStyle style in m_tableLayoutPanel.RowStyles)
            {
                height += style.Height;
            }

            if (DesiredHeightChanged != null)
                DesiredHeightChanged(this,(int)Math.Ceiling(height));
        }

        public override IList<PhoneNumber> Data
        {
            get
            {
                List<PhoneNumber> data;

                data = new List<PhoneNumber>();
                // Builds a new list from each row's Data in row order, so changes to the returned
                // list do not reach the rows.
                foreach (CtrlPhone ctrl in m_ctrlList)
                    data.Add(ctrl.Data);

                return data;
            }

            set
            {
                int index;
                bool found;
                PhoneNumber data;

                // Rows are added or removed at the end until their count equals value.Count, and
                // then each row is filled by position. Null value is not handled.
                if (value.Count != m_ctrlList.Count)
                {
                    if (value.Count > m_ctrlList.Count)
                    {
                        for (index = m_ctrlList.Count; index < value.Count; index++) AddUI();
                    }
                    else if (value.Count < m_ctrlList.Count)
                    {
                        // Deleting from the end keeps the lower indexes valid while rows are
                        // removed.
                        for (index = m_ctrlList.Count - 1; index >= value.Count; index--) DeleteUI(m_ctrlList[index]);
                    }
                }

                // The row count is final at this point, so the height can be reported before the
                // rows are filled.
                OnHeightChanged();

                found = false;
                for (index = 0; index < value.Count; index++)
                {
                    m_ctrlList[index].Data = value[index];
                    // found only records whether any incoming item is a default, so several
                    // defaults are kept as given.
                    if (value[index].IsDefault == true) found = true;
                }

                // If not found, then set the first item found as the default
                if (m_ctrlList.Count > 0 && found == false)
                {
                    data = m_ctrlList[0].Data;
                    data.IsDefault = true;
                    m_ctrlList[0].Data = data;
                }
            }
        }

        public override void SetEnabled(bool isEnabled)
        {
            TableLayoutPanelCellPosition position;

            // Only the New button is hidden; the existing phone rows are left as they are.
            m_cmdNew.Visible = isEnabled;

            // The button's row is always the last one, so this is the style that AddUI and
            // DeleteUI keep at the end.
            position = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            if (isEnabled)
                m_tableLayoutPanel.RowStyles[position.Row].Height = m_cmdNewRowHeight;
            else
                m_tableLayoutPanel.RowStyles[position.Row].Height = 0;

            OnHeightChanged();
        }
    }
}
