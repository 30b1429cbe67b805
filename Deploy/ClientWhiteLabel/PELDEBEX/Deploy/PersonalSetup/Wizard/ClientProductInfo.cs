/*
 * Plain serializable holder for the branding read from the parameter XML: the Start menu company
 * and product folder names, the product name used for shortcuts, and the folder that resources are
 * moved from.
 */
using System;
using PELDEBEX.Library.XML;
using PELDEBEX.Deploy.PersonalSetup.Wizard;

namespace PELDEBEX.Deploy.PersonalSetup.Wizard
{
    [Serializable]
    public class ClientProductInfo
    {
        private string m_CompanyFolder;
        private string m_ProductFolder;
        private string m_ProductName;
        private string m_ResourcesPath;
        public string CompanyFolder
        {
            get { return m_CompanyFolder; }
            set { m_CompanyFolder = value; }
        }


        public string ProductFolder
        {
            get { return m_ProductFolder; }
            set { m_ProductFolder = value; }
        }

        public string ProductName
        {
            get { return m_ProductName; }
            set { m_ProductName = value; }
        }

        public string ResourcesPath
        {
            get { return m_ResourcesPath; }
            set { m_ResourcesPath = value; }
        }

        /// <summary>
        /// Sets all four values at once; the parameterless constructor instead leaves every field
        /// null until it is set.
        /// </summary>
        public void Init(string companyFolder, string productFolder, string productName, string resourcesPath)
        {
            CompanyFolder = companyFolder;
            ProductFolder = productFolder;
            ProductName = productName;
            ResourcesPath = resourcesPath;
        }

        public ClientProductInfo()
        {

        }

        
    }

}
