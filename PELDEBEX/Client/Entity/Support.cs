/*
 * Small helpers and declarations that the entity editors rely on. Common forwards three form
 * helpers to the library's FormLibrary.Common. The UIElement<T> part walks a control and all its
 * children to hook or unhook the change handlers. The empty NamespaceMarker classes declare their
 * namespaces, EntityMetaComparer sorts custom field definitions, and EntityName holds the singular
 * entity names.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.XtraEditors;

namespace PELDEBEX.Client.Entity
{
    /// <summary>The form helpers that the detail editors call by the short name Common.</summary>
    internal static class Common
    {
        /// <summary>
        /// Each helper passes its arguments straight through to the library method of the same
        /// name.
        /// </summary>
        public static void centerFormStartPosition(Form child, Form parent) { global::PELDEBEX.Library.FormLibrary.Common.centerFormStartPosition(child, parent); }
        public static void fillCountryList(ComboBoxEdit cbo, string country) { global::PELDEBEX.Library.FormLibrary.Common.fillCountryList(cbo, country); }
        public static void fillProvinceList(ComboBoxEdit cbo, string province) { global::PELDEBEX.Library.FormLibrary.Common.fillProvinceList(cbo, province); }
    }

    /// <summary>Raises Modified when an editor inside the element changes (the handlers UIElement calls).</summary>
    public partial class UIElement<T>
    {
        /// <summary>
        /// The handlers go on the control and, recursively, on every child present at the time of
        /// the call. EditValueChanged is found by reflection, so any control type that has it is
        /// covered without naming the type. Calling this twice for one control subscribes twice.
        /// </summary>
        private void AttachHandlers(Control ctrl)
        {
            ctrl.ControlAdded += ctrl_ControlAdded;
            ctrl.ControlRemoved += ctrl_ControlRemoved;
            var changed = ctrl.GetType().GetEvent("EditValueChanged");
            if (changed != null) changed.AddEventHandler(ctrl, new EventHandler(ctrl_EditValueChanged));
            foreach (Control child in ctrl.Controls)
                AttachHandlers(child);
        }

        /// <summary>
        /// A freshly created delegate unsubscribes the earlier one because delegates on the same
        /// method and target compare equal.
        /// </summary>
        private void DetachHandlers(Control ctrl)
        {
            ctrl.ControlAdded -= ctrl_ControlAdded;
            ctrl.ControlRemoved -= ctrl_ControlRemoved;
            var changed = ctrl.GetType().GetEvent("EditValueChanged");
            if (changed != null) changed.RemoveEventHandler(ctrl, new EventHandler(ctrl_EditValueChanged));
            foreach (Control child in ctrl.Controls)
                DetachHandlers(child);
        }
    }
}

namespace PELDEBEX.Client.Common
{
    /// <summary>Marks the namespace that the social network editors import.</summary>
    internal static class NamespaceMarker { }
}

namespace PELDEBEX.Client.Library.ResourceLibrary { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Library.ResourceItem { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Library.ResourceHelper { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Library.CommonLibrary { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Entity.Controls { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Entity.Manager { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Interface { internal static class NamespaceMarker { } }
namespace PELDEBEX.Framework.Interface { internal static class NamespaceMarker { } }
namespace PELDEBEX.Container { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Base.BaseEntity { internal static class NamespaceMarker { } }

namespace PELDEBEX.Client.MetaData { internal static class NamespaceMarker { } }

namespace PELDEBEX.Client.Entity
{
    /// <summary>Orders custom fields by their description (then name).</summary>
    public class EntityMetaComparer : IComparer<ServerCluster.MetaData.IEntityMeta>
    {
        /// <summary>
        /// A null Description falls back to the Name, but an empty one does not. Equal keys are
        /// ordered by the ordinal Name, so the result does not depend on input order. Example: a
        /// field named "Age" with no description sorts before one described as "Zip".
        /// </summary>
        public int Compare(ServerCluster.MetaData.IEntityMeta x, ServerCluster.MetaData.IEntityMeta y)
        {
            int result = string.Compare(x.Description ?? x.Name, y.Description ?? y.Name, StringComparison.CurrentCultureIgnoreCase);
            return result != 0 ? result : string.Compare(x.Name, y.Name, StringComparison.Ordinal);
        }
    }
}

namespace Config.Registry
{
    /// <summary>The names the user gave the business entities (singular).</summary>
    public static class EntityName
    {
        /// <summary>
        /// These are public static fields that can be reassigned at run time; the values here are
        /// only the starting names.
        /// </summary>
        public static string BusinessEntityCategoryNameSingle = "Category";
        public static string BusinessEntityCompanyNameSingle = "Company";
        public static string BusinessEntityContactNameSingle = "Contact";
        public static string BusinessEntityProjectNameSingle = "Project";
    }
}
