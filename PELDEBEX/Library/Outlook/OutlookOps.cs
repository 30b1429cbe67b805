/*
 * Reports whether Outlook and Excel are installed. It looks for each program's App Paths entry
 * under the CLASSES_ROOT hive through the library's Registry helper, and a non-empty stored value
 * counts as installed. OutlookOps keeps one lazily created instance, which serves here only as a
 * lock object, and caches the Outlook answer in two static flags so later calls skip the registry.
 * ExcelOps holds no state and reads the registry on every call. Registry read failures are logged
 * and reported as not installed.
 */
using System;
using System.Windows.Forms;
using System.Reflection;

using PELDEBEX.Library;


using log4net;
using log4net.Config;
using log4net.Appender;

namespace PELDEBEX.Library.Outlook
{    
    public class OutlookOps
    {
        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Cached Outlook answer, meaningful only once m_isOutlookInitialized is true; both flags
        /// are written together inside the lock.
        /// </summary>
        private static bool m_isOutlookInstalled = false;
        private static bool m_isOutlookInitialized = false; 
        
        private static OutlookOps m_instance = null;
        
        
        private OutlookOps()
        {

        }

        /// <summary>
        /// Creates the instance on the first call and hands back that same object on every later
        /// call.
        /// </summary>
        public static OutlookOps InstanceOf()
        {
            if (m_instance == null)
                m_instance = new OutlookOps();

            return m_instance;
        }
        
        public static bool IsOutlookInstalled()
        {
            if (!m_isOutlookInitialized)
            {
                // The lock is taken on the shared instance so that only one thread at a time can
                // run the registry check and write the two flags.
                lock (InstanceOf())
                {
                    bool isOutlookInstalled = false;

                    try
                    {
                        m_logger.Info("Check in registry for Microsoft Outlook...");

                        string sPath;

                        // A missing key returns false before either flag is set, so nothing is
                        // cached and the next call reads the registry again.
                        if (!PELDEBEX.Library.Registry.Registry.ifKeyExists(PELDEBEX.Library.Registry.RegistryKeyType.CLASSES_ROOT, "Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\OUTLOOK.EXE"))
                            return false;

                        sPath = PELDEBEX.Library.Registry.Registry.loadKey(PELDEBEX.Library.Registry.RegistryKeyType.CLASSES_ROOT, "Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\OUTLOOK.EXE");

                        // A key that exists but holds a null or empty value counts as not
                        // installed.
                        if (String.IsNullOrEmpty(sPath))
                        {
                            m_logger.Info("Check in registry for Microsoft Outlook - Outlook not installed.");
                        }
                        else
                        {
                            m_logger.Info("Check in registry for Microsoft Outlook - Outlook installed.");
                            isOutlookInstalled = true;
                        }
                    }
                    catch (Exception ex)
                    {
                        // After a read failure isOutlookInstalled is still false, and that false
                        // is cached below exactly like a real answer.
                        m_logger.Error("Could not read registry:", ex);
                    }

                    m_isOutlookInstalled = isOutlookInstalled;
                    m_isOutlookInitialized = true;                    
                }
            }

            // Once a check has completed, every later call returns here without locking or
            // touching the registry.
            return m_isOutlookInstalled;
        }
     
    }

    public class ExcelOps
    {
        private static readonly ILog m_logger = LogManager.GetLogger(System.Reflection.MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Uses the same lookup as the Outlook check but without a cache, so each call repeats the
        /// registry read.
        /// </summary>
        public static bool IsExcelInstalled()
        {
            bool isExcelInstalled = false;

            try
            {
                m_logger.Info("Check in registry for Microsoft Excel...");

                string key = "Software\\Microsoft\\Windows\\CurrentVersion\\App Paths\\EXCEL.EXE";
                string sPath;

                if (!PELDEBEX.Library.Registry.Registry.ifKeyExists(PELDEBEX.Library.Registry.RegistryKeyType.CLASSES_ROOT, key))
                    return false;

                sPath = PELDEBEX.Library.Registry.Registry.loadKey(PELDEBEX.Library.Registry.RegistryKeyType.CLASSES_ROOT, key);

                // An empty value is treated the same as a missing key: Excel is reported as not
                // installed.
                if (String.IsNullOrEmpty(sPath))
                {
                    m_logger.Info("Check in registry for Microsoft Excel - Excel not installed.");
                    isExcelInstalled = false;
                }
                else
                {
                    m_logger.Info("Check in registry for Microsoft Excel - Excel installed.");
                    isExcelInstalled = true;
                }
            }
            catch (Exception ex)
            {
                m_logger.Error("Could not read registry:", ex);
            }

            return isExcelInstalled;
        }
    }
}
