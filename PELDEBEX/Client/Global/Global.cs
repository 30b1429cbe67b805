using System;
using System.IO;
using System.Windows.Forms;
using PELDEBEX.ServerCluster.Fax;
using PELDEBEX.ServerCluster.License;

namespace PELDEBEX.Client.Global
{
    /// <summary>The state of the running client: its main window, the logged-in user and its folders.</summary>
    public static class Global
    {
        private static string tempPath;

        public static Form FrmMain { get; set; }

        public static Guid LoginUserId { get; set; }

        public static Guid LoginContactId { get; set; }

        public static bool IsAdministrator { get; set; }

        public static bool IsFinishedLoading { get; set; }

        /// <summary>Whether the user turned the phone line on.</summary>
        public static bool IfLineEnabled { get; set; }

        public static FaxUser FaxUser { get; set; }

        /// <summary>The client's own temp folder, created on first use.</summary>
        public static string TempPath
        {
            get
            {
                if (tempPath == null)
                    tempPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "PELDEBEX.Client")).FullName;
                return tempPath;
            }
            set { tempPath = value; }
        }

        public static string EmailPreviewPath
        {
            get { return Directory.CreateDirectory(Path.Combine(TempPath, "EmailPreview")).FullName; }
        }

        /// <summary>
        /// Whether the licence turns the feature on. There is no licence server here, and nothing
        /// else may grant a feature, so every licensed feature stays off.
        /// </summary>
        public static bool IsEnabled(ClientFeatureType feature)
        {
            return false;
        }
    }
}
