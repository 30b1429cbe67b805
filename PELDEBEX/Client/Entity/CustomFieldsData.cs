/*
 * Holds the field metadata list together with the extension object that stores each field's value
 * by name.
 */
using System.Collections.Generic;
using PELDEBEX.ServerCluster.Extension;
using PELDEBEX.ServerCluster.MetaData;

namespace PELDEBEX.Client.Entity
{
    public class CustomFieldsData
    {
        public List<IEntityMeta> Metadatas;
        public ObjectExtension Extension;
    }
}
