/*
 * A typed SOAP client built on WCF. Each method passes its arguments unchanged through
 * ClientBase's Channel to the matching WebServiceSoap operation and returns the service's reply as
 * is. The class keeps no state of its own beyond what ClientBase holds. Which endpoint and binding
 * are used depends only on the constructor chosen. The import form creates a new client with the
 * parameterless constructor for each batch of SQL text it sends.
 */
#pragma warning disable 1591

namespace Import.ServiceReference1 {
    
    
    [global::System.Diagnostics.DebuggerStepThroughAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WebServiceSoapClient : System.ServiceModel.ClientBase<Import.ServiceReference1.WebServiceSoap>, Import.ServiceReference1.WebServiceSoap {
        
        /// <summary>
        /// Binding and address come from the application configuration's endpoint for the
        /// WebServiceSoap contract; ClientBase throws if the configuration has no usable endpoint
        /// for it.
        /// </summary>
        public WebServiceSoapClient() {
        }
        
        /// <summary>
        /// Selects one named endpoint element from configuration, for when several are configured
        /// for the same contract.
        /// </summary>
        public WebServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        /// <summary>
        /// Uses the named endpoint's binding from configuration but replaces its address with
        /// remoteAddress, parsed from text.
        /// </summary>
        public WebServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Same as the string overload, but the address is already an EndpointAddress object.
        /// </summary>
        public WebServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        /// <summary>
        /// Needs no configuration at all: both binding and address are supplied in code.
        /// </summary>
        public WebServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
        /// <summary>
        /// The six Load... lookups all take the typed prefix and return whatever string array the
        /// service sends back; no filtering happens on this side.
        /// </summary>
        public string[] LoadCountryName(string prefixText) {
            return base.Channel.LoadCountryName(prefixText);
        }
        
        public string[] LoadZoneName(string prefixText) {
            return base.Channel.LoadZoneName(prefixText);
        }
        
        public string[] LoadDistrictName(string prefixText) {
            return base.Channel.LoadDistrictName(prefixText);
        }
        
        public string[] LoadTCountryName(string prefixText) {
            return base.Channel.LoadTCountryName(prefixText);
        }
        
        public string[] LoadTZoneName(string prefixText) {
            return base.Channel.LoadTZoneName(prefixText);
        }
        
        public string[] LoadTDistrictName(string prefixText) {
            return base.Channel.LoadTDistrictName(prefixText);
        }
        
        /// <summary>
        /// All seven values are forwarded in the order given, so callers must match the service's
        /// parameter order exactly.
        /// </summary>
        public string InsertIntoTblMagic1(string ReordID, int EmployeeEnrollNumber, int CommNumber, int CommMode, string SignInDate, string SignInTime, int updateStatus) {
            return base.Channel.InsertIntoTblMagic1(ReordID, EmployeeEnrollNumber, CommNumber, CommMode, SignInDate, SignInTime, updateStatus);
        }
        
        public string InsertIntoTblMagic(string url) {
            return base.Channel.InsertIntoTblMagic(url);
        }
        
        public string[] GetEmployeeInfo(string prefixText) {
            return base.Channel.GetEmployeeInfo(prefixText);
        }
        
        public string GetMaxSignInDate() {
            return base.Channel.GetMaxSignInDate();
        }
        
        /// <summary>
        /// The import form sends whole batches of generated statements here along with the
        /// decrypted domain; it turns a false reply into an exception, which ends that batch's
        /// retry loop.
        /// </summary>
        public bool ExecuteQuery(string validationcode, string url, string sql) {
            return base.Channel.ExecuteQuery(validationcode, url, sql);
        }
        
        public string GetUrlByActivationCode(string ActivationCode) {
            return base.Channel.GetUrlByActivationCode(ActivationCode);
        }
        
        public System.Data.DataTable GetBranches(string url) {
            return base.Channel.GetBranches(url);
        }
        
        public string GetMagicplusMaximumDateCompanyWise(string url) {
            return base.Channel.GetMagicplusMaximumDateCompanyWise(url);
        }
        
        public string GetMagicplusMaximumDateBranchWiseWise(string url, int BranchId) {
            return base.Channel.GetMagicplusMaximumDateBranchWiseWise(url, BranchId);
        }
        
        public string GetMaxAttendanceDateByDeviceIp(string url, string IpAddress) {
            return base.Channel.GetMaxAttendanceDateByDeviceIp(url, IpAddress);
        }
        
        /// <summary>
        /// Unlike the url-based calls, these three pass a raw connection string and SQL text to the
        /// service.
        /// </summary>
        public bool IsOk(string connectionString, string dbProvider) {
            return base.Channel.IsOk(connectionString, dbProvider);
        }
        
        public bool isRecordAvailable_magicplus(string connectionString, string sqlCheckCommand) {
            return base.Channel.isRecordAvailable_magicplus(connectionString, sqlCheckCommand);
        }
        
        public int Insert_magicplus_E50(string connectionString, string sql) {
            return base.Channel.Insert_magicplus_E50(connectionString, sql);
        }
        
        public string IsValidUser(string ConnectionString, string sql, string userName, string password) {
            return base.Channel.IsValidUser(ConnectionString, sql, userName, password);
        }
        
        /// <summary>
        /// Both validation calls return the service's answer as text rather than a bool, so callers
        /// must interpret it themselves.
        /// </summary>
        public string ExecuteQuery_IsValidUser(string validationcode, string url, string sql, string Username, string password) {
            return base.Channel.ExecuteQuery_IsValidUser(validationcode, url, sql, Username, password);
        }
        
        public string ExecuteQuery_IsValidDomain(string validationcode, string url) {
            return base.Channel.ExecuteQuery_IsValidDomain(validationcode, url);
        }
    }
}
#pragma warning restore 1591
