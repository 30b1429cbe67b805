using System;
using System.Collections.Generic;

namespace PELDEBEX.Client.Framework
{
    /// <summary>
    /// ModuleList
    /// </summary>
    public class ModuleList
    {
        /// <summary>
        /// Lists of IModule.
        /// </summary>
        private readonly IList<IModule> m_list;

        /// <summary>
        /// The main constructor of the ModuleList class.
        /// </summary>
        public ModuleList()
        {
            // Backed by List<T>, so SyncRoot below is a private object of the list and no outside
            // code can lock on it.
            m_list = new List<IModule>();
        }

        /// <summary>
        /// Lock taken by every mutating method; reads such as Count, Contains, IndexOf and the
        /// indexer do not take it.
        /// </summary>
        private object SyncRoot
        {
            get { return ((System.Collections.IList)m_list).SyncRoot; }
        }

        /// <summary>
        /// Get the module from the module list.
        /// </summary>
        /// <param name="index">The index of the IModule in this list.</param>
        /// <returns></returns>
        public IModule this[int index]
        {
            get
            {
                // Range check gives a plain Exception rather than ArgumentOutOfRangeException, so
                // callers catching the latter will miss it.
                if (index >= 0 && index < m_list.Count)
                    return m_list[index];
                else
                    throw new Exception("Index out of range!");
            }
        }

        /// <summary>
        /// Get the number of the IModule in this IModuleList.
        /// </summary>
        public int Count
        {
            get { return m_list.Count; }
        }

        /// <summary>
        /// Add the module to this ModuleList.
        /// </summary>
        /// <param name="item"></param>
        public void AddItem(IModule item)
        {
            lock (SyncRoot)
            {
                // Duplicates are refused only here; AddRange and SetItem add without this check
                // and can store the same module twice.
                if (m_list.Contains(item))
                    throw new Exception("IModule already exists!");

                m_list.Add(item);
            }
        }

        /// <summary>
        /// Add the IModule collection to this IModuleList.
        /// </summary>
        /// <param name="item"></param>
        public void AddRange(ModuleList list)
        {
            lock (SyncRoot)
            {
                // Only this list is locked; the source list is read without its own lock, so it
                // must not change during the copy.
                for (int i = 0; i < list.Count; i++)
                    m_list.Add(list[i]);
            }
        }

        /// <summary>
        /// Remove the IModule collection from this IModuleList.
        /// </summary>
        /// <param name="item"></param>
        public void RemoveRange(ModuleList list)
        {
            lock (SyncRoot)
            {
                // Remove drops only the first match of each item, and items not present are
                // ignored without error.
                for (int i = 0; i < list.Count; i++)
                    m_list.Remove(list[i]);
            }
        }


        /// <summary>
        /// Determine whether the module is exist in this module list.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public bool Contains(IModule item)
        {
            return m_list.Contains(item);
        }

        /// <summary>
        /// Matches by reference, unlike Contains, which uses Equals; the two can disagree for
        /// modules that override Equals.
        /// </summary>
        public int IndexOf(IModule item)
        {
            for (int i = 0; i < m_list.Count; i++)
            {
                if (m_list[i] == item)
                    return i;
            }

            // -1 means not found, including for a null item when no null was stored.
            return -1;
        }

        /// <summary>
        /// Remove the specified module from this module list.
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(int index)
        {
            lock (SyncRoot)
            {
                if (index >= 0 && index < m_list.Count)
                    m_list.RemoveAt(index);
                else
                    throw new Exception("Index out of range!");
            }
        }

        /// <summary>
        /// Remove the specified module from this module list.
        /// </summary>
        /// <param name="item"></param>
        public void RemoveItem(IModule item)
        {
            lock (SyncRoot)
            {
                // Missing items raise an exception here, while RemoveRange ignores them.
                if (m_list.Contains(item))
                    m_list.Remove(item);
                else
                    throw new Exception("IModule does not exist!");
            }
        }

        public void SetItem(IModule item, int index)
        {
            lock (SyncRoot)
            {
                // Replaces in place without the duplicate check AddItem applies.
                if (index >= 0 && index < m_list.Count)
                    m_list[index] = item;
                else
                    throw new Exception("Index out of range!");
            }
        }

        #region for ArrayList

        /// <summary>
        /// Clear the IList collection.
        /// </summary>
        public void Clear()
        {
            lock (SyncRoot)
            {
                m_list.Clear();
            }
        }

        #endregion for ArrayList

    }
}
