/*
 * Keeps the list tied to the configured date range. It clamps that range to the SQL date limits,
 * reloads when the date browser reports a new range, and reloads once the day changes while
 * connected.
 */
using System;
using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.Utils;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.License;
using PELDEBEX.Library.BaseTreeList;
using PELDEBEX.Library.BaseWorker;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Library.CommonLibrary;
using PELDEBEX.Client.Global;
using PELDEBEX.Client.Access.Event;
using PELDEBEX.Client.Access.Proxy;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.DateBrowser.EventArgs;
using PELDEBEX.Client.Language;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Framework.Fax.Action.EventArgs;
using PELDEBEX.Client.Framework.Fax.Viewer.EventArgs;

namespace PELDEBEX.Client.Workstation.FaxStation
{
    public partial class ctrlFaxList
    {
        /// <summary>
        /// A From earlier than Constants.SqlMinimumDateTime is raised to that value before it
        /// reaches a QueryParam.
        /// </summary>
        private DateTime DateFrom
        {
            get
            {
                DateTime time = ItemList.Fax.DateValue.From;
                if (time < Constants.SqlMinimumDateTime)
                    time = Constants.SqlMinimumDateTime;
                return time;
            }
        }

        /// <summary>
        /// A To later than Constants.SqlMaximumDateTime is lowered to that value in the same way.
        /// </summary>
        private DateTime DateTo
        {
            get
            {
                DateTime time = ItemList.Fax.DateValue.To;
                if (time > Constants.SqlMaximumDateTime)
                    time = Constants.SqlMaximumDateTime;
                return time;
            }
        }

        private EventArgs OnUpdateDateEdit(string key, object sender, System.EventArgs e)
        {
            // Events from any other sender are ignored.
            if (sender != m_modDateBrowser)
                return null;

            DateChangedEventArgs dcea = (DateChangedEventArgs)e;
            m_mnuDateBrowser.Caption = dcea.Value.ToString();
            // The new range is stored and saved to config before RefreshData, which reads it back
            // through DateFrom and DateTo.
            ItemList.Fax.DateValue = dcea.Value;
            ItemList.instanceOf().SaveConfig();
            this.RefreshData();
            return null;
        }

        private EventArgs OnClose(string key, object sender, System.EventArgs e)
        {
            m_ppuDateBrowser.HidePopup();
            return null;
        }

        private void m_timerDate_Tick(object sender, EventArgs e)
        {
            // The timer is stopped during the tick and restarted in finally, so the next tick
            // cannot run into a refresh that is still in progress.
            m_timerDate.Enabled = false;

            DateTime newTime = DateTime.Now;
            try
            {
                if (newTime.Day != m_curTime.Day)
                {
                    // While disconnected, m_curTime is kept, so the check repeats on each tick
                    // until a connection allows the refresh.
                    if (ClientEvent.InstanceOf().IfConnected == Framework.Default.Types.ConnectionStatus.Connected)
                    {
                        m_curTime = newTime;
                        this.RefreshData();
                        m_mnuDateBrowser.Caption = ItemList.Fax.DateValue.ToString();
                    }
                }                

            }
            finally
            {
                m_timerDate.Enabled = true;
            }

        }
    }
}
