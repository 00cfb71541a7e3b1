#pragma warning disable 1591

using System.Globalization;
using System.Reflection;
using System.Resources;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "15.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceStrings {
    
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (object.ReferenceEquals(resourceMan, null)) {
            resourceMan = new global::System.Resources.ResourceManager("Resources.Watermark", typeof(ResourceStrings).Assembly);
        }
        return resourceMan;
    }
    
    internal static global::System.Globalization.CultureInfo GetCulture() {
        return resourceCulture;
    }

    internal static void SetCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }

    internal static byte[] LoadBinaryResource1() {
        object obj = GetResourceManager().GetObject("sign_mnq_live", resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] LoadBinaryResource2() {
        object obj = GetResourceManager().GetObject("sign_mnq", resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] LoadBinaryResource3() {
        object obj = GetResourceManager().GetObject("sign_es_live", resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] LoadBinaryResource4() {
        object obj = GetResourceManager().GetObject("sign_nq_live", resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] LoadBinaryResource5() {
        object obj = GetResourceManager().GetObject("sign_es", resourceCulture);
        return ((byte[])(obj));
    }

    internal static byte[] LoadBinaryResource6() {
        object obj = GetResourceManager().GetObject("sign_nq", resourceCulture);
        return ((byte[])(obj));
    }
}
#pragma warning restore 1591
