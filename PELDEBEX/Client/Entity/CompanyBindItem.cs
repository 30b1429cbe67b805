using PELDEBEX.Client.Global;
using PELDEBEX.Client.Icon;
using PELDEBEX.Client.Framework.Business;

namespace PELDEBEX.Client.Entity
{
    /// <summary>This class provides a binding item for Company</summary>
    public class CompanyBindItem : EntityBindItem<CompanyItem>
    {
        public override int ImageIndex
        {
            get
            {
                // System companies take the local icon first, so the IfSystem test in the owner
                // check below never changes the result.
                if (EntityItem.IfSystem)
                    return ControlIconList.CompanyLocal;

                // if the local user is company owner, set company icon.
                if (EntityItem.OwnerId == Global.Global.LoginUserId || EntityItem.IfSystem)
                    return ControlIconList.Company;

                // otherwise set shared icon.
                return ControlIconList.SharedCompany;
            }
        }
    }
}
