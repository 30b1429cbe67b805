using System;
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Common;
using PELDEBEX.ServerCluster.Database;

namespace PELDEBEX.ServerCluster.Depot
{
    /// <summary>A storage folder that binary files (messages, comments) are kept in, by path relative to it.</summary>
    [Serializable]
    [Item("Depot")]
    public class Depot : ObjectBase<Depot>
    {
        [Field("CVprimaryPath")]
        public string PrimaryPath { get; set; }
    }

    public interface IDepotService
    {
        IList<Depot> listDepots();
    }

    public class DepotService : MarshalByRefObject, IDepotService
    {
        public IList<Depot> listDepots()
        {
            using (Access access = Access.NewAccess("DepotService"))
                return EntityDao<Depot>.LoadAll(access, "SELECT * FROM Depot WHERE CVisRemoved=0");
        }
    }
}
