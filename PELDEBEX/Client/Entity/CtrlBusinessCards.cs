/*
 * Hosts a variable number of CtrlBusinessCard editors in a one-column TableLayoutPanel, between a
 * fixed title and separator and a "New" button that stays in the last row. Adding a card inserts a
 * fixed-height row just above the button. Deleting a card moves every later control up one row and
 * removes the empty row. After each change, the sum of all row heights is sent through
 * DesiredHeightChanged so the host can resize this control. Data returns the cards that have a
 * picture plus the saved cards that were removed; setting Data first matches the number of editors
 * to the list, then fills them by position.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using PELDEBEX.ServerCluster.Property;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    public partial class CtrlBusinessCards : UIElement<IList<BusinessCardLong>>
    {
        /// <summary>
        /// Editors currently on screen, kept in the same order as their rows; the Data setter
        /// relies on this order to match list items to editors.
        /// </summary>
        private List<CtrlBusinessCard> m_ctrlList;          //Exist Data.
        /// <summary>
        /// Removed editors whose card already had an Id. No method here empties this list, so each
        /// one keeps appearing in Data as a delete.
        /// </summary>
        private List<CtrlBusinessCard> m_ctrlListDeleted;       //Deleted Data.
        /// <summary>
        /// The designed height of the button's row (28 at start). It is saved so SetEnabled can
        /// restore the row after shrinking it to 0.
        /// </summary>
        private float m_cmdNewRowHeight;

        /// <summary>
        /// Raised with the rounded-up sum of all row heights; with no cards and the button shown
        /// this is 20 + 9 + 28 = 57.
        /// </summary>
        public event DesiredHeightChangedDelegate DesiredHeightChanged;

        #region Constructors & Destructors

        public CtrlBusinessCards():base()
        {
            InitializeComponent();

            m_ctrlList = new List<CtrlBusinessCard>();
            m_ctrlListDeleted = new List<CtrlBusinessCard>();

            m_cmdNew.Click += m_cmdNew_Click;
            TableLayoutPanelCellPosition l_tlpCellPosition = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            // The row index is looked up from the button's actual position, so it is not
            // hard-coded.
            m_cmdNewRowHeight = m_tableLayoutPanel.RowStyles[l_tlpCellPosition.Row].Height;
        }

        #endregion

        #region Private Methods

        private void m_cmdNew_Click(object sender, EventArgs e)
        {
            CtrlBusinessCard l_ctrl = AddUI();
            // A new card starts with an empty BusinessCard and is marked as an Add.
            l_ctrl.Data = new BusinessCardLong() { BusinessCard = new BusinessCard(), PictureChangeType = ChangeType.Add };
            OnHeightChanged();
        }

        /// <summary>
        /// For Add New UI
        /// </summary>
        /// <returns>Added User Control</returns>
        private CtrlBusinessCard AddUI()
        {
            CtrlBusinessCard l_ctrl = new CtrlBusinessCard();
            m_ctrlList.Add(l_ctrl);
            l_ctrl.DeleteClicked += ctrl_DeleteClicked;

            // This index is the button's current row, which is always the last one. Example: with
            // 3 rows it is 2. The new row is inserted at 2, the button moves to row 3, and the
            // editor goes into row 2.
            int l_tlpPreIndex = m_tableLayoutPanel.RowStyles.Count - 1;
            m_tableLayoutPanel.RowStyles.Insert(l_tlpPreIndex, new System.Windows.Forms.RowStyle(SizeType.Absolute, l_ctrl.Height + 1));
            // The button is moved before the editor is added, so the editor does not land in the
            // cell the button still holds.
            m_tableLayoutPanel.SetCellPosition(m_cmdNew, new TableLayoutPanelCellPosition(0, m_tableLayoutPanel.RowStyles.Count - 1));
            m_tableLayoutPanel.Controls.Add(l_ctrl, 0, l_tlpPreIndex);

            return l_ctrl;
        }

        private void ctrl_DeleteClicked(object sender, EventArgs e)
        {
            DeleteUI((CtrlBusinessCard)sender);
            OnHeightChanged();
        }

        /// <summary>
        /// For Delete UI
        /// </summary>
        /// <param name="sender">Deleted User Control</param>
        private void DeleteUI(CtrlBusinessCard sender)
        {
            // The row is read before the control is removed, because the row index is needed
            // afterwards to close the gap.
            TableLayoutPanelCellPosition l_tlpCellPositionOriginal = m_tableLayoutPanel.GetCellPosition(sender);

            m_tableLayoutPanel.Controls.Remove(sender);

            m_ctrlList.Remove(sender);
            sender.DeleteClicked -= ctrl_DeleteClicked;

            BusinessCardLong l_businessCard = sender.Data;
            // Cards with no Id are dropped entirely. Cards that already have an Id are marked
            // Delete and kept so their removal still appears in Data.
            if (l_businessCard.BusinessCard.Id != Guid.Empty)
            {
                l_businessCard.PictureChangeType = ChangeType.Delete;
                m_ctrlListDeleted.Add(sender);
            }

            // Every control below the removed row, including the button, moves up one row before
            // that row's style is removed. Example: editors in rows 2 and 3 with the button in row
            // 4; deleting row 2 moves row 3 to 2 and row 4 to 3, then style 2 is removed.
            for (int i = l_tlpCellPositionOriginal.Row + 1; i < m_tableLayoutPanel.RowStyles.Count; i++)
            {
                Control l_tlpControl = m_tableLayoutPanel.GetControlFromPosition(0, i);
                m_tableLayoutPanel.SetCellPosition(l_tlpControl, new TableLayoutPanelCellPosition(0, i - 1));
            }
            m_tableLayoutPanel.RowStyles.RemoveAt(l_tlpCellPositionOriginal.Row);
        }

        private void OnHeightChanged()
        {
            float l_height = 0.0f;
            // The sum covers the title, the separator, each editor row and the button row, which
            // is 0 while disabled.
            foreach (RowStyle l_rowStyle in m_tableLayoutPanel.RowStyles)
            {
                l_height += l_rowStyle.Height;
            }

            if (DesiredHeightChanged != null) DesiredHeightChanged(this, (int)Math.Ceiling(l_height));
        }

        #endregion

        #region Implement Abstract Methods

        public override IList<BusinessCardLong> Data
        {
            get
            {
                List<BusinessCardLong> businessCard = new List<BusinessCardLong>();
                foreach (CtrlBusinessCard ctrl in m_ctrlList)
                {
                    // Editors without a picture stream add nothing here, so a card added without a
                    // picture is not returned.
                    if (ctrl.Data.PictureStream != null)
                        businessCard.Add(ctrl.Data);
                }
                foreach (CtrlBusinessCard ctrl in m_ctrlListDeleted)
                {
                    // don't send add & delete 
                    if (!businessCard.Contains(ctrl.Data))
                        businessCard.Add(ctrl.Data);
                }

                return businessCard;
            }
            set
            {
                // Adjust Control Quantity
                if (value.Count == m_ctrlList.Count)
                {
                    // Existed Card Count is right. No Need Add or Delete.
                }
                else if (value.Count > m_ctrlList.Count)
                {
                    // Add UI
                    for (int i = m_ctrlList.Count; i < value.Count; i++)
                        AddUI();
                }
                else if (value.Count < m_ctrlList.Count)
                {
                    // Delete UI
                    for (int i = m_ctrlList.Count - 1; i >= value.Count; i--)
                        DeleteUI(m_ctrlList[i]);
                }
                OnHeightChanged();

                //value
                for (int i = 0; i < value.Count; i++)
                {
                    // Items are assigned by position, so value[i] goes to the editor in the i-th
                    // card row.
                    m_ctrlList[i].Data = value[i];
                }
            }
        }

        public override void SetEnabled(bool isEnabled)
        {
            // Disabling hides the button and shrinks its row to 0, which reduces the reported
            // height; the card editors themselves are not changed.
            m_cmdNew.Visible = isEnabled;

            TableLayoutPanelCellPosition l_tlpCellPosition = m_tableLayoutPanel.GetCellPosition(m_cmdNew);
            m_tableLayoutPanel.RowStyles[l_tlpCellPosition.Row].Height = (isEnabled) ? m_cmdNewRowHeight : 0;

            OnHeightChanged();
        }

        #endregion
    }
}
