using System.Windows.Forms;
using DevExpress.XtraTreeList;
using DevExpress.XtraTreeList.Columns;
using DevExpress.XtraTreeList.Nodes;
using Redemption;

namespace PELDEBEX.Library.Outlook
{
    /// <summary>The folders of an Outlook store that hold one item type, in a tree with check boxes.</summary>
    public class ctrlRDOCheckedFolderPicker : UserControl
    {
        private readonly TreeList m_tree = new TreeList();

        /// <summary>Raised after a folder's check box changed; CheckedFolder is that folder.</summary>
        public event NodeEventHandler AfterNodeCheck;

        public ctrlRDOCheckedFolderPicker()
        {
            m_tree.Dock = DockStyle.Fill;
            m_tree.Columns.Add(new TreeListColumn { Caption = "Folder", FieldName = "Folder", Visible = true });
            m_tree.OptionsView.ShowCheckBoxes = true;
            m_tree.AfterCheckNode += delegate(object sender, NodeEventArgs e)
            {
                CheckedFolder = e.Node.Tag as RDOFolder;
                NodeEventHandler handler = AfterNodeCheck;
                if (handler != null)
                    handler(this, e);
            };
            Controls.Add(m_tree);
        }

        public RDOFolder CheckedFolder { get; private set; }

        public RDOFolder SelectedFolder
        {
            get { return m_tree.FocusedNode == null ? null : m_tree.FocusedNode.Tag as RDOFolder; }
        }

        /// <summary>Logs on to the profile and shows the store of that name (the default store when empty).</summary>
        public void Init(string profile, string store, OutlookItemType folderType)
        {
            RDOSession session = new RDOSession();
            session.Logon(profile);
            RDOStore found = session.Stores.DefaultStore;
            foreach (RDOStore candidate in session.Stores)
                if (!string.IsNullOrEmpty(store) && candidate.Name == store)
                    found = candidate;
            Init(found, folderType);
        }

        public void Init(RDOStore rdoStore, OutlookItemType folderType)
        {
            m_tree.ClearNodes();
            if (rdoStore != null)
                AddFolders(rdoStore.IPMRootFolder, null, folderType);
        }

        /// <summary>Adds the folders of the type, and the folders above them so that the tree stays whole.</summary>
        private bool AddFolders(RDOFolder parent, TreeListNode parentNode, OutlookItemType folderType)
        {
            bool any = false;
            foreach (RDOFolder folder in parent.Folders)
            {
                TreeListNode node = m_tree.AppendNode(new object[] { folder.Name }, parentNode);
                node.Tag = folder;
                bool below = AddFolders(folder, node, folderType);
                if (!below && folder.DefaultItemType != (int)folderType)
                    m_tree.DeleteNode(node);
                else
                    any = true;
            }
            return any;
        }
    }
}
