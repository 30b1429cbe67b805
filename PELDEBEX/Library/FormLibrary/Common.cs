/*
 * Static helpers shared by the forms library. They fill WinForms and DevExpress combo boxes from
 * the constant country and province lists or from a sorted company array, and they turn screen or
 * client coordinates into the tree node, list item or image list item under them. They also format
 * labelled phone numbers and addresses, and position or align forms and controls. Company combos
 * are bound to a list of the nested CompanyListObject wrappers, so getCurrentCompany returns a
 * company only for a combo that fillCompanyList has filled. The methods keep no state between
 * calls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections;
using Crownwood.DotNetMagic.Controls;
using DevExpress.XtraEditors;
using DevExpress.XtraEditors.Controls;
using DevExpress.XtraEditors.Repository;
using DevExpress.XtraBars;
using DevExpress.XtraTreeList.Nodes;

using PELDEBEX.Client.Global;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Language;

using PELDEBEX.ServerCluster.Entity;
using PELDEBEX.ServerCluster.Property;

namespace PELDEBEX.Library.FormLibrary
{
	#region enum definition

	public enum SearchCriteria
	{
		SearchNone,
		SearchNameAccession,
		SearchByCollection,
		SearchPurcharseOrder,
		SearchByName,
		SearchByAccession
	}

	public enum ConstructType
	{
		COLONY,
		ISOLATE
	}
	#endregion	
		
	public class Common
	{

		/// <summary>
		/// Replaces the items with Constants.CountryList and selects the entry whose text equals
		/// country. If several match, the loop keeps going and the last one stays selected. If none
		/// match, the value is still shown as free text, so a country outside the list is not lost.
		/// </summary>
		public static void fillCountryList(ComboBox cbo, string country)
		{
			bool foundIt = false;
			cbo.Items.Clear();
			for (int i = 0; i < Constants.CountryList.Length; i++)
				cbo.Items.Add(Constants.CountryList[i]);
			for (int i = 0; i < cbo.Items.Count; i += 1)
			{
				if (cbo.Items[i].ToString() == country)
				{
					cbo.SelectedIndex = i;
					foundIt = true;
				}
			}
			if (!foundIt)
				cbo.Text = country;
		}

		public static void fillCountryList(ComboBoxEdit cbo, string country)
		{
			bool foundIt = false;
            // Same steps as the WinForms overload, but the items live in Properties.Items, and
            // they are cleared only when some are present.
            if (cbo.Properties.Items.Count != 0)
                cbo.Properties.Items.Clear();
			for (int i = 0; i < Constants.CountryList.Length; i++)
				cbo.Properties.Items.Add(Constants.CountryList[i]);
			for (int i = 0; i < cbo.Properties.Items.Count; i += 1)
			{
				if (cbo.Properties.Items[i].ToString() == country)
				{
					cbo.SelectedIndex = i;
					foundIt = true;
				}
			}
			if (!foundIt)
				cbo.Text = country;
		}
		/// <summary>
		/// Province counterpart of fillCountryList. An unknown province is kept as the combo's text
		/// rather than dropped.
		/// </summary>
		public static void fillProvinceList(ComboBox cbo, string province)
		{
			bool foundIt = false;
			cbo.Items.Clear();
			for (int i = 0; i < Constants.ProvinceList.Length; i++)
				cbo.Items.Add(Constants.ProvinceList[i]);
			for (int i = 0; i < cbo.Items.Count; i += 1)
			{
				if (cbo.Items[i].ToString() == province)
				{
					cbo.SelectedIndex = i;
					foundIt = true;
				}
			}
			if (!foundIt)
				cbo.Text = province;
		}

		public static void fillProvinceList(ComboBoxEdit cbo, string province)
		{
			bool foundIt = false;
			cbo.Properties.Items.Clear();
			for (int i = 0; i < Constants.ProvinceList.Length; i++)
				cbo.Properties.Items.Add(Constants.ProvinceList[i]);
			for (int i = 0; i < cbo.Properties.Items.Count; i += 1)
			{
				if (cbo.Properties.Items[i].ToString() == province)
				{
					cbo.SelectedIndex = i;
					foundIt = true;
				}
			}
			if (!foundIt)
				cbo.Text = province;
		}

		/// <summary>
		/// Puts the label and one space in front of the number's own ToString text, for example
		/// label "Work" gives "Work " and then the number. A null or empty label leaves just the
		/// number text.
		/// </summary>
		public static string formatPhoneNumber(PhoneNumber number)
		{
			string str = number.ToString();
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			if (number.Label != null && number.Label != "")
			{
				result.Append(number.Label);
				result.Append(' ');
			}
			result.Append(str);
			return result.ToString();
		}

		/// <summary>
		/// Same label-prefix rule as formatPhoneNumber, applied to the address's ToString text.
		/// </summary>
		public static string formatPostAddress(PostAddress address)
		{
			string str = address.ToString();
			System.Text.StringBuilder result = new System.Text.StringBuilder();
			if (address.Label != null && address.Label != "")
			{
				result.Append(address.Label);
				result.Append(' ');
			}
			result.Append(str);
			return result.ToString();
		}

		/// <summary>
		/// When pointToClient is true, x and y are screen coordinates, for example from a drag
		/// event, and are converted to the tree's client area first.
		/// </summary>
		public static TreeNode findTreeNode(TreeView tvw, int x, int y, bool pointToClient)
		{
			if (pointToClient)
			{
				Point pt = tvw.PointToClient(new Point(x,y));
				x = pt.X;
				y = pt.Y;
			}
			return tvw.GetNodeAt(x,y);
		}

		public static Node findTreeNode(TreeControl tvw, int x, int y, bool pointToClient)
		{
			if (pointToClient)
			{
				Point pt = tvw.PointToClient(new Point(x,y));
				x = pt.X;
				y = pt.Y;
			}
			// This control's lookup takes only the vertical position, so x matters only through
			// the coordinate conversion.
			return tvw.GetNodeAt(y);
		}

		public static ListViewItem findListViewItem(ListView lvw, int x, int y, bool pointToClient)
		{
			if (pointToClient)
			{
				Point pt = lvw.PointToClient(new Point(x,y));
				x = pt.X;
				y = pt.Y;
			}
			// In Details view only each row's vertical span is tested, so a point anywhere across
			// the row, not just over the first column, finds the item. The first row whose
			// Top..Bottom range holds y wins, so a shared border pixel goes to the upper row.
			if (lvw.View == View.Details)
			{
				for (int i = 0; i < lvw.Items.Count; i++)
				{
					Rectangle rec = lvw.GetItemRect(i);
					if (y >= rec.Top && y <= rec.Bottom)
						return lvw.Items[i];
				}
				return null;
			}
			else
				return lvw.GetItemAt(x,y);
		}

		/// <summary>
		/// Scans rows top-down and matches on y alone, the same way as the Details-view branch of
		/// findListViewItem. Returns null when no row contains the point.
		/// </summary>
		public static ImageListBoxItem findImageListBoxItem(ImageListBoxControl lvw, int x, int y, bool pointToClient)
		{
			if (pointToClient)
			{
				Point pt = lvw.PointToClient(new Point(x,y));
				x = pt.X;
				y = pt.Y;
			}
			for (int i = 0; i < lvw.Items.Count; i++)
			{
				Rectangle rec = lvw.GetItemRectangle(i);
				if (y >= rec.Top && y <= rec.Bottom)
					return lvw.Items[i];
			}
			return null;
		}
		#region CompanyListObject Class
		/// <summary>
		/// Wraps a company for data binding. CompareTo orders by name, so ArrayList.Sort puts the
		/// companies alphabetically, and the combo uses the two properties as display and value
		/// members.
		/// </summary>
		internal class CompanyListObject : IComparable
		{
			System.Guid m_companyId;
			string m_companyName;
			public System.Guid CompanyId
			{
				get { return  m_companyId; }
				set { m_companyId = value; }
			}
			public string CompanyName
			{
				get { return m_companyName; }
				set { m_companyName = value; }
			}
			public int CompareTo(object obj)
			{
				// The cast throws if the list holds any other type, so every item in a sorted list
				// must be a CompanyListObject.
				CompanyListObject foo = (CompanyListObject)obj;
				string bar = foo.CompanyName;
				string foobar = CompanyName;
				return foobar.CompareTo(bar);
			}
		}
		#endregion CompanyListObject Class

		#region CategoryListObject Class
		/// <summary>
		/// Category counterpart of CompanyListObject, sorted by CategoryName.
		/// </summary>
		internal class CategoryListObject : IComparable
		{
			int m_categoryId;
			string m_categoryName;
			public int CategoryId
			{
				get { return  m_categoryId; }
				set { m_categoryId = value; }
			}
			public string CategoryName
			{
				get { return m_categoryName; }
				set { m_categoryName = value; }
			}
			public int CompareTo(object obj)
			{
				CategoryListObject foo = (CategoryListObject)obj;
				string bar = foo.CategoryName;
				string foobar = CategoryName;
				return foobar.CompareTo(bar);
			}
		}
		#endregion CategoryListObject Class

		public static void fillCompanyList(ComboBox cbo, string userId, System.Guid companyId, CompanyShort[] company)
		{
            CompanyListObject obj;
            ArrayList l = new ArrayList();
			for (int i = 0; i < company.Length; i++)
			{
 				obj = new CompanyListObject();
				obj.CompanyId = company[i].CompanyId;
				obj.CompanyName = company[i].CompanyName;
				l.Add(obj);
			}
			// Sorting happens before the index search so that selectedIndex matches the item's
			// position in the bound combo.
			l.Sort();
            int selectedIndex = -1;
			for (int i = 0; i < l.Count; i++)
			{
                obj = (CompanyListObject)l[i];
                if (obj.CompanyId == companyId)
                {
                    selectedIndex = i;
                    break;
                }
            }
			// The data source is detached first because a WinForms combo refuses changes to Items
			// while it is data-bound, which would make Items.Clear fail.
			if (cbo.DataSource != null)
				cbo.DataSource = null;
			cbo.Items.Clear();
			cbo.DataSource = l;
			cbo.DisplayMember = "CompanyName";
			cbo.ValueMember = "CompanyId";
			// When the company id is not found the first company is selected; with an empty list
			// nothing is selected.
			if (selectedIndex == -1 && l.Count > 0)
				selectedIndex = 0;
			cbo.SelectedIndex = selectedIndex;
		}

		#region getCurrentCompany Method
		/// <summary>
		/// Returns a new CompanyShort built from the selected wrapper. It returns null when nothing
		/// is selected or when the selected item is not a CompanyListObject.
		/// </summary>
		public static CompanyShort getCurrentCompany(ComboBox cbo)
		{
			if (cbo.SelectedItem == null)
				return null;
			if (cbo.SelectedItem.GetType() != typeof(CompanyListObject))
				return null;
            CompanyListObject obj = (CompanyListObject)cbo.SelectedItem;
            return new CompanyShort() { CompanyId = obj.CompanyId, CompanyName = obj.CompanyName };
		}
		#endregion getCurrentCompany Method

		#region getNextIndexAfterDelete Method
		/// <summary>
		/// Gives the index to select after removing the item at index from a list that had total
		/// items. With 5 items, deleting index 4 gives 3; deleting index 2 gives 2, the item that
		/// moved up; with fewer than 2 items it gives -1, meaning nothing to select.
		/// </summary>
		public static int getNextIndexAfterDelete(int index, int total)
		{
			if (total < 2)
				return -1;
			else if (index == total-1)
				return total-2;
			else
				return index;
		}
#endregion getNextIndexAfterDelete Method

        #region centerFormStartPosition Method
        public static void centerFormStartPosition(System.Windows.Forms.Form child, System.Windows.Forms.Form parent)
        {
            centerFormStartPosition(child, parent, false);
        }

        /// <summary>
        /// Manual start position is needed, otherwise the form ignores the Location set at the end.
        /// </summary>
        public static void centerFormStartPosition(System.Windows.Forms.Form child, System.Windows.Forms.Form parent, bool ifOwner)
        {
            child.StartPosition = FormStartPosition.Manual;
            if (ifOwner)
            {
                child.Owner = parent;
            }

            int nheightWidth, nheightHeight, nleftPos, ntopPos;
            // A minimized parent has no useful bounds, so the working area of the screen holding
            // the child is used instead.
            if (parent.WindowState != FormWindowState.Minimized)
            {
                nheightWidth = parent.Width;
                nheightHeight = parent.Height;
                nleftPos = parent.Location.X;
                ntopPos = parent.Location.Y;
            }
            else
            {
                nheightWidth = Screen.GetWorkingArea(child).Width;
                nheightHeight = Screen.GetWorkingArea(child).Height;
                nleftPos = Screen.GetWorkingArea(child).Location.X;
                ntopPos = Screen.GetWorkingArea(child).Location.Y;
            }
            // For example, a parent of 800x600 at (100,50) and a child of 300x200 give offsets 250
            // and 200, so the child goes to (350,250). A child larger than the parent gets its
            // offsets clamped to 0, so it lines up with the parent's left or top edge.
            int nx = (nheightWidth - child.Width) / 2;
            nx = nx < 0 ? 0 : nx;
            int ny = (nheightHeight - child.Height) / 2;
            ny = ny < 0 ? 0 : ny;
            int nchildLeftPos = nleftPos + nx;
            int nchildTopPos = ntopPos + ny;
            child.Location = new System.Drawing.Point(nchildLeftPos, nchildTopPos);
        }
        #endregion centerFormStartPosition Method

        #region adjustToLeft Method
        /// <summary>
        /// Moves every control to the largest Left value among them, lining them up on the
        /// rightmost start. An empty array changes nothing.
        /// </summary>
        public static void adjustToLeft(System.Windows.Forms.Control[] controls)
        {
            int nleft = -1;
            foreach (System.Windows.Forms.Control ctrl in controls)
            {
                if (ctrl.Left > nleft)
                {
                    nleft = ctrl.Left;
                }
            }
            foreach (System.Windows.Forms.Control ctrl in controls)
            {
                ctrl.Left = nleft;
            }
        }
        #endregion adjustToLeft Method
		
	}
}
