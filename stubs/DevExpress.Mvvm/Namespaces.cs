// Stand-in for DevExpress MVVM: namespaces that the parts' files import although they use no type of theirs. A namespace
// exists for a using directive only while it holds a type, so each gets one internal marker.
namespace DevExpress.Mvvm.UI.Native { internal static class NamespaceMarker { } }
namespace DevExpress.Mvvm.ModuleInjection { internal static class NamespaceMarker { } }
