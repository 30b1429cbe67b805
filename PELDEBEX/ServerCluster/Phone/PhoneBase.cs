/*
 * Gives Phone its data-access type by deriving from EntityDao<Phone> without adding members.
 */
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Phone
{
    public class PhoneBase : EntityDao<Phone>
    {
    }
}
