/*
 * Dialog that lets the user tick Outlook folders in the embedded picker control and keeps the
 * ticked set for the caller to read after OK. Each check or uncheck event from the picker adds or
 * removes the picker's current CheckedFolder in a dictionary used as a set, so a folder is held at
 * most once. Constructors must build the designer controls before initialising the picker, and the
 * dictionary before wiring the events that write to it.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Forms;
using Redemption;

using PELDEBEX.Library;

using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Nodes;
using DevExpress.XtraTreeList.Columns;

using log4net;
using log4net.Config;
using log4net.Appender;


namespace PELDEBEX.Library.Outlook
{
	public partial class frmRDOCheckedFolderPicker : DevExpress.XtraEditors.XtraForm
	{
		private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

		/// <summary>
		/// Key and value are the same folder object; only the keys are ever read.
		/// </summary>
		private Dictionary<RDOFolder, RDOFolder> m_checkedFolders;
		private OutlookItemType m_folderType;

		public List<RDOFolder> CheckedFolders
		{
			get
			{
				// Builds a new list on each read, so changing it leaves the form's own set
				// untouched.
				return new List<RDOFolder>(m_checkedFolders.Keys);
			}
		}

		public RDOFolder SelectedFolder
		{
			get
			{
				return m_picker.SelectedFolder;
			}
		}


		/// <summary>
		/// Passes empty profile and store names on to the main constructor.
		/// </summary>
		public frmRDOCheckedFolderPicker(OutlookItemType folderType)
			: this("", "", folderType)
		{
		}

		public frmRDOCheckedFolderPicker(string profile, string store, OutlookItemType folderType)
		{
			InitializeComponent();
			m_folderType = folderType;

			m_picker.Init(profile, store, folderType);

			InitControls();
			InitEvents();
		}

		public frmRDOCheckedFolderPicker(RDOStore rdoStore, OutlookItemType folderType)
		{
			InitializeComponent();
			m_folderType = folderType;

			m_picker.Init(rdoStore, folderType);

			InitControls();
			InitEvents();
		}

		private void InitControls()
		{
			m_checkedFolders = new Dictionary<RDOFolder, RDOFolder>();
		}

		private void InitEvents()
		{
			m_cmdCancel.Click += new EventHandler(m_cmdCancel_Click);
			m_cmdOK.Click += new EventHandler(m_cmdOK_Click);
			m_picker.AfterNodeCheck += new NodeEventHandler(m_ctrlRDOCheckedFolderPicker_AfterNodeCheck);
		}

		private void m_ctrlRDOCheckedFolderPicker_AfterNodeCheck(object sender, NodeEventArgs e)
		{
			if (e.Node.Checked == true)
			{
                try
                {
					// The picker may report no folder behind the ticked node; then nothing is
					// added.
					if (m_picker.CheckedFolder == null) return;

                    RDOFolder checkedFolder = m_picker.CheckedFolder;
                    
                    if (!m_checkedFolders.ContainsKey(checkedFolder))
                        m_checkedFolders.Add(checkedFolder, checkedFolder);
                }
                catch (Exception ex)
                {
                    // A failure while adding is logged and the set is left as it was.
                    m_logger.Error(ex);
                }
			}
			else
			{
				// A node with no folder behind it has nothing to remove.
				RDOFolder unCheckedFolder = m_picker.CheckedFolder;

				if (unCheckedFolder != null && m_checkedFolders.ContainsKey(unCheckedFolder))
					m_checkedFolders.Remove(unCheckedFolder);
			}
		}

		private void m_cmdOK_Click(object sender, EventArgs e)
		{
			// Setting DialogResult before Close is what makes ShowDialog return OK to the caller.
			this.DialogResult = DialogResult.OK;
			this.Close();
		}

		private void m_cmdCancel_Click(object sender, EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

	}
}
