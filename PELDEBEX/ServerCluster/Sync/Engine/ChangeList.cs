/*
 * Collects the outcome of one sync pass as six lists: an add, an update and a delete list for each
 * direction. Adds carry the header of the side the item comes from, while updates and deletes
 * carry pair headers.
 */
using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Sync.Engine
{
    /// <summary>The work that one sync found: what to add, update and delete on each side.</summary>
    public class ChangeList<THeaderSrc, THeaderDest, THeaderPair>
    {
        public IList<THeaderSrc> AddToDestList { get; } = new List<THeaderSrc>();
        public IList<THeaderPair> UpdateToDestList { get; } = new List<THeaderPair>();
        public IList<THeaderPair> DeleteFromDestList { get; } = new List<THeaderPair>();
        public IList<THeaderDest> AddToSrcList { get; } = new List<THeaderDest>();
        public IList<THeaderPair> UpdateToSrcList { get; } = new List<THeaderPair>();
        public IList<THeaderPair> DeleteFromSrcList { get; } = new List<THeaderPair>();

        public int Count
        {
            get
            {
                // Sums all six lists, so zero means the pass found nothing to do.
                return AddToDestList.Count + UpdateToDestList.Count + DeleteFromDestList.Count
                    + AddToSrcList.Count + UpdateToSrcList.Count + DeleteFromSrcList.Count;
            }
        }
    }
}
