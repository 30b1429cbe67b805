/*
 * Static shortcuts that open known modules by name. Each one finds the module's primary instance,
 * creating one if there is none. It may send that module a load action carrying the entity or
 * parameters, and then shows it under the main form. Module names and action keys are plain
 * strings that must match the ones the modules register.
 */
using System;
using PELDEBEX.Client.Global;
using PELDEBEX.ServerCluster.Common;

namespace PELDEBEX.Client.Framework
{
    public static class Views
    {
        #region ContactForm

        /// <summary>
        /// Show a create-Mode Contact form
        /// </summary>
        /// <returns></returns>
        public static IModule ShowContactForm()
        {
            //Get Module;
            var module = GetOrCreateModule("Entity.ContactDetail.Modules.frmContact");
           
            //DoShow
            module.ShowUI(false, Global.Global.FrmMain);

            // Without a load action, the form keeps whatever state its primary module already
            // holds.
            return module;
        }
        /// <summary>
        /// Show a edit-Mode Contact form
        /// </summary>
        /// <param name="contactId"></param>
        /// <returns></returns>
        public static IModule ShowContactForm(Guid contactId)
        {
            //Get Module;
            var module = GetOrCreateModule("Entity.ContactDetail.Modules.frmContact");

            PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs.LoadFormArgs e = new Entity.EntityDetail.EventArgs.LoadFormArgs(new EntityBase(EntityType.Contact, contactId));
            // The load runs before ShowUI, so the data is in place when the form appears. The
            // result is ignored; for BaseForm and BaseUserControl modules an unsupported key only
            // logs and returns null.
            module.PerformAction("Entity.ContactDetail.SupportedKeys.LoadContact", null, e);
                
            //DoShow
            module.ShowUI(false, Global.Global.FrmMain);

            return module;
        }
        #endregion

        #region CompanyForm

        /// <summary>
        /// Show a new-Mode Company form
        /// </summary>
        /// <returns></returns>
        public static IModule ShowCompanyForm()
        {
            //Get Module;
            var module = GetOrCreateModule("Entity.CompanyDetail.Modules.frmCompany");
            
            //DoShow
            module.ShowUI(false, Global.Global.FrmMain);

            return module;
        }
        /// <summary>
        /// Show a edit-Mode Company form
        /// </summary>
        /// <param name="companyId"></param>
        /// <returns></returns>
        public static IModule ShowCompanyForm(Guid companyId)
        {
            //Get Module;
            var module = GetOrCreateModule("Entity.CompanyDetail.Modules.frmCompany");

            // The company id is wrapped as a Company entity for the load action.
            PELDEBEX.Client.Framework.Entity.EntityDetail.EventArgs.LoadFormArgs e = new Entity.EntityDetail.EventArgs.LoadFormArgs(new EntityBase(EntityType.Company, companyId));
            // Same order as for contacts: load first, then show.
            module.PerformAction("Entity.CompanyDetail.SupportedKeys.LoadCompany", null, e);
            
            //DoShow
            module.ShowUI(false, Global.Global.FrmMain);

            return module;
        }
        #endregion

        /// <summary>
        /// 获取或创建主module
        /// </summary>
        /// <param name="moduleName"></param>
        /// <returns></returns>
        private static IModule GetOrCreateModule(string moduleName)
        {
            // Reuses an existing primary module, so repeated calls bring up the same form instead
            // of a new one; the name must be registered in the collection.
            var module = ModuleInfoCollection.InstanceOf()[moduleName].PrimaryModule;
            if (module == null)
                module = ModuleInfoCollection.InstanceOf()[moduleName].CreateModule(true);
            return module;
        }


        #region Email Bulker Module
        public static IModule ShowBulkEmailAnalysis(System.Collections.Generic.IEnumerable<Guid> categoryIDs)
        {
            var module = GetOrCreateModule("Email.Action.Modules.BulkEmailAnalysis");
            Default.EventArgs.ParameterEventArgs<System.Collections.Generic.IEnumerable<Guid>> e = new Default.EventArgs.ParameterEventArgs<System.Collections.Generic.IEnumerable<Guid>>(categoryIDs);
            // The category ids reach the module only through this action, which runs before the
            // module is shown.
            module.PerformAction("Email.Action.SupportedKeys.LoadBulkAnalysis", null, e);
            module.ShowUI(false, Global.Global.FrmMain);
            return module;
        }
        #endregion

        #region Posture Doc Module
        public static IModule ShowPostureDocForm()
        {
            var module = GetOrCreateModule("PostureDoc.Module.Viewer");
            // The only modal show here. It blocks until the dialog closes, and a BaseForm module
            // is already disposed by then, so the returned module should not be shown again.
            module.ShowUI(true, Global.Global.FrmMain);
            return module;
        }
        #endregion
    }
}
