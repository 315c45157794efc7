/*
 * Assembly-level settings telling AssemblyLocalizer which embedded resource to read and whether to
 * search calling assemblies first.
 */
namespace Support{
	using System;

	[AttributeUsage(AttributeTargets.Assembly, AllowMultiple=false)]
	internal sealed class LocalizedResourceAttribute:Attribute {
		private string _resourceName;
		private string _baseResourceName;
		private bool _inherit;

		public LocalizedResourceAttribute() {
		}
			
		/// <summary>
		/// Full resource name without ".resources"; when non-null it takes precedence over
		/// BaseResourceName.
		/// </summary>
		public string ResourceName {
			get { return _resourceName; }
			set { _resourceName = value; }
		}
		
		public string BaseResourceName {
			get { return _baseResourceName; }
			set { _baseResourceName = value; }
		}
		public bool Inherit {
			get { return _inherit; }
			set { _inherit = value; }
		}
	}
}
