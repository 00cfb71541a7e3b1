// Stand-in for DevExpress (WPF, data, printing): namespaces that the parts' files import although they use no type of
// theirs. A namespace exists for a using directive only while it holds a type, so each gets one internal marker.
namespace DevExpress.Xpf.Layout.Core { internal static class NamespaceMarker { } }
namespace DevExpress.XtraRichEdit.Model { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Docking.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Grid.Hierarchy { internal static class NamespaceMarker { } }
namespace DevExpress.Data.Helpers { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Utils { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Editors.Internal { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Editors.Popups { internal static class NamespaceMarker { } }
namespace DevExpress.Xpf.Editors.Flyout.Native { internal static class NamespaceMarker { } }
