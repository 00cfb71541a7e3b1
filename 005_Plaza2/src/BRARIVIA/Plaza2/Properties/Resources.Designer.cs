namespace BRARIVIA.Plaza2.Properties {
    /// <summary>
    ///   Класс ресурса со строгим типом для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически при помощи StronglyTypedResourceBuilder
    // путем использования такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BRARIVIA.Plaza2.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгим типом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string atasplaza {
            get {
                return ResourceManager.GetString("atasplaza", resourceCulture);
            }
        }
        
        public static byte[] cgate {
            get {
                object obj = ResourceManager.GetObject("cgate", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] cgate_net {
            get {
                object obj = ResourceManager.GetObject("cgate_net", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] cgate_net64 {
            get {
                object obj = ResourceManager.GetObject("cgate_net64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] cgate64 {
            get {
                object obj = ResourceManager.GetObject("cgate64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static string client_router {
            get {
                return ResourceManager.GetString("client_router", resourceCulture);
            }
        }
        
        public static string CLIENT_router_trace {
            get {
                return ResourceManager.GetString("CLIENT_router_trace", resourceCulture);
            }
        }
        
        public static string forts_messages {
            get {
                return ResourceManager.GetString("forts_messages", resourceCulture);
            }
        }
        
        public static byte[] msvcp140_x32 {
            get {
                object obj = ResourceManager.GetObject("msvcp140_x32", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] msvcp140_x64 {
            get {
                object obj = ResourceManager.GetObject("msvcp140_x64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2DB {
            get {
                object obj = ResourceManager.GetObject("P2DB", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2DB64 {
            get {
                object obj = ResourceManager.GetObject("P2DB64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2MQRouter {
            get {
                object obj = ResourceManager.GetObject("P2MQRouter", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2MQRouter64 {
            get {
                object obj = ResourceManager.GetObject("P2MQRouter64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2ReplClient {
            get {
                object obj = ResourceManager.GetObject("P2ReplClient", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2ReplClient64 {
            get {
                object obj = ResourceManager.GetObject("P2ReplClient64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2Sys {
            get {
                object obj = ResourceManager.GetObject("P2Sys", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2Sys64 {
            get {
                object obj = ResourceManager.GetObject("P2Sys64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2SysExt {
            get {
                object obj = ResourceManager.GetObject("P2SysExt", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2SysExt64 {
            get {
                object obj = ResourceManager.GetObject("P2SysExt64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2Tbl {
            get {
                object obj = ResourceManager.GetObject("P2Tbl", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] P2Tbl64 {
            get {
                object obj = ResourceManager.GetObject("P2Tbl64", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] vcruntime140_x32 {
            get {
                object obj = ResourceManager.GetObject("vcruntime140_x32", resourceCulture);
                return ((byte[])(obj));
            }
        }
        
        public static byte[] vcruntime140_x64 {
            get {
                object obj = ResourceManager.GetObject("vcruntime140_x64", resourceCulture);
                return ((byte[])(obj));
            }
        }
    }
}
