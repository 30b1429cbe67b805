// Namespaces that the e-mail log's files import but whose types no part holds: a using line needs its
// namespace to exist, so each holds one internal marker type.
namespace PELDEBEX.Client.Email.ItemPanel { internal static class NamespaceMarker { } }
namespace PELDEBEX.Client.Email.EmailValue { internal static class NamespaceMarker { } }
