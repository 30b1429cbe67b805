// Stand-in for Redemption (Outlook Redemption Data Objects, outside code no registry serves).
// Outlook is a host program that is not here: an RDO session logs on to a small in-memory message
// store whose folder tree holds the Outlook default folders. Only what the callers use.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Redemption
{
    public class RDOSession
    {
        public bool LoggedOn { get; private set; }
        public RDOStores Stores { get; } = new RDOStores();

        /// <summary>
        /// All arguments are ignored: no MAPI profile is opened, unlike Redemption, and the first
        /// Logon gives the session one in-memory store whatever profile is named.
        /// </summary>
        public void Logon(object profileName = null, object password = null, object showDialog = null,
                          object newSession = null, object parentWindowHandle = null, object noMailbox = null)
        {
            if (Stores.Count == 0) Stores.Add(new RDOStore("Personal Folders"));
            LoggedOn = true;
        }

    }

    public class RDOStores : IEnumerable
    {
        private readonly List<RDOStore> m_stores = new List<RDOStore>();
        internal void Add(RDOStore store) { m_stores.Add(store); }
        public int Count => m_stores.Count;
        /// <summary>One-based, as in COM collections.</summary>
        public RDOStore Item(int index) => m_stores[index - 1];
        public RDOStore DefaultStore => m_stores.Count == 0 ? null : m_stores[0];
        public IEnumerator GetEnumerator() => m_stores.GetEnumerator();
    }

    public class RDOStore
    {
        public RDOStore(string name)
        {
            Name = name;
            StoreID = Guid.NewGuid().ToString("N");
            RootFolder = new RDOFolder(this, null, "Root", 0);
            IPMRootFolder = RootFolder.Folders.Add("Top of Personal Folders", 0);
            string[] names = { "Inbox", "Calendar", "Contacts", "Tasks", "Journal", "Notes", "Sent Items", "Deleted Items" };
            int[] types = { 0, 1, 2, 3, 4, 5, 0, 0 };
            for (int i = 0; i < names.Length; i++) IPMRootFolder.Folders.Add(names[i], types[i]);
        }

        public string Name { get; set; }
        public string StoreID { get; }
        public RDOFolder RootFolder { get; }
        public RDOFolder IPMRootFolder { get; }
    }

    public class RDOFolder
    {
        internal RDOFolder(RDOStore store, RDOFolder parent, string name, int defaultItemType)
        {
            Store = store;
            Parent = parent;
            Name = name;
            DefaultItemType = defaultItemType;
            EntryID = Guid.NewGuid().ToString("N");
            Folders = new RDOFolders(this);
            Items = new RDOItems(this);
        }

        public string Name { get; set; }
        public string EntryID { get; }
        /// <summary>Outlook OlItemType of the folder's items (0 mail, 1 appointment, 2 contact, 3 task, 4 journal, 5 note).</summary>
        public int DefaultItemType { get; }
        public RDOFolder Parent { get; }
        public RDOStore Store { get; }
        public string StoreID => Store.StoreID;
        public RDOFolders Folders { get; }
        public RDOItems Items { get; }
        public string FolderPath => Parent == null ? "" : Parent.FolderPath + "\\" + Name;
    }

    public class RDOFolders : IEnumerable
    {
        private readonly RDOFolder m_owner;
        private readonly List<RDOFolder> m_list = new List<RDOFolder>();
        internal RDOFolders(RDOFolder owner) { m_owner = owner; }

        public int Count => m_list.Count;
        /// <summary>One-based index or folder name, as in COM collections.</summary>
        public RDOFolder Item(object index) =>
            index is string s ? m_list.Find(f => string.Equals(f.Name, s, StringComparison.OrdinalIgnoreCase)) : m_list[Convert.ToInt32(index) - 1];

        public RDOFolder Add(string name, object type = null)
        {
            RDOFolder folder = new RDOFolder(m_owner.Store, m_owner, name, type == null ? m_owner.DefaultItemType : Convert.ToInt32(type));
            m_list.Add(folder);
            return folder;
        }

        public IEnumerator GetEnumerator() => m_list.GetEnumerator();
    }

    /// <summary>The items of a folder; Add makes one of the folder's kind (a contact in a contacts folder).</summary>
    public class RDOItems : IEnumerable
    {
        private readonly RDOFolder m_folder;
        internal readonly List<RDOMail> List = new List<RDOMail>();
        internal RDOItems(RDOFolder folder) { m_folder = folder; }

        public int Count => List.Count;
        public RDOMail Item(int index) => List[index - 1];

        /// <summary>
        /// The type argument is ignored here, so the item's kind always follows the folder's
        /// DefaultItemType and only a contacts folder yields an RDOContactItem; Redemption creates
        /// the item type or message class that is asked for.
        /// </summary>
        public RDOMail Add(object type = null)
        {
            RDOMail item = m_folder.DefaultItemType == 2 ? new RDOContactItem() : new RDOMail();
            item.Parent = m_folder;
            List.Add(item);
            return item;
        }

        public IEnumerator GetEnumerator() => List.ToArray().GetEnumerator();
    }

    public class RDOMail
    {
        public string EntryID { get; } = Guid.NewGuid().ToString("N");
        public string Subject { get; set; }
        public string Body { get; set; }
        public DateTime LastModificationTime { get; private set; } = DateTime.Now;
        public RDOFolder Parent { get; internal set; }
        public void Save() { LastModificationTime = DateTime.Now; }
        public void Delete() { Parent.Items.List.Remove(this); }
    }

    public class RDOContactItem : RDOMail
    {
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string FullName => (FirstName + " " + LastName).Trim();
    }
}
