namespace QueryFieldUsage.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("QueryFieldUsage.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap CheckMark1 {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("CheckMark1", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap DocumentExport {
            get {
                return ((System.Drawing.Bitmap)(ResourceManager.GetObject("DocumentExport", resourceCulture)));
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to XML Documents (.xml)|*.xml.
        /// </summary>
        internal static string SaveReportFilterText {
            get {
                return ResourceManager.GetString("SaveReportFilterText", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Looks up a localized string similar to Select a file name for the report....
        /// </summary>
        internal static string SaveReportTitleText {
            get {
                return ResourceManager.GetString("SaveReportTitleText", resourceCulture);
            }
        }
    }
}
