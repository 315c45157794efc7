/*
 * Wraps an existing license context and passes usage mode, saved-key lookup and storage, and
 * service requests to it unchanged. It also keeps its own state for callers: a flag that records
 * whether a license check has run, and a hashtable of keys. That hashtable is separate from the
 * saved keys the inner context handles.
 */
namespace Support {
    using System.ComponentModel;
    using System;
    using Elrora.Licensing;
    using System.Runtime.CompilerServices;
    using System.Collections;
    
    internal class LicenseContextWrapper : System.ComponentModel.LicenseContext {
        /// <summary>
        /// The constructor does not check this for null, so a null context shows up only when a
        /// forwarded member is first called.
        /// </summary>
        private System.ComponentModel.LicenseContext innerContext;
        private bool licenseChecked;
        private System.Collections.Hashtable savedKeys = new System.Collections.Hashtable();
        public LicenseContextWrapper(System.ComponentModel.LicenseContext context) {
            this.innerContext = context;
        }
        public override System.ComponentModel.LicenseUsageMode UsageMode {
            get {
                return this.innerContext.UsageMode;
            }
        }
        public System.Collections.Hashtable SavedKeys {
            get {
                return this.savedKeys;
            }
        }
        public bool LicenseChecked {
            get {
                return this.licenseChecked;
            }
            set {
                this.licenseChecked = value;
            }
        }        
        public override string GetSavedLicenseKey(System.Type type, System.Reflection.Assembly resourceAssembly) {
            return this.innerContext.GetSavedLicenseKey(type, resourceAssembly);
        }
        public override void SetSavedLicenseKey(System.Type type, string key) {
            this.innerContext.SetSavedLicenseKey(type, key);
        }
        
        public override object GetService(System.Type type) {
            return this.innerContext.GetService(type);
        }
    }
}
