namespace MaintenanceApp.Properties {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("MaintenanceApp.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string AdminRightsRequired {
            get {
                return ResourceManager.GetString("AdminRightsRequired", resourceCulture);
            }
        }
        
        internal static string AlreadyRunning {
            get {
                return ResourceManager.GetString("AlreadyRunning", resourceCulture);
            }
        }
        
        internal static string ColorManagerStillRunning {
            get {
                return ResourceManager.GetString("ColorManagerStillRunning", resourceCulture);
            }
        }
        
        internal static string DialogErrorCaption {
            get {
                return ResourceManager.GetString("DialogErrorCaption", resourceCulture);
            }
        }
        
        internal static string DialogInformationCaption {
            get {
                return ResourceManager.GetString("DialogInformationCaption", resourceCulture);
            }
        }
        
        internal static string DialogWarningCaption {
            get {
                return ResourceManager.GetString("DialogWarningCaption", resourceCulture);
            }
        }
        
        internal static string RepairImportantText {
            get {
                return ResourceManager.GetString("RepairImportantText", resourceCulture);
            }
        }
        
        internal static string SqlIncorrectVersion {
            get {
                return ResourceManager.GetString("SqlIncorrectVersion", resourceCulture);
            }
        }
        
        internal static string SqlNotInstalled {
            get {
                return ResourceManager.GetString("SqlNotInstalled", resourceCulture);
            }
        }
    }
}
