/*
 * Orders company rows of a Windows Forms list view by company name, in a direction read from and
 * written back to the display-sort configuration. The constructor loads the stored A-to-Z flag for
 * companies into SortOrder, Compare casts both rows to their company bind items and compares
 * names, and SaveConfig writes the current direction back and persists it.
 */
using System.Windows.Forms;
using System.Collections;
using PELDEBEX.Client.Icon;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Entity
{
    /// <summary>this class implements company comparer</summary>
    public class CompanyComparer : EntityComparer
    {
        public CompanyComparer()
            : base()
        {
            // A true flag gives Ascending and false gives Descending.
            this.SortOrder = Config.DisplaySort.IfArrangeAtoZ[EntityType.Company]
                ? SortOrder.Ascending : SortOrder.Descending;
        }

        #region IComparer Members
        /// <summary>this override methd performs the comparer to companys</summary>
        /// <param name="x">company compared</param>
        /// <param name="y">company compared</param>
        /// <returns>int value the result compared</returns>
        override public int Compare(object x, object y)
        {
            // The check matches the exact type, so subclasses also fall through to -1, whichever
            // argument they are.
            if (x.GetType() != typeof(EntityListViewItem))
                return -1;
            if (y.GetType() != typeof(EntityListViewItem))
                return -1;
            EntityListViewItem item1 = (EntityListViewItem)x;
            EntityListViewItem item2 = (EntityListViewItem)y;
            if (item1.ListViewBindItem.GetType() != typeof(CompanyBindItem)
                || item2.ListViewBindItem.GetType() != typeof(CompanyBindItem))
                return -1;
            CompanyBindItem bind1 = (CompanyBindItem)item1.ListViewBindItem;
            CompanyBindItem bind2 = (CompanyBindItem)item2.ListViewBindItem;

            switch (SortOrder)
            {
                case SortOrder.Ascending:
                    return bind1.EntityItem.CompanyName.CompareTo(bind2.EntityItem.CompanyName);
                case SortOrder.Descending:
                    // Descending swaps the operands instead of negating the result.
                    return bind2.EntityItem.CompanyName.CompareTo(bind1.EntityItem.CompanyName);
            }

            // Reached only for SortOrder.None.
            return 0;
        }

        #endregion IComparer Members

        public override void SaveConfig()
        {
            Config.DisplaySort.IfArrangeAtoZ[EntityType.Company] = this.SortOrder == SortOrder.Ascending;
            Config.DisplaySort.InstanceOf().SaveConfig();
        }
    }
}
