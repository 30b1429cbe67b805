/*
 * Keeps an in-memory list of scan records that is read from a data file in the constructor and
 * written back after each saveOrUpdate or delete. Records are matched by scan file name, so saving
 * replaces an existing entry, and an empty list deletes the data file instead of writing it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using PELDEBEX.Library.CommonLibrary;

namespace PELDEBEX.Client.Workstation.ScanStation
{
    public class ScanDao : IScanDao
    {
        private readonly string m_dataFile;

        /// <summary>
        /// Backing Structure for the IScanDao Data Access Layer.
        /// This structure serializes back and forth to disk.
        /// </summary>
        public IList<LocalScanItem> m_data;

        public ScanDao(string dataFile)
        {
            m_dataFile = dataFile;
            m_data = loadData();
        }
        #region IScanDao Members

        public void saveOrUpdate(LocalScanItem localScanItem)
        {
            // IndexOf uses LocalScanItem.Equals, so an entry with the same scan file name is
            // replaced wholesale, timestamps and Guids included.
            int index = m_data.IndexOf(localScanItem);
            if (index > -1)
                m_data[index] = localScanItem;
            else
                m_data.Add(localScanItem);
            save();
        }


        public LocalScanItem load(string scanFilename)
        {
            // Returns the stored instance itself; edits to it stay in memory until the next
            // saveOrUpdate or delete writes the list.
            int index = m_data.IndexOf(new LocalScanItem(scanFilename));
            if (index > -1)
            {
                return m_data[index];
            }
            return null;
        }

        public void delete(string scanFilename)
        {
            // Removing a name that is not present leaves the list unchanged, but the file is still
            // rewritten.
            m_data.Remove(new LocalScanItem(scanFilename));
            save();
        }

        private void save()
        {
            if (m_data == null || m_data.Count == 0)
            {
                if (File.Exists(m_dataFile))
                {
                    // Attributes are reset first because File.Delete fails on a read-only file.
                    File.SetAttributes(m_dataFile, FileAttributes.Normal);
                    File.Delete(m_dataFile);                    
                }                
            }
            else
            {
                Converter.ToFile(m_data, m_dataFile);
            }
        }

        private IList<LocalScanItem> loadData()
        {
            // A missing or zero-length file means no records, which matches save deleting the file
            // once the list is empty.
            if (!File.Exists(m_dataFile) || new FileInfo(m_dataFile).Length == 0)
                return new List<LocalScanItem>();
                
            return Converter.FromFile<IList<LocalScanItem>>(m_dataFile);
        }

        #endregion
    }
}
