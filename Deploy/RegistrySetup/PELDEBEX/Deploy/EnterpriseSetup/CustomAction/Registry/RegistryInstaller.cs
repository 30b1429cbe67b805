using System;
using System.Collections;
using System.Configuration.Install;
using System.ComponentModel;

namespace PELDEBEX.Deploy.EnterpriseSetup.CustomAction.Registry
{
	/// <summary>
	/// Installer that sets up the client registry keys.
	/// </summary>
	[RunInstaller(true)]
	public class RegistryInstaller : System.Configuration.Install.Installer
	{
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Constructor
		/// </summary>
		public RegistryInstaller()
		{
			InitializeComponent();
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Only managed components are released when disposing is true; the base cleanup runs
			// in both cases.
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

        /// <summary>
        /// Performs the install action
        /// </summary>
        public override void Install(IDictionary stateSaver)
        {
            // A missing SetupCategory parameter makes this throw and fails the install, unlike
            // Uninstall, which swallows the error. The comparison is case-insensitive because of
            // ToLower.
            string setupCategory = Context.Parameters["SetupCategory"].ToLower();
            if (setupCategory == "client")
                ClientResgistrySetup.InitRegistry();
            // Base Install runs after the registry step, so a failure in InitRegistry stops it
            // before the base call.
            base.Install(stateSaver);
        }

        /// <summary>
        /// Performs the uninstall action
        /// </summary>
        public override void Uninstall(IDictionary savedState)
        {
            try
            {
                // Kept inside the try so a missing parameter cannot block the uninstall.
                string setupCategory = Context.Parameters["SetupCategory"].ToLower();
                if (setupCategory == "client")
                    ClientResgistrySetup.DeleteRegistry();
            }
            catch { } // ignore error for uninstall
            
            // Always reached, even when registry cleanup failed.
            base.Uninstall(savedState);
        }

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
}
