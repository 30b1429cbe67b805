/*
 * Holds the fields for one document to be indexed. Id scans for the field named "Id" and casts its
 * value to Guid. It throws ApplicationException when that field is absent.
 */
using System;
using System.Collections.Generic;

namespace PELDEBEX.ServerCluster.Index {
    public class IndexInfo {
        public IndexInfo() {
            Fields = new List<IndexField>();
        }

        public IList<IndexField> Fields { get; private set; }

        public Guid Id {
            get {
                foreach ( IndexField field in Fields ) {
                    if ( field.Name == "Id" )
                        return (Guid) field.Value;
                }
                throw new ApplicationException("Cannot find Id field");
            }
        }
    }
}
