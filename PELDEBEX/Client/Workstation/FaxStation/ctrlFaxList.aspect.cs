/*
 * Turns user input on the fax list into actions. All menu items share menu_ItemClick, which
 * dispatches by comparing the clicked item with each menu field. Opening the context menu and
 * changing the selection both rerun SetButtons. The key-open and key-delete handlers act only when
 * the matching menu item is enabled, so keys and menus follow the same rules. Focus changes drive
 * the preview once loading has started, and the Fax header and drag start get special handling.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraBars;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;

namespace PELDEBEX.Client.Workstation.FaxStation
{
    public partial class ctrlFaxList
    {
        // menu
        private void menu_ItemClick(object sender, ItemClickEventArgs e)
        {
            // An item that matches no branch is ignored; the date browser button is not wired to
            // this handler.
            if (e.Item == m_mnuRemove)
                this.Remove();
            else if (e.Item == m_mnuOpen)
                this.Open();
            else if (e.Item == m_mnuIncomingOutgoing)
                this.SwitchIncomingOutgoing();
            else if (e.Item == m_mnuRestart)
                this.RestartFax();
            else if (e.Item == m_mnuComment)
                this.ShowComment();
        }

        // m_ppuMain
        private void m_ppuMain_BeforePopup(object sender, EventArgs e)
        {
            // Enablement is recomputed just before the menu shows, so it matches the current
            // selection and fax statuses.
            SetButtons();
        }

        // m_lvwList
        private void m_lvwList_AsyncFocusedArgsChanged(object sender, FocusedNodeChangedEventArgs e)
        {
            //装载wait的时候点界面没有反应;
            if (!m_ifFinishLoading)
                return;

            // OnUpdateStatus also calls this handler with null event arguments, which is why the
            // focused item is read from the list rather than from e.
            NewFaxEventArgs nfea = m_lvwList.FocusedArgs;

            if (nfea == null)
                m_logger.Debug("FocusedNodeChanged: null");
            else
                m_logger.DebugFormat("FocusedNodeChanged: '{0}'", nfea.BinaryFilePath);

            // Preview either raises PreviewItem at once or starts a download first.
            this.Preview();
        }

        private void m_lvwList_SelectionChanged(object sender, EventArgs e)
        {
            SetButtons();
        }

        private void m_lvwList_KeyOpen(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            Cursor old = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                // Goes through the menu's enabled state so a key press cannot open faxes that
                // SetButtons has disabled, such as an unfinished fax.
                if (m_mnuOpen.Enabled) this.Open();
            }
            finally
            {
                this.Cursor = old;
            }
        }

        private void m_lvwList_KeyDelete(object sender, IList<NewFaxEventArgs> objects, KeyEventArgs e)
        {
            Cursor old = this.Cursor;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                if (m_mnuRemove.Enabled) this.Remove();
            }
            finally
            {
                this.Cursor = old;
            }
        }

        private void m_lvwList_CustomDrawColumnHeader(object sender, CustomDrawColumnHeaderEventArgs e)
        {
            // ignore last empty column
            if (e.Column == null) return;

            // Other headers keep their default painting.
            if (e.Column.FieldName != "Fax") return;

            // handle painting manually
            if (e.Column.SortOrder == SortOrder.None)
            {
                // With no sort order, the standard header background is drawn first and the Fax
                // icon is placed unscaled at the caption's top-left corner; a sorted column falls
                // through to default painting.
                e.Painter.DrawObject(e.ObjectArgs);

                Graphics g = e.Graphics;
                Image img = PELDEBEX.Client.Icon.ControlIconList.ImageList.Images[m_indexFaxHeader];
                Rectangle rect = e.CaptionRect;
                g.DrawImageUnscaled(img, rect.Location);

                e.Handled = true; //vital- indicates that there is no further painting requred
            }
        }

        private void m_lvwList_BeforeDragNode(object sender, BeforeDragNodeEventArgs e)
        {
            NewFaxEventArgs log = m_lvwList.FindArgs(e.Node);
            // Only faxes whose status is Done can be dragged out of the list.
            if (log.Fax.Status != FaxStatus.Done)
                e.CanDrag = false;
        }
    }
}
