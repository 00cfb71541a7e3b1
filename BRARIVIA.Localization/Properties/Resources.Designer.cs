namespace BRARIVIA.Localization.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    // Written from Resources.resx in the manner of the StronglyTypedResourceBuilder (public class).
    // The docking part's XtraDocumentParser names its XML tags by nameof of these properties.
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRARIVIA.Localization.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag property item.
        /// </summary>
        public static string TagPropertyItem {
            get {
                return ResourceManager.GetString("TagPropertyItem");
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Tag property XML.
        /// </summary>
        public static string TagPropertyXML {
            get {
                return ResourceManager.GetString("TagPropertyXML");
            }
        }
    }
}
