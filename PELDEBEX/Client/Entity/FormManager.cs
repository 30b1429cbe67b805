/*
 * Registers two action keys and answers them by opening the detail form for the matching entity
 * type. Each handler maps the entity type to a form module key, creates that module from
 * ModuleInfoCollection with this module as owner, and passes the incoming args to it through
 * PerformAction with a type-specific New or Load key. Only after that call is the form centered on
 * the main form, shown through ShowUI and brought to the front. Entity types outside the four
 * handled cases leave the form unset, and nothing is shown. Both handlers return null.
 */
#region namespace

using PELDEBEX.Client.Framework;
using PELDEBEX.Client.Framework.Attributes;
using PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs;
using System.Windows.Forms;
using PELDEBEX.Client.Global;
using PELDEBEX.Library.FormLibrary;
using PELDEBEX.Client.Framework.Entity;
using PELDEBEX.ServerCluster.Common;
#endregion

namespace PELDEBEX.Client.Entity
{
    [Module("Entity.EntityDetail.Modules.FormManager")]
    public sealed class FormManager : BaseClass
    {
        private const int ADMIN_USERID = -1;

        #region Constructor

        public FormManager()
        {
            RegisterHandlers();
        }

        #endregion

        #region Handlers

        /// <summary>
        /// Used to register all Action handlers for this module.  This is in lieu of registering them 
        /// individually in the constructor which is what is done normally.
        /// </summary>
        /// <devdoc>
        /// This method called from the constructor.
        /// </devdoc>
        public override void RegisterHandlers()
        {
            // Base registration runs first, then this module's two keys are added.
            base.RegisterHandlers();

            // Form Level
            AddSupportedAction("Entity.EntityDetail.SupportedKeys.NewForm", new ActionModuleHandler(OnNewForm));
            // Each key is paired with its handler, which casts e to the argument type that key
            // expects.
            AddSupportedAction("Entity.EntityDetail.SupportedKeys.EditForm", new ActionModuleHandler(OnEditForm));
        }

        private System.EventArgs OnNewForm(string key, object sender, System.EventArgs e)
        {
            // e must be a NewFormArgs, or the cast throws InvalidCastException.
            NewFormArgs args = (NewFormArgs)e;
            IModule frm = null;
            // For a new form, the type is read directly from the args because there is no entity
            // yet.
            switch (args.EntityType)
            {
                case EntityType.Category:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.CategoryDetail.Modules.frmCategory"].
                        CreateModule(this);
                    // The args go to the new form before it is shown, so it is set up for creation
                    // when it first appears.
                    frm.PerformAction("Entity.CategoryDetail.SupportedKeys.NewCategory", this, args);
                    break;
                case EntityType.Company:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.CompanyDetail.Modules.frmCompany"].
                        CreateModule(this);
                    frm.PerformAction("Entity.CompanyDetail.SupportedKeys.NewCompany", this, args);
                    break;
                case EntityType.Contact:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.ContactDetail.Modules.frmContact"].
                        CreateModule(this);
                    frm.PerformAction("Entity.ContactDetail.SupportedKeys.NewContact", this, args);
                    break;
                case EntityType.Project:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.ProjectDetail.Modules.frmProject"].
                        CreateModule(this);
                    frm.PerformAction("Entity.ProjectDetail.SupportedKeys.NewProject", this, args);
                    break;
            }

            // Reached with null when EntityType matched none of the four cases.
            if (frm == null)
            {
                return null;
            }

            // The created module is cast to Form, so every module listed above must be a Form. It
            // is centered relative to the main form.
            Common.centerFormStartPosition((Form)frm, Global.Global.FrmMain);
            frm.ShowUI(false, null);
            ((Form)frm).BringToFront();

            // Nothing is handed back to the caller on any path.
            return null;
        }

        private System.EventArgs OnEditForm(string key, object sender, System.EventArgs e)
        {
            // e must be a LoadFormArgs, or the cast throws.
            LoadFormArgs args = (LoadFormArgs)e;
            IModule frm = null;
            
            // The type comes from the loaded entity, so args.Entity must not be null.
            switch (args.Entity.EntityType)
            {
                case EntityType.Category:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.CategoryDetail.Modules.frmCategory"].
                        CreateModule(this);
                    // Load keys are used here in place of the New keys, and the same args are
                    // passed through to the form.
                    frm.PerformAction("Entity.CategoryDetail.SupportedKeys.LoadCategory", this, args);
                    break;
                case EntityType.Company:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.CompanyDetail.Modules.frmCompany"].
                        CreateModule(this);
                    frm.PerformAction("Entity.CompanyDetail.SupportedKeys.LoadCompany", this, args);
                    break;
                case EntityType.Contact:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.ContactDetail.Modules.frmContact"].
                        CreateModule(this);
                    frm.PerformAction("Entity.ContactDetail.SupportedKeys.LoadContact", this, args);
                    break;
                case EntityType.Project:
                    frm = ModuleInfoCollection.InstanceOf()["Entity.ProjectDetail.Modules.frmProject"].
                        CreateModule(this);
                    frm.PerformAction("Entity.ProjectDetail.SupportedKeys.LoadProject", this, args);
                    break;
            }

            // An unmatched entity type ends here without opening anything.
            if (frm == null)
            {
                return null;
            }

            // Centering, showing and bringing to front follow the same order as in OnNewForm.
            Common.centerFormStartPosition((Form)frm, Global.Global.FrmMain);
            frm.ShowUI(false, null);
            ((Form)frm).BringToFront();

            return null;
        }

        #endregion

    }
}
