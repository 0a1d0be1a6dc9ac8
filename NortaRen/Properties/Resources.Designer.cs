namespace NortaRen.Properties {
    
    
    // ทั้ง class นี้ถูกสร้างขึ้นโดยอัตโนมัติ ด้วย StronglyTypedResourceBuilder
    // ด้วยเครื่องมือเช่น ResGen หรือ Visual Studio
    // เพื่อเพิ่มหรือลบสมาชิก ให้แก้ไขไฟล์ .ResX แล้วรัน ResGen ใหม่
    // ด้วยตัวเลือก /str หรือสร้างโครงการ VS ของคุณใหม่
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resources() {
        }
        
        /// <summary>
        ///   ส่งคืนอินสแตนซ์ ResourceManager ที่แคชไว้ซึ่งใช้โดยคลาสนี้
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("NortaRen.Properties.Resources", typeof(Resources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   แทนที่คุณสมบัติ CurrentUICulture ของเธรดปัจจุบันสำหรับทั้งหมด
        ///   การค้นหาทรัพยากรที่ใช้ NortaRen.Properties.Resources
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
    }
}
