/*
 * Shows an editable list of email addresses as a vertical stack of CtrlEmail rows in one table,
 * between a title and separator at the top and a New button in the last row. AddUI and DeleteUI
 * keep m_ctrlList, the table's rows and the button's position in step, so the n-th list entry sits
 * in table row n+2. After each change the handlers keep at least one address marked default when
 * the list is not empty, then OnHeightChanged reports the summed row heights so a container can
 * resize this control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Client.Entity
{
    public class CtrlEmails : UIElement<IList<EmailAddress>>
    {
        /// <summary>
        /// Email rows in display order; each CtrlEmail also gets this same list through its List
        /// property.
        /// </summary>
        List<CtrlEmail> m_ctrlList;
        /// <summary>
        /// Height of the New button's row as designed, kept so SetEnabled can restore the row after
        /// collapsing it to zero.
        /// </summary>
        float m_cmdNewRowHeight;

        public event DesiredHeightChangedDelegate DesiredHeightChanged;

        public CtrlEmails()
        {
            InitializeComponent();
            m_ctrlList = new List<CtrlEmail>();

            this.m_cmdNew.Click += new System.EventHandler(this.m_cmdNew_Click);

            TableLayoutPanelCellPosition position = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            // Read after InitializeComponent, while the button still sits in its designed row.
            m_cmdNewRowHeight = m_tableLayoutPanel.RowStyles[position.Row].Height;
        }
        #region Design

        private System.ComponentModel.IContainer components = null;

        /// <summary> 
        /// 清理任何正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_tableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
            this.m_cmdNew = new DevExpress.XtraEditors.SimpleButton();
            this.m_tableLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_tableLayoutPanel
            // 
            this.m_tableLayoutPanel.ColumnCount = 1;
            this.m_tableLayoutPanel.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.m_tableLayoutPanel.Controls.Add(this.m_cmdNew, 0, 2);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblSeparator, 0, 1);
            this.m_tableLayoutPanel.Controls.Add(this.m_lblTitle, 0, 0);
            this.m_tableLayoutPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.m_tableLayoutPanel.Location = new System.Drawing.Point(0, 0);
            this.m_tableLayoutPanel.Margin = new System.Windows.Forms.Padding(0);
            this.m_tableLayoutPanel.Name = "m_tableLayoutPanel";
            this.m_tableLayoutPanel.RowCount = 3;
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 9F));
            this.m_tableLayoutPanel.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 28F));
            this.m_tableLayoutPanel.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.TabIndex = 0;
            // 
            // m_lblSeparator
            // 
            this.m_lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
                        | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.None;
            this.m_lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.NoBorder;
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
            this.m_lblTitle.Size = new System.Drawing.Size(36, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Emails";
            // 
            // m_cmdNew
            // 
            this.m_cmdNew.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdNew.Appearance.Options.UseBackColor = true;
            this.m_cmdNew.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Flat;
            this.m_cmdNew.Image = global::PELDEBEX.Client.Entity.Properties.Resources.add;
            this.m_cmdNew.Location = new System.Drawing.Point(3, 35);
            this.m_cmdNew.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_cmdNew.Name = "m_cmdNew";
            this.m_cmdNew.Size = new System.Drawing.Size(67, 20);
            this.m_cmdNew.TabIndex = 2;
            this.m_cmdNew.Text = "New";
            // 
            // CtrlEmails
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlEmails";
            this.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private DevExpress.XtraEditors.LabelControl m_lblTitle;
        private DevExpress.XtraEditors.SimpleButton m_cmdNew;
        private DevExpress.XtraEditors.LabelControl m_lblSeparator;

        #endregion

        void m_cmdNew_Click(object sender, EventArgs e)
        {
            CtrlEmail ctrl = AddUI();

            string label = ctrl.AutoType();
            // AddUI has already added the control, so a count of one means this is the only
            // address and it becomes the default.
            ctrl.Data = new EmailAddress { Label = label, IsDefault = (m_ctrlList.Count == 1) };

            OnHeightChanged();
        }
        CtrlEmail AddUI()
        {
            CtrlEmail ctrl = new CtrlEmail { List = m_ctrlList };
            m_ctrlList.Add(ctrl);

            ctrl.SetAsDefaultClick += new EventHandler(ctrl_SetAsDefaultClick);
            ctrl.DeleteClicked += new EventHandler(ctrl_DeleteClicked);

            int index = m_tableLayoutPanel.RowStyles.Count - 1;
            // The new row goes just before the last row, which holds the button; with no emails
            // yet, index is 2 and the button moves to row 3.
            m_tableLayoutPanel.RowStyles.Insert(index, new RowStyle { SizeType = SizeType.Absolute, Height = ctrl.Height+1 });
            m_tableLayoutPanel.SetCellPosition(m_cmdNew, new TableLayoutPanelCellPosition(0, m_tableLayoutPanel.RowStyles.Count - 1));
            m_tableLayoutPanel.Controls.Add(ctrl, 0, index);

            return ctrl;
        }
        void ctrl_SetAsDefaultClick(object sender, EventArgs e)
        {
            // Marks only the sender as default and clears the flag on every other row.
            foreach (CtrlEmail ctrl in m_ctrlList)
            {
                EmailAddress emailAddress = ctrl.Data;
                emailAddress.IsDefault = (ctrl == sender);
                ctrl.Data = emailAddress;
            }
        }
        void ctrl_DeleteClicked(object sender, EventArgs e)
        {
            DeleteUI((CtrlEmail)sender);

            // Deleting the default row would leave no default, so the first remaining row takes
            // it.
            if (m_ctrlList.Count > 0)
            {
                // find the default email address
                bool hasDefault = false;
                foreach (CtrlEmail ctrl in m_ctrlList)
                {
                    if (ctrl.Data.IsDefault)
                    {
                        hasDefault = true;
                        break;
                    }
                }
                // if the default email address was deleted, set the first email address as default
                if (!hasDefault)
                {
                    EmailAddress emailAddress = m_ctrlList[0].Data;
                    emailAddress.IsDefault = true;
                    m_ctrlList[0].Data = emailAddress;
                }
            }

            OnHeightChanged();
        }
        void DeleteUI(CtrlEmail sender)
        {
            TableLayoutPanelCellPosition position = m_tableLayoutPanel.GetCellPosition(sender);

            m_tableLayoutPanel.Controls.Remove(sender);
            m_ctrlList.Remove(sender);
            sender.SetAsDefaultClick -= new EventHandler(ctrl_SetAsDefaultClick);
            sender.DeleteClicked -= new EventHandler(ctrl_DeleteClicked);

            // Moves each control below the removed row up by one. If the lookup finds nothing for
            // the button's row, the button is moved explicitly. Example: with title, separator, A,
            // B and the button, deleting A (row 2) moves B to row 2 and the button to row 3, then
            // row style 2 is dropped.
            for (int i = position.Row + 1; i < m_tableLayoutPanel.RowStyles.Count; i++)
            {
                Control ctrl = m_tableLayoutPanel.GetControlFromPosition(0, i);
                if (ctrl == null && m_tableLayoutPanel.GetCellPosition(m_cmdNew).Row == i)
                    ctrl = m_cmdNew;
                m_tableLayoutPanel.SetCellPosition(ctrl, new TableLayoutPanelCellPosition(0, i-1));
            }

            m_tableLayoutPanel.RowStyles.RemoveAt(position.Row);
        }
        void OnHeightChanged()
        {
            // Example: with no emails the rows are 20+9+28 = 57; one email of height 24 adds 25,
            // giving 82.
            float controlHeight = 0;
            foreach (RowStyle rowStyle in m_tableLayoutPanel.RowStyles)
            {
                controlHeight += rowStyle.Height;
            }

            if (DesiredHeightChanged != null)
                DesiredHeightChanged(this, (int)Math.Ceiling(controlHeight));
        }

        #region UIElement<IList<EmailAddress>>
        public override IList<EmailAddress> Data
        {
            get
            {
                // Builds a new list on each read, so changing it does not change the controls.
                IList<EmailAddress> list = new List<EmailAddress>();
                foreach (CtrlEmail ctrl in m_ctrlList)
                    list.Add(ctrl.Data);
                return list;
            }
            set
            {
                // Adds or removes rows only at the end until the counts match; removal runs
                // backwards so the indices that remain stay valid. value must not be null.
                if (value.Count != m_ctrlList.Count)
                {
                    if (value.Count > m_ctrlList.Count)
                    {
                        for (int i = m_ctrlList.Count; i < value.Count; i++)
                        {
                            AddUI();
                        }
                    }
                    else if (value.Count < m_ctrlList.Count)
                    {
                        for (int i = m_ctrlList.Count - 1; i >= value.Count; i--)
                        {
                            DeleteUI(m_ctrlList[i]);
                        }
                    }
                }
                // Rows are resized before any data is assigned.
                OnHeightChanged();

                bool hasDefault = false;
                for (int i = 0; i < value.Count; i++)
                {
                    m_ctrlList[i].Data = value[i];
                    if (value[i].IsDefault)
                        hasDefault = true;
                }

                // If no incoming entry is default, the first row is marked default; several
                // incoming defaults are kept as given.
                if (m_ctrlList.Count > 0 && !hasDefault)
                {
                    EmailAddress emailAddress = m_ctrlList[0].Data;
                    emailAddress.IsDefault = true;
                    m_ctrlList[0].Data = emailAddress;
                }
            }
        }
        #endregion

        #region UIElement
        public override void SetEnabled(bool isEnabled)
        {
            m_cmdNew.Visible = isEnabled;

            TableLayoutPanelCellPosition position = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            // Hiding the button alone would leave its row's space, so the row height drops to zero
            // and the reported height shrinks by the same amount.
            m_tableLayoutPanel.RowStyles[position.Row].Height = isEnabled? m_cmdNewRowHeight: 0;

            OnHeightChanged();
        }
        #endregion
    }
}
