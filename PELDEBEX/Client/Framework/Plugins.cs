/*
 * Plain list of plug-in assembly names, filled from Plugins.xml and loaded in order by
 * ModuleInfoCollection.
 */
namespace PELDEBEX.Client.Framework
{
    using System;
    using System.Collections.Generic;
    using System.Xml.Serialization;

    [Serializable]
    public class Plugins : List<string>
    {
        public Plugins()
            : base()
        {
            
        }
    }
}
