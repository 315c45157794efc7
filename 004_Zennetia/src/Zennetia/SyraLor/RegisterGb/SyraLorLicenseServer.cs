/*
 * Client proxy for a SOAP registration web service. RegisterGB sends the form XML and a profile
 * and returns the service's single string result. BeginRegisterGB and EndRegisterGB run the same
 * call asynchronously.
 */
namespace Zennetia.SyraLor.RegisterGb
{
	using System.Xml.Serialization;
	using System;
	using System.Xml.Schema;
	using System.Web.Services.Protocols;
	using System.Web.Services;
	using System.ComponentModel;


	[WebServiceBinding(Name="SyraLor License ServerSoap", Namespace="http://licensing.zennetia.com/licensing/")]
	[ToolboxItem(false)]
	public class SyraLorLicenseServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
		public SyraLorLicenseServer() 
		{
			// The endpoint comes from the app setting "RegisterGb.SyraLorLicenseServer"; if that
			// setting is absent, a local default is used.
			this.Url = System.Configuration.ConfigurationManager.AppSettings["RegisterGb.SyraLorLicenseServer"] ?? "http://localhost/Register/Register.asmx";
		}
        
		[System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://licensing.zennetia.com/licensing/RegisterGB", RequestNamespace="http://licensing.zennetia.com/licensing/", ResponseNamespace="http://licensing.zennetia.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
		public string RegisterGB(string form_xml, string profile) 
		{
			// The argument order must match the service's parameters; the first returned element
			// is cast to string.
			object[] results = this.Invoke("RegisterGB", new object[] {
																		  form_xml,
																		  profile});
			return ((string)(results[0]));
		}
        
		public System.IAsyncResult BeginRegisterGB(string form_xml, string profile, System.AsyncCallback callback, object asyncState) 
		{
			return this.BeginInvoke("RegisterGB", new object[] {
																   form_xml,
																   profile}, callback, asyncState);
		}
        
		public string EndRegisterGB(System.IAsyncResult asyncResult) 
		{
			// Takes the IAsyncResult from BeginRegisterGB; a failed call surfaces here.
			object[] results = this.EndInvoke(asyncResult);
			return ((string)(results[0]));
		}
	}
}
