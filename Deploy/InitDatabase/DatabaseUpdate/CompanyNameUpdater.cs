/*
 * Prepares the database files in the install folder and then stores the company name the installer
 * collected. SetUpDatabase makes the install folder the current directory, so every relative path
 * after that resolves inside it. It copies two database files up from a subfolder only when they
 * are not already in place, and it configures the shared Connect instance with encoded settings.
 * It calls UpdateCompanyName only when the main file was freshly copied, so an existing install
 * keeps its stored name. CompanyName and InstallDirectory must be set before SetUpDatabase is
 * called.
 */
using System.IO;
using System;
using System.Configuration.Install;
using PELDEBEX.ServerCluster.Database;
using log4net;
using System.Reflection;
using log4net.Appender;
using log4net.Config;
using log4net.Layout;
using log4net.Core;
namespace DatabaseUpdate
{
    internal class CompanyNameUpdater
    {
        #region 日志
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);
        #endregion
        #region 变量
        /// <summary>
        /// Written into the database only when it contains a non-whitespace character; null, empty
        /// or blank values skip the update.
        /// </summary>
        public string CompanyName;
        /// <summary>
        /// Becomes the current directory, which every relative file path below depends on; it must
        /// be set before SetUpDatabase runs.
        /// </summary>
        public string InstallDirectory;
        #endregion
        #region 函数
        public void SetUpDatabase()
        {
            //change work directory to the installation directory
            Environment.CurrentDirectory = InstallDirectory;

            // Set only when the main file is copied in this run, so a rerun over an existing
            // install never overwrites the stored company name.
            bool updateInfoFolder = false;

            // A file already in the install folder is kept as it is; it is copied from the
            // subfolder only when it is missing there and present in the subfolder.
            if (!File.Exists(StringHelper.DecodeBase64Text("SQBuAGYAbwBGAGwAbwAuAG0AZABmAA==")))
            {
                if (File.Exists(StringHelper.DecodeBase64Text("RABhAHQAYQBiAGEAcwBlAFwASQBuAGYAbwBGAGwAbwAuAG0AZABmAA==")))
                {
                    File.Copy(StringHelper.DecodeBase64Text("RABhAHQAYQBiAGEAcwBlAFwASQBuAGYAbwBGAGwAbwAuAG0AZABmAA=="), StringHelper.DecodeBase64Text("SQBuAGYAbwBGAGwAbwAuAG0AZABmAA=="));
                    updateInfoFolder = true;
                }
            }
            // The second file is copied under the same rule but does not set the flag, so copying
            // it alone never triggers the name update.
            if (!File.Exists(StringHelper.DecodeBase64Text("SQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA")))
                if (File.Exists(StringHelper.DecodeBase64Text("RABhAHQAYQBiAGEAcwBlAFwASQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA")))
                    File.Copy(StringHelper.DecodeBase64Text("RABhAHQAYQBiAGEAcwBlAFwASQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA"), StringHelper.DecodeBase64Text("SQBuAGYAbwBGAGwAbwBfAGwAbwBnAC4AbABkAGYA"));

            // The connection must be configured before UpdateCompanyName opens an access, and it
            // must come after the file copies so the attached file is already in place.
            Connect.InstanceOf().Config(StringHelper.DecodeBase64Text("LgA="), StringHelper.DecodeBase64Text(""), StringHelper.DecodeBase64Text("RABhAHQAYQAgAFMAbwB1AHIAYwBlAD0AKABMAG8AYwBhAGwARABCACkAXAB2ADEAMQAuADAAOwBJAG4AaQB0AGkAYQBsACAAQwBhAHQAYQBsAG8AZwA9AEkAbgBmAG8ARgBsAG8AOwBBAHQAdABhAGMAaABEAGIARgBpAGwAZQBuAGEAbQBlAD0AfABEAGEAdABhAEQAaQByAGUAYwB0AG8AcgB5AHwAXABJAG4AZgBvAEYAbABvAC4AbQBkAGYAOwBJAG4AdABlAGcAcgBhAHQAZQBkACAAUwBlAGMAdQByAGkAdAB5AD0AVAByAHUAZQA="), StringHelper.DecodeBase64Text("UwBxAGwAUwBlAHIAdgBlAHIALQAyAC4AMAA="));
            // A failure in the name update is logged at debug level and swallowed, so setup itself
            // never fails because of it.
            try
            {
                if (updateInfoFolder)
                    UpdateCompanyName();
            }
            catch (Exception ex)
            {
                log.Debug(StringHelper.DecodeBase64Text("SQBuAGkAdABpAGEAbABpAHoAZQAgAGQAYQB0AGEAYgBhAHMAZQAgAGUAcgByAG8AcgAuAA=="), ex);
            }
        }
        private void UpdateCompanyName()
        {
            // The Trim check makes whitespace-only names count as empty, for example "   " is
            // skipped.
            if (!string.IsNullOrEmpty(CompanyName) && CompanyName.Trim() != string.Empty)
            {
                int cntRetryTime = 0;

                // Allows at most 12 attempts with a 10-second wait after each failure, so about
                // two minutes can pass before it gives up.
                while (cntRetryTime < 12)
                {
                    try
                    {
                        //更新数据库
                        using (PELDEBEX.ServerCluster.Database.Access access = PELDEBEX.ServerCluster.Database.Access.NewAccess(StringHelper.DecodeBase64Text("UABlAHIAcwBvAG4AYQBsACAAUwBlAHIAdgBlAHIAIABTAGUAdAB1AHAA"), StringHelper.DecodeBase64Text("")))
                        {
                            Parameters ps = new Parameters();
                            {
                                ps.Add(StringHelper.DecodeBase64Text("QABjAG8AbQBwAGEAbgB5AA=="), CompanyName);
                            }
                            // The company name is passed as a parameter, not built into the SQL
                            // text, and the command is given a timeout of 30.
                            access.ExecuteCommand(StringHelper.DecodeBase64Text("VQBQAEQAQQBUAEUAIABDAG8AbQBwAGEAbgBpAGUAcwAgAFMAZQB0ACAAQwBWAG4AYQBtAGUAIAA9ACAAQABjAG8AbQBwAGEAbgB5ACAAdwBoAGUAcgBlACAAQwBWAGkAZAAgAD0AIAAnADMANwA2ADcARQBCADAARAAtAEUAOAAzADcALQA0ADEANgAyAC0AQQBGADcAMwAtADQAOQAyADcANgA2ADkANQBDADEANQA5ACcA"), ps, 30);
                        }
                    }
                    catch (Exception)
                    {
                        // The count is raised before the wait, so after the twelfth failure the
                        // loop ends, leaving only the logged errors.
                        cntRetryTime++;

                        System.Threading.Thread.Sleep(1000 * 10);

                        log.Error(StringHelper.DecodeBase64Text("RQByAHIAbwByACAAbwBuACAAdQBwAGQAYQB0AGUAIABjAG8AbQBwAGEAbgB5AC4A"));

                        continue;
                    }
                    // Reached only when the command succeeds, which ends the retries.
                    break;
                }
            }
        }
        #endregion
    }
}
