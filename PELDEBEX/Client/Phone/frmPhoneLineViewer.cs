/*
 * Hosts a phone line viewer control inside a fixed-size dialog and forwards framework actions to
 * it. The constructor builds the designer layout, creates the control through the module registry,
 * then registers handlers, so the control field is set before any action can arrive. Load makes
 * the main form the owner and passes the action's event args to the control's Navigate; Reset
 * calls Navigate with null; Unload does nothing.
 */
#region Using Directives

using System;
using System.Drawing;
using System.IO.Ports;
using System.ComponentModel;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using System.Timers;
using System.Xml.Serialization;

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Import;
using PELDEBEX.Client.Framework.Phone.Action.EventArgs;

using DevExpress;
using DevExpress.Utils;
using DevExpress.Utils.Drawing;
using DevExpress.XtraEditors;

using PhoneItem =  PELDEBEX.Client.Framework.Phone.Item;

#endregion

namespace PELDEBEX.Client.Phone
{
    [Module( "Phone.Viewer.Modules.frmPhoneLineViewer" , AllowMultipleInstances =  true )]
    public class frmPhoneLineViewer : BaseForm 
    {
        #region Attributes

        private ctrlPhoneLineViewer m_ctrlPhoneLineViewer;

        private System.ComponentModel.Container components = null;

        #endregion
        #region Constructors

        public frmPhoneLineViewer()
        {
            InitializeComponent();
            initControls();
            initEvents();
            // Must follow initControls, because the handlers registered here dereference
            // m_ctrlPhoneLineViewer.
            RegisterHandlers();
        }

        #endregion

        #region New Methods

        private void initControls()
        {
            // Looks up the module by key in the shared ModuleInfoCollection instance and creates
            // it with this form passed in.
            IModule m = ModuleInfoCollection.InstanceOf()[ "Phone.Viewer.Modules.ctrlPhoneLineViewer" ].CreateModule( this );
            m.ShowUI( false , this );

            // The cast goes through object and throws InvalidCastException if the created module
            // is not a ctrlPhoneLineViewer.
            m_ctrlPhoneLineViewer = ( ctrlPhoneLineViewer )( object )m;
        }

        private void initEvents()
        {
        }

        #endregion

        #region Override Methods

        public override void RegisterHandlers()
        {

            this.AddSupportedAction( @"Phone.Viewer.SupportedKeys.Load" , new ActionModuleHandler( onLoad ) );
            this.AddSupportedAction(@"Phone.Viewer.SupportedKeys.Reset", new ActionModuleHandler(onReset));
            this.AddSupportedAction( @"Phone.Viewer.SupportedKeys. Unload" , new ActionModuleHandler( onUnload ) );
        }

        #endregion

        #region Event Handlers

        private System.EventArgs onLoad( string key , object sender , System.EventArgs e )
        {
            this.Owner = Global.Global.FrmMain;
            // Throws InvalidCastException unless e is a NewPhoneEventArgs; a null e reaches
            // Navigate as null, the same as Reset.
            m_ctrlPhoneLineViewer.Navigate( ( NewPhoneEventArgs )( object )e );

            // Null means the handler returns no result args.
            return null;
        }

        private System.EventArgs onReset( string key , object sender , System.EventArgs e )
        {
            m_ctrlPhoneLineViewer.Navigate( null );
            return null;
        }
        private System.EventArgs onUnload( string key , object sender , System.EventArgs e )
        {
            return null;
        }
        #endregion

        #region Override Methods

        protected override void Dispose( bool disposing )
        {
            // InitializeComponent never assigns components, so it stays null and only base.Dispose
            // runs.
            if ( disposing && components != null )
            {
                components.Dispose();
            }

            base.Dispose( disposing );
        }

        #endregion
        #region Designer Implementation

        private void InitializeComponent()
        {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmPhoneLineViewer));
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 14);
            this.ClientSize = new System.Drawing.Size(488, 278);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.Name = "frmPhoneLineViewer";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Call Viewer";
        }

        #endregion
    }
}
