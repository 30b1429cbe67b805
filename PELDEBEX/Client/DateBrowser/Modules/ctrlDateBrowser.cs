/*
 * Shows two date pickers for the first and last day of a list's range and reports the choice
 * through shell events. OnLoad fills the pickers from a given range or from the fax settings,
 * turning the exclusive end into the last day shown. OK converts the pickers back into a DateValue
 * with an exclusive end, raises DateChanged and then Close. Close raises only Close.
 */
using System;
using System.Windows.Forms;
using PELDEBEX.Client.Config;
using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.DateBrowser.EventArgs;
using PELDEBEX.Client.Language;

namespace PELDEBEX.Client.DateBrowser.Modules
{
    /// <summary>
    /// Lets the user pick the date range that a list shows: a first and a last day, then OK
    /// (DateBrowser.EventKeys.DateChanged) or Close (DateBrowser.EventKeys.Close).
    /// </summary>
    [Module("DateBrowser.Modules.ctrlDateBrowser", AllowMultipleInstances = true)]
    public class ctrlDateBrowser : BaseUserControl
    {
        private readonly DateTimePicker m_dtpFrom = new DateTimePicker { Name = "m_dtpFrom", Format = DateTimePickerFormat.Short, Dock = DockStyle.Top };
        private readonly DateTimePicker m_dtpTo = new DateTimePicker { Name = "m_dtpTo", Format = DateTimePickerFormat.Short, Dock = DockStyle.Top };
        private readonly Button m_btnOk = new Button { Name = "m_btnOk", Dock = DockStyle.Bottom };
        private readonly Button m_btnClose = new Button { Name = "m_btnClose", Dock = DockStyle.Bottom };

        public ctrlDateBrowser()
        {
            // All four controls are docked, so the pickers stack at the top and the buttons at the
            // bottom.
            Controls.AddRange(new Control[] { m_dtpTo, m_dtpFrom, m_btnOk, m_btnClose });
            m_btnOk.Text = LanguageService.GetString("Common.Button.OK");
            m_btnClose.Text = LanguageService.GetString("Common.Button.Close");
            m_btnOk.Click += delegate
            {
                // The time of day is dropped and one day is added, so the last picked day is
                // included. For example, picking the 1st to the 31st gives To = the next month's
                // 1st.
                RaiseSupportedEvent("DateBrowser.EventKeys.DateChanged", this, new DateChangedEventArgs(new DateValue(m_dtpFrom.Value.Date, m_dtpTo.Value.Date.AddDays(1))));
                // Close is raised after DateChanged, so listeners get the new range before the
                // browser closes.
                RaiseSupportedEvent("DateBrowser.EventKeys.Close", this, EventArgs.Empty);
            };
            m_btnClose.Click += delegate { RaiseSupportedEvent("DateBrowser.EventKeys.Close", this, EventArgs.Empty); };
        }

        public override void RegisterHandlers()
        {
            AddSupportedAction("DateBrowser.SupportedKeys.Load", OnLoad);
        }

        /// <summary>Shows the range that a list uses (a DateChangedEventArgs), or the fax lists' range.</summary>
        private EventArgs OnLoad(string key, object sender, EventArgs e)
        {
            // Any other event args fall back to the fax lists' range.
            DateValue value = e is DateChangedEventArgs ? ((DateChangedEventArgs)e).Value : ItemList.Fax.DateValue;
            m_dtpFrom.Value = value.From;
            // The stored end is exclusive, so the last included day is shown.
            m_dtpTo.Value = value.To.AddDays(-1);
            return null;
        }
    }
}
