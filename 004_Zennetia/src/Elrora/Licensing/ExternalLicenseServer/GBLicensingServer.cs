/*
 * Sends licensing requests to a remote SOAP web service over HTTP: lease renewal, trial licenses,
 * validation, registration and unregistration. The SoapHttpClientProtocol base class turns
 * arguments into XML and parses the replies. Each operation has a blocking method and a Begin/End
 * pair; the End call, given the IAsyncResult from its Begin call, returns the result or raises the
 * call's failure. The endpoint is chosen once in the constructor from application settings.
 * RenewLease and ValidateEx also send a culture header through the LicenseCultureSoapHeaderValue
 * field, which the reply overwrites.
 */
namespace Elrora.Licensing.ExternalLicenseServer {
    using System;
    using System.Web.Services;
    using System.Web.Services.Protocols;
    using System.ComponentModel;
    using System.Xml.Serialization;
    
    
    /// <summary>
    /// The binding name and namespace here must agree with the namespaces in every
    /// SoapDocumentMethod attribute below. Those attributes name the request and response elements,
    /// so change them all together.
    /// </summary>
    [System.Web.Services.WebServiceBindingAttribute(Name="ELRORA|Licensing ServerSoap", Namespace="http://www.elrora.com/licensing/")]
    [System.ComponentModel.ToolboxItem(false)]
    [System.ComponentModel.DesignTimeVisible(false)]
    [System.ComponentModel.Browsable(false)]
    public class GBLicensingServer : System.Web.Services.Protocols.SoapHttpClientProtocol {
        
        /// <summary>
        /// This header is shared by every call whose SoapHeader attribute names this field. Because
        /// the direction is InOut, the current object is sent and the field is then replaced by the
        /// header the reply carries. Concurrent calls on one instance therefore read and write the
        /// same value.
        /// </summary>
        public LicenseCultureSoapHeader LicenseCultureSoapHeaderValue;
        
        public GBLicensingServer() {
            // A missing key gives null and falls back to the built-in default address. Any
            // non-null value is used unchanged as the endpoint, even if it is not a usable
            // address.
            string urlSetting = System.Configuration.ConfigurationManager.AppSettings["Elrora.Licensing.ExternalLicenseServer.Elrora.Licensing Server"];
            if ((urlSetting != null)) {
                this.Url = (urlSetting + "");
            }
            else {
                this.Url = "http://www.elrora.local/licensingserver.asmx";
            }
        }
        
        /// <summary>
        /// Attaches the culture header to this operation in both directions. Without it the field
        /// would be neither sent nor refreshed for RenewLease.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("LicenseCultureSoapHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/RenewLease", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RenewLease(string originalLicenseXml, string profileHash, string keys) {
            // Invoke finds this method's SOAP attributes by name and writes the three arguments in
            // this order as wrapped child elements. It returns an array whose first element is the
            // decoded return value, and the cast assumes that value is a string.
            object[] results = this.Invoke("RenewLease", new object[] {
                        originalLicenseXml,
                        profileHash,
                        keys});
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Starts the request without blocking. The callback runs when the reply arrives, and
        /// asyncState comes back through IAsyncResult.AsyncState.
        /// </summary>
        public System.IAsyncResult BeginRenewLease(string originalLicenseXml, string profileHash, string keys, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RenewLease", new object[] {
                        originalLicenseXml,
                        profileHash,
                        keys}, callback, asyncState);
        }
        
        /// <summary>
        /// Pass the IAsyncResult returned by BeginRenewLease. The call blocks until the reply is
        /// in, and a SOAP fault or transport error surfaces here rather than at Begin.
        /// </summary>
        public string EndRenewLease(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// No SoapHeader attribute is applied, so a trial-license request neither sends the culture
        /// header nor updates the field.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/GetTrialLicense", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string GetTrialLicense(string extra, string assemblyName, string profileHash) {
            // The argument order (extra, assemblyName, profileHash) sets the element order in the
            // request. Reordering this array without the parameters would send values under the
            // wrong names.
            object[] results = this.Invoke("GetTrialLicense", new object[] {
                        extra,
                        assemblyName,
                        profileHash});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginGetTrialLicense(string extra, string assemblyName, string profileHash, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("GetTrialLicense", new object[] {
                        extra,
                        assemblyName,
                        profileHash}, callback, asyncState);
        }
        
        public string EndGetTrialLicense(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// ValidateEx carries the culture header InOut, like RenewLease, so after this call the
        /// field holds whatever header the reply returned.
        /// </summary>
        [System.Web.Services.Protocols.SoapHeaderAttribute("LicenseCultureSoapHeaderValue", Direction=System.Web.Services.Protocols.SoapHeaderDirection.InOut)]
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/ValidateEx", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string ValidateEx(string licenseXml, string keys, string salt, string profileHash, string valuesXml) {
            // The five values are sent in parameter order. profileHash and valuesXml are what
            // distinguish this request from Validate.
            object[] results = this.Invoke("ValidateEx", new object[] {
                        licenseXml,
                        keys,
                        salt,
                        profileHash,
                        valuesXml});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginValidateEx(string licenseXml, string keys, string salt, string profileHash, string valuesXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("ValidateEx", new object[] {
                        licenseXml,
                        keys,
                        salt,
                        profileHash,
                        valuesXml}, callback, asyncState);
        }
        
        public string EndValidateEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        /// <summary>
        /// Validate sends only licenseXml, keys and salt, with no culture header.
        /// </summary>
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/Validate", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string Validate(string licenseXml, string keys, string salt) {
            object[] results = this.Invoke("Validate", new object[] {
                        licenseXml,
                        keys,
                        salt});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginValidate(string licenseXml, string keys, string salt, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Validate", new object[] {
                        licenseXml,
                        keys,
                        salt}, callback, asyncState);
        }
        
        public string EndValidate(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/RegisterEx", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public string RegisterEx(string licenseXml, string keys, string serialNumber, bool generateLicense, string valuesXml) {
            // generateLicense is a bool and is written as an XML boolean element. The other four
            // values are sent as strings in parameter order.
            object[] results = this.Invoke("RegisterEx", new object[] {
                        licenseXml,
                        keys,
                        serialNumber,
                        generateLicense,
                        valuesXml});
            return ((string)(results[0]));
        }
        
        public System.IAsyncResult BeginRegisterEx(string licenseXml, string keys, string serialNumber, bool generateLicense, string valuesXml, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("RegisterEx", new object[] {
                        licenseXml,
                        keys,
                        serialNumber,
                        generateLicense,
                        valuesXml}, callback, asyncState);
        }
        
        public string EndRegisterEx(System.IAsyncResult asyncResult) {
            object[] results = this.EndInvoke(asyncResult);
            return ((string)(results[0]));
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/Register", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Register(string licenseXml, string keys) {
            // Register returns nothing, so Invoke's result array is ignored. Success is shown only
            // by the absence of an exception.
            this.Invoke("Register", new object[] {
                        licenseXml,
                        keys});
        }
        
        public System.IAsyncResult BeginRegister(string licenseXml, string keys, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Register", new object[] {
                        licenseXml,
                        keys}, callback, asyncState);
        }
        
        /// <summary>
        /// EndRegister has no result but must still be called, since that is where a failed request
        /// raises its exception.
        /// </summary>
        public void EndRegister(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
        
        [System.Web.Services.Protocols.SoapDocumentMethodAttribute("http://www.elrora.com/licensing/Unregister", RequestNamespace="http://www.elrora.com/licensing/", ResponseNamespace="http://www.elrora.com/licensing/", Use=System.Web.Services.Description.SoapBindingUse.Literal, ParameterStyle=System.Web.Services.Protocols.SoapParameterStyle.Wrapped)]
        public void Unregister(string licenseXml, string keys) {
            // Unregister takes the same two values as Register. Like Register, it reports failure
            // only through an exception.
            this.Invoke("Unregister", new object[] {
                        licenseXml,
                        keys});
        }
        
        public System.IAsyncResult BeginUnregister(string licenseXml, string keys, System.AsyncCallback callback, object asyncState) {
            return this.BeginInvoke("Unregister", new object[] {
                        licenseXml,
                        keys}, callback, asyncState);
        }
        
        /// <summary>
        /// Completes BeginUnregister. It blocks until the reply arrives and raises any fault from
        /// the request.
        /// </summary>
        public void EndUnregister(System.IAsyncResult asyncResult) {
            this.EndInvoke(asyncResult);
        }
    }
    
    /// <summary>
    /// These attributes place the header element in the same namespace as the operations.
    /// IsNullable=false means a null header is not written as a nil element.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://www.elrora.com/licensing/")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://www.elrora.com/licensing/", IsNullable=false)]
    public class LicenseCultureSoapHeader : System.Web.Services.Protocols.SoapHeader {
        
        /// <summary>
        /// Serialized as a child element of the header. It is filled from the reply whenever the
        /// server returns the header on an InOut call.
        /// </summary>
        public string CultureName;
    }
}
