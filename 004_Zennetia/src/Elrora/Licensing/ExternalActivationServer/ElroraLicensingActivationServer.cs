/*
 * A SOAP client proxy for an activation web service whose only operation takes license XML, keys
 * and a profile hash and returns a string. The constructor sets the endpoint from application
 * settings, else a fixed local address. Activate calls synchronously, and BeginActivate with
 * EndActivate make the same call asynchronously. Only Activate declares the culture header.
 */
namespace Elrora.Licensing.ExternalActivationServer {
	using System.Diagnostics;
	using System.Xml.Serialization;
	using System;
	using System.ComponentModel;
	using System.Web.Services.Protocols;
	using System.Web.Services;

	/// <remarks/>
	[System.Diagnostics.DebuggerStepThroughAttribute()]
	[System.ComponentModel.DesignerCategoryAttribute("code")]
	[System.Web.Services.WebServiceBindingAttribute(Name="ELRORA|Licensing Activation ServerSoap", Namespace="http://www.elrora.com/licensing/activation")]
	public class ElroraLicensingActivationServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
		
        /// <summary>
        /// Activate declares this header InOut, so its value is sent with the request and can be
        /// replaced by a header in the response.
        /// </summary>
        public LicenseCultureSoapHeader LicenseCultureSoapHeaderValue;
		
		/// <remarks/>
		public ElroraLicensingActivationServer() {
			// When the key is present, even an empty value becomes the URL; the fallback is used
			// only when the key is absent.
			string urlSetting = System.Configuration.ConfigurationManager.AppSettings["Elrora.Licensing.ExternalActivationServer.Elrora.Licensing Activation Server"];
			if ((urlSetting != null)) {
				this.Url = (urlSetting + "");
			}
			else {
				this.Url = "http://www.elrora.local/activationserver.asmx";
			}
		}
		
		/// <remarks/>
		[System.Web.Services.Protocols.SoapHeaderAttribute("LicenseCultureSoapHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/activation/Activate", RequestNamespace="http://www.elrora.com/licensing/activation", ResponseNamespace="http://www.elrora.com/licensing/activation", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string Activate(string licenseXml, string keys, string profileHash) {
			// The array order must match the operation's parameter order: license XML, keys, then
			// profile hash.
			object[] results = this.Invoke("Activate", new object[] {
						licenseXml,
						keys,
						profileHash});
			// The wrapped response holds the returned string as the first element.
			return ((string)(results[0]));
		}
		
		/// <remarks/>
		public System.IAsyncResult BeginActivate(string licenseXml, string keys, string profileHash, System.AsyncCallback callback, object asyncState) {
			return this.BeginInvoke("Activate", new object[] {
						licenseXml,
						keys,
						profileHash}, callback, asyncState);
		}
		
		/// <remarks/>
		public string EndActivate(System.IAsyncResult asyncResult) {
			// The asyncResult must be the one BeginActivate returned for this proxy instance.
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
	}

	/// <remarks/>
	[System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.elrora.com/licensing/activation", IsNullable=false)]
	[System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrora.com/licensing/activation")]
	public class LicenseCultureSoapHeader : System.Web.Services.Protocols.SoapHeader {
		
		/// <remarks/>
		public string CultureName;
	}
}
