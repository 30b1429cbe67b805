/*
 * Edits a list of PostAddress values by showing one CtrlAddress per entry as rows of a one-column
 * table layout, with the New button always kept in the last row. Adding or deleting a row moves
 * the button and the row styles so rows stay in sequence, and OnHeightChanged then sums every row
 * height and raises DesiredHeightChanged so the host can resize this control. m_ctrlList is handed
 * to every child and its order matches both the row order and the order of Data. Choosing a
 * default on one row clears it on all others. After a delete or a Data assignment, the first row
 * is made default when no row is.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using PELDEBEX.Client.Entity.Controls;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Entity.Manager;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.Client.Framework.Entity.EntityDetail;
using DevExpress.XtraEditors;

namespace PELDEBEX.Client.Entity
{
    public class CtrlAddresses : UIElement<IList<PostAddress>>
    {
        public event DesiredHeightChangedDelegate DesiredHeightChanged;
        
        public CtrlAddresses()
        {
            InitializeComponent();
            m_ctrlList = new List<CtrlAddress>();
            m_cmdNew.Click += m_cmdNew_Click;
            
            TableLayoutPanelCellPosition position = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            // Keeps the button row's designer height (28) so SetEnabled can restore it after
            // collapsing the row to 0.
            m_cmdNewRowHeight = m_tableLayoutPanel.RowStyles[position.Row].Height;
        }

        void m_cmdNew_Click(object sender, EventArgs e)
        {
            CtrlAddress ctrl = AddUI();

            String label = ctrl.AutoType();
            // AddUI has already added the control, so a count of 1 means this is the only address
            // and it becomes the default. Later additions start as non-default.
            ctrl.Data = new PostAddress { Label = label, IsDefault = m_ctrlList.Count == 1 };
            OnHeightChanged();
        }

        private CtrlAddress AddUI()
        {
            CtrlAddress ctrl = new CtrlAddress();
            // Every child shares this same list instance, which this class adds to and removes
            // from.
            ctrl.List = m_ctrlList;
            m_ctrlList.Add(ctrl);

            ctrl.SetAsDefaultClick += ctrl_SetAsDefaultClick;
            ctrl.DeleteClicked += ctrl_DeleteClicked;

            // The new row takes the index of the current last row, the button's row. With the
            // three designer rows (20, 9, 28), row is 2, the new style goes in at 2 and the button
            // moves to row 3.
            Int32 row = m_tableLayoutPanel.RowStyles.Count - 1;
            m_tableLayoutPanel.RowStyles.Insert(row, new RowStyle(SizeType.Absolute, ctrl.Height + 1));
            // The button is moved before the address control is added so that cell (0, row) is
            // free for it.
            m_tableLayoutPanel.SetCellPosition(m_cmdNew, new TableLayoutPanelCellPosition(0, m_tableLayoutPanel.RowStyles.Count - 1));

            m_tableLayoutPanel.Controls.Add(ctrl, 0, row);

            return ctrl;
        }

        void ctrl_SetAsDefaultClick(object sender, EventArgs e)
        {
            foreach (CtrlAddress ctrl in m_ctrlList)
            {
                PostAddress data = ctrl.Data;
                // Every row's data is rewritten with IsDefault true only for the row that raised
                // the event, leaving exactly one default.
                data.IsDefault = ctrl == sender;
                ctrl.Data = data;
            }
        }

        void ctrl_DeleteClicked(object sender, EventArgs e)
        {
            DeleteUI((CtrlAddress)sender);

            // With rows left and none marked default, for example after deleting the default row,
            // the first remaining row is promoted.
            if (m_ctrlList.Count > 0)
            {
                Boolean hasDefault = false; ;
                foreach (CtrlAddress ctrl in m_ctrlList)
                {
                    PostAddress data = ctrl.Data;
                    if (data.IsDefault)
                    {
                        hasDefault = true;
                        break;
                    }
                }
                if (!hasDefault)
                {
                    PostAddress data = m_ctrlList[0].Data;
                    data.IsDefault = true;
                    m_ctrlList[0].Data = data;
                }
            }

            OnHeightChanged();
        }

        private void DeleteUI(CtrlAddress sender)
        {
            TableLayoutPanelCellPosition position = m_tableLayoutPanel.GetCellPosition(sender);

            m_tableLayoutPanel.Controls.Remove(sender);
            m_ctrlList.Remove(sender);

            sender.SetAsDefaultClick -= ctrl_SetAsDefaultClick;
            sender.DeleteClicked -= ctrl_DeleteClicked;

            // Each row below the deleted one moves up by one, from the row just after it through
            // the last row style.
            Int32 row = position.Row + 1;
            while (row < m_tableLayoutPanel.RowStyles.Count)
            {
                Control toMove = m_tableLayoutPanel.GetControlFromPosition(0, row);
                // If the lookup finds nothing in this row but the button is recorded there, the
                // button is what moves, so it stays directly after the last address.
                if (toMove == null && m_tableLayoutPanel.GetCellPosition(m_cmdNew).Row == row)
                    toMove = m_cmdNew;
                m_tableLayoutPanel.SetCellPosition(toMove, new TableLayoutPanelCellPosition(0, row - 1));
                row += 1;
            }
            // The deleted row's style is removed only after the controls below have moved up, so
            // row styles and cell positions stay aligned.
            m_tableLayoutPanel.RowStyles.RemoveAt(position.Row);
        }

        private void OnHeightChanged()
        {
            // Adds up all absolute row heights. With no addresses this is 20 + 9 + 28 = 57, and
            // each address adds its height plus 1. The total is rounded up before being raised.
            Single height = 0;
            foreach (RowStyle style in m_tableLayoutPanel.RowStyles)
            {
                height += style.Height;
            }

            if (DesiredHeightChanged != null) DesiredHeightChanged(this, (Int32)Math.Ceiling(height));
        }

        // implement
        public override IList<PostAddress> Data
        {
            get
            {
                // Builds a new list from each child's Data in row order, so adding to or removing
                // from the returned list does not change the rows.
                List<PostAddress> result = new List<PostAddress>();
                foreach (CtrlAddress ctrl in m_ctrlList) result.Add(ctrl.Data);
                return result;
            }
            set
            {
                // Brings the row count to value.Count by adding rows at the end or deleting from
                // the last index backward, which keeps the indices valid while rows are removed.
                if (value.Count != m_ctrlList.Count)
                {
                    if (value.Count > m_ctrlList.Count)
                    {
                        for (Int32 i = m_ctrlList.Count; i < value.Count; i += 1) AddUI();
                    }
                    else if (value.Count < m_ctrlList.Count)
                    {
                        for (Int32 i = m_ctrlList.Count - 1; i >= value.Count; i -= 1) DeleteUI(m_ctrlList[i]);
                    }
                }
                // Raised once after the row count is settled and before the entries are written.
                OnHeightChanged();

                // Normal
                Boolean hasDefault = false;
                for (Int32 i = 0; i < value.Count; i += 1)
                {
                    m_ctrlList[i].Data = value[i];
                    if (value[i].IsDefault) hasDefault = true;
                }

                // Adjust Default
                if (m_ctrlList.Count > 0 && !hasDefault)
                {
                    // Runs only when no incoming entry is default. If several entries are marked
                    // default, they are kept as given.
                    PostAddress address = m_ctrlList[0].Data;
                    address.IsDefault = true;
                    m_ctrlList[0].Data = address;
                }

            }
        }

        /// <summary>
        /// Hides the button and sets its row height to 0, or restores the stored height. The
        /// recomputed height lets the host shrink or grow by that row. The address rows themselves
        /// are not changed.
        /// </summary>
        public override void SetEnabled(Boolean isEnabled)
        {
            m_cmdNew.Visible = isEnabled; 
            TableLayoutPanelCellPosition position = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            if (isEnabled) m_tableLayoutPanel.RowStyles[position.Row].Height = m_cmdNewRowHeight;
            else m_tableLayoutPanel.RowStyles[position.Row].Height = 0;

            OnHeightChanged();
        }

        #region Generated stuff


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
            this.m_cmdNew = new DevExpress.XtraEditors.SimpleButton();
            this.m_lblSeparator = new DevExpress.XtraEditors.LabelControl();
            this.m_lblTitle = new DevExpress.XtraEditors.LabelControl();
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
            // m_cmdNew
            // 
            this.m_cmdNew.Appearance.BackColor = System.Drawing.Color.Transparent;
            this.m_cmdNew.Appearance.Options.UseBackColor = true;
            this.m_cmdNew.ButtonStyle = DevExpress.XtraEditors.Controls.BorderStyles.Office2003;
            this.m_cmdNew.Image = global::PELDEBEX.Client.Entity.Properties.Resources.add;
            this.m_cmdNew.Location = new System.Drawing.Point(3, 35);
            this.m_cmdNew.Margin = new System.Windows.Forms.Padding(3, 6, 3, 3);
            this.m_cmdNew.Name = "m_cmdNew";
            this.m_cmdNew.Size = new System.Drawing.Size(67, 20);
            this.m_cmdNew.TabIndex = 2;
            this.m_cmdNew.Text = "New";
            // 
            // m_lblSeparator
            // 
            this.m_lblSeparator.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.m_lblSeparator.AutoSizeMode = DevExpress.XtraEditors.LabelAutoSizeMode.Vertical;
            this.m_lblSeparator.BorderStyle = DevExpress.XtraEditors.Controls.BorderStyles.Simple;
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
            this.m_lblTitle.Size = new System.Drawing.Size(59, 13);
            this.m_lblTitle.TabIndex = 0;
            this.m_lblTitle.Text = "Addresses";
            // 
            // CtrlAddresses
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.m_tableLayoutPanel);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "CtrlAddresses";
            this.Size = new System.Drawing.Size(754, 63);
            this.m_tableLayoutPanel.ResumeLayout(false);
            this.m_tableLayoutPanel.PerformLayout();
            this.ResumeLayout(false);

        }

        #endregion

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Holds one CtrlAddress per address, in the same order as the rows under the title and
        /// separator.
        /// </summary>
        private List<CtrlAddress> m_ctrlList;
        private System.Windows.Forms.TableLayoutPanel m_tableLayoutPanel;
        private LabelControl m_lblTitle;
        private SimpleButton m_cmdNew;
        private LabelControl m_lblSeparator;
        /// <summary>
        /// Designer height of the button row, captured in the constructor.
        /// </summary>
        private Single m_cmdNewRowHeight;
    }
}
