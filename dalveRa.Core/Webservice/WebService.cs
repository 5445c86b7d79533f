using System.Configuration;
using System.Web.Services;
using System.Web.Services.Description;
using System.Web.Services.Protocols;

namespace dalveRa.Core.Webservice
{
    /// <summary>
    /// SOAP client proxy (document/literal, namespace http://tempuri.org/) for the vendor's web
    /// service, with the operations that Service and AttendanceImporter call. The address is the
    /// appSettings key WEBSERVICE_URL of the running program.
    /// </summary>
    [WebServiceBinding(Name = "WebServiceSoap", Namespace = "http://tempuri.org/")]
    public class WebService : SoapHttpClientProtocol
    {
        public WebService()
        {
            this.Url = ConfigurationManager.AppSettings["WEBSERVICE_URL"];
        }

        /// <summary>
        /// "true" when the service is up.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/CheckServerStatus", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string CheckServerStatus()
        {
            object[] results = this.Invoke("CheckServerStatus", new object[0]);
            return (string)results[0];
        }

        /// <summary>
        /// Runs the batch against the database of the domain given as url.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/ExecuteQuery", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public bool ExecuteQuery(string validationcode, string url, string sql)
        {
            object[] results = this.Invoke("ExecuteQuery", new object[] { validationcode, url, sql });
            return (bool)results[0];
        }

        /// <summary>
        /// Latest attendance date of the device in the domain given as url, "yyyy/MM/dd HH:mm:ss",
        /// or empty when it has none.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetMaxAttendanceDateByDeviceIpNew", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetMaxAttendanceDateByDeviceIpNew(string url, string ip)
        {
            object[] results = this.Invoke("GetMaxAttendanceDateByDeviceIpNew", new object[] { url, ip });
            return (string)results[0];
        }

        /// <summary>
        /// Computer name, database, user id, password and "Online" (or another status) of the
        /// domain; empty for an unknown domain.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetConnectionString", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string[] GetConnectionString(string domain)
        {
            object[] results = this.Invoke("GetConnectionString", new object[] { domain });
            return (string[])results[0];
        }

        /// <summary>
        /// The user's name when user and password are right for the domain whose connection is
        /// given, otherwise empty.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/Login", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string Login(string conn, string user, string pass)
        {
            object[] results = this.Invoke("Login", new object[] { conn, user, pass });
            return (string)results[0];
        }

        /// <summary>
        /// The company name of the domain whose connection is given, otherwise empty.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetCompanyDetail", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetCompanyDetail(string conn)
        {
            object[] results = this.Invoke("GetCompanyDetail", new object[] { conn });
            return (string)results[0];
        }

        /// <summary>
        /// The domain's devices as a JSON array of DeviceIpAddress.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetIpAddress", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetIpAddress(string domain)
        {
            object[] results = this.Invoke("GetIpAddress", new object[] { domain });
            return (string)results[0];
        }

        /// <summary>
        /// The licence code of the domain.
        /// </summary>
        [SoapDocumentMethod("http://tempuri.org/GetActivationCode", RequestNamespace = "http://tempuri.org/", ResponseNamespace = "http://tempuri.org/", Use = SoapBindingUse.Literal, ParameterStyle = SoapParameterStyle.Wrapped)]
        public string GetActivationCode(string domain)
        {
            object[] results = this.Invoke("GetActivationCode", new object[] { domain });
            return (string)results[0];
        }
    }
}
