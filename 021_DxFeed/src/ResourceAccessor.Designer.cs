using System.Globalization;
using System.Resources;

[global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
[global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
internal sealed class ResourceAccessor {
    private static global::System.Resources.ResourceManager resourceMan;
    
    private static global::System.Globalization.CultureInfo resourceCulture;
    
    internal static global::System.Resources.ResourceManager GetResourceManager() {
        if (resourceMan == null) {
            resourceMan = new global::System.Resources.ResourceManager("BRARIVIA.DxFeed.DxFeedMetadata", typeof(ResourceAccessor).Assembly);
        }
        return resourceMan;
    }
    
    internal static global::System.Globalization.CultureInfo GetResourceCulture() {
        return resourceCulture;
    }
    
    internal static void SetResourceCulture(global::System.Globalization.CultureInfo value) {
        resourceCulture = value;
    }
    
    internal static byte[] GetResourceBytes01() {
        return ((byte[])(GetResourceManager().GetObject("Icon", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes02() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot1", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes03() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot2", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes04() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot3", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes05() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot4", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes06() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot5", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes07() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot7", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes08() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot8", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes09() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot9", resourceCulture)));
    }
    
    internal static byte[] GetResourceBytes10() {
        return ((byte[])(GetResourceManager().GetObject("Screenshot10", resourceCulture)));
    }
}
