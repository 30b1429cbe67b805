// Namespaces that first-commit files import but whose types no part holds: a using line needs
// its namespace to exist, so each holds one internal marker type.
namespace PELDEBEX.Client.Framework.Util { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.CommonInterface { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Container { internal static class NamespaceMarker { } }
namespace Framework.Log { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Util { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Execute { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Library.ObjectItem { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Access.Event.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.CommonItem { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Fax.LogPanel.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Fax.Action.Workers { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Main.PreviewPanel.EventArgs { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Framework.Packet { internal static class NamespaceMarker { } }
