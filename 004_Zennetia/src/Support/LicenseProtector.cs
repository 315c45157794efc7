/*
 * Finds a licensing helper named by an assembly-level attribute and creates it as a protector that
 * answers license questions. Derived helpers must report whether the product is licensed and
 * whether it is an evaluation. The other hooks return neutral answers (false, null or the default
 * options) unless a helper overrides them.
 */
namespace Support {
    using Elrora.Licensing;
    using System;
    using System.Reflection;
    using System.Resources;
    using Microsoft.Win32;
    using System.Security;
    using System.Runtime.CompilerServices;
    
    
    internal abstract class LicenseProtector {
        
        public abstract bool IsLicensed {
            get;
        }
        
        public abstract bool IsEvaluation {
            get;
        }
        
        public virtual bool IsTrialMode {
            get {
                return false;
            }
        }

        public virtual string GetLicenseKey(Elrora.Licensing.ExtendedLicense license) {
            return null;
        }
        
        public virtual DirectionOptions ValidateLicense(Elrora.Licensing.ExtendedLicense license) {
            return default(DirectionOptions);
        }
        
        public virtual string ResolveResourceKey(System.Type type, object value) {
            return null;
        }
        
        internal static LicenseProtector CreateFromAssembly(System.Reflection.Assembly assembly) {
            LicenseHelperAttribute attribute = (LicenseHelperAttribute)System.Attribute.GetCustomAttribute(assembly, typeof(LicenseHelperAttribute), true);
            if ((attribute == null)) {
                return null;
            }
            // The helper type needs a public parameterless constructor. If it does not derive from
            // LicenseProtector, the as-cast gives null, the same result as a missing attribute.
            return System.Activator.CreateInstance(attribute.HelperType) as LicenseProtector;
        }
        
        /// <summary>
        /// Returns null by default, meaning no named limit is supplied unless a derived helper
        /// overrides it.
        /// </summary>
        protected internal virtual Elrora.Licensing.Limit GetLimit(string name) {
            return null;
        }
    }
    
    [System.AttributeUsageAttribute(System.AttributeTargets.Assembly, AllowMultiple=true, Inherited=true)]
    internal sealed class LicenseHelperAttribute : System.Attribute {
        
        private System.Type _helperType;
        
        public LicenseHelperAttribute(System.Type helperType) {
            this._helperType = helperType;
        }
        
        public System.Type HelperType {
            get {
                return this._helperType;
            }
        }
    }
}
