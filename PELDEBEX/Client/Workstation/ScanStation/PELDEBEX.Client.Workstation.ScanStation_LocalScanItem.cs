/*
 * Records a scan file and its comment file together with each file's last write time, taken when
 * its name was set, so later checks can tell whether either file changed on disk. Items also carry
 * two Guids. They compare equal and hash by scan file name alone, which lets a list find a stored
 * item through a key built from just a name.
 */
using System;
using System.IO;

namespace PELDEBEX.Client.Workstation.ScanStation
{
	[Serializable]
	public class LocalScanItem
	{
		private string	m_scanFilename;
		private DateTime m_commentTimestamp;
        private DateTime m_scanFiletimeStamp;
        private string m_commentFilename;
        private Guid m_commentId;
        private Guid m_binaryItemId;

        /// <summary>
        /// Reads both files' write times at once, so both paths must be non-null, and a new item
        /// starts out not expired.
        /// </summary>
        public LocalScanItem(string scanFilename, string commentFilename)
		{
			m_scanFilename		= scanFilename;
            m_commentFilename = commentFilename;
            m_commentTimestamp = new FileInfo(commentFilename).LastWriteTime;
            m_scanFiletimeStamp = new FileInfo(scanFilename).LastWriteTime;
		}

        /// <summary>
        /// Key-only form used for lookups: no file is read and both timestamps stay at default
        /// DateTime, so ScanFileExpired reports true for an existing file until ScanFilename is
        /// assigned.
        /// </summary>
        public LocalScanItem(string scanFilename)
        {
            m_scanFilename = scanFilename;
        }

        public string ScanFilename {
			get {
                return m_scanFilename;
            }
            set {
                // The write time is read on every assignment, so setting the same name again still
                // moves the baseline to the file's current time.
                m_scanFiletimeStamp = new FileInfo(value).LastWriteTime;
                m_scanFilename = value;
            }
		}

        public string CommentFilename {
            get {
                return m_commentFilename;
            }
            set {
                m_commentTimestamp = new FileInfo(value).LastWriteTime;
                m_commentFilename = value;
            }
        }

        public Guid CommentId
        {
            get { return m_commentId; }
            set { m_commentId = value; }
        }
		public bool ScanFileExpired {
			get {
			  // Any difference in write time, earlier or later, counts as expired; the baseline
			  // changes only through the constructor or the setter.
			  return new FileInfo(m_scanFilename).LastWriteTime != m_scanFiletimeStamp;
			}
		}

		public bool CommentFileExpired {
			get {
			  return new FileInfo(m_commentFilename).LastWriteTime != m_commentTimestamp ;
			}
		}


        public Guid BinaryItemId
        {
            get { return m_binaryItemId; }
            set { m_binaryItemId = value; }
        }

        /// <summary>
        /// Ignore the time read stamps in local scan file comparison
        /// </summary>
        public override bool Equals(object obj)
        {
            if (ReferenceEquals(obj, this))
                return true;
            if (obj == null)
                return false;
            if (obj.GetType() != GetType())
                return false;
            LocalScanItem lsi = obj as LocalScanItem;
            // Plain string equality is ordinal and case-sensitive; comment file, timestamps and
            // Guids are ignored.
            return lsi.ScanFilename == ScanFilename;
        }

        public static bool operator == (LocalScanItem A, LocalScanItem B)
        {
            // The reference check comes first so that null == null is true without calling Equals
            // on a null reference.
            if (ReferenceEquals(A, B))
                return true;
            if (ReferenceEquals(A, null) || ReferenceEquals(B, null))
                return false;
            return A.Equals(B);
        }

        public static bool operator !=(LocalScanItem A, LocalScanItem B)
        {
            return !(A == B);
        }

        public override int GetHashCode()
		{
            return m_scanFilename.GetHashCode ();
		}

	}
}
