namespace dalveRa.Core.ServiceReference1 {
    using System;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(ConfigurationName="ServiceReference1.WebServiceSoap")]
    public interface WebServiceSoap {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LoadCountryName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] LoadCountryName(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LoadZoneName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] LoadZoneName(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LoadDistrictName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] LoadDistrictName(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LoadTCountryName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] LoadTCountryName(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LoadTZoneName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] LoadTZoneName(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/LoadTDistrictName", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] LoadTDistrictName(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/InsertIntoTblMagic1", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string InsertIntoTblMagic1(string ReordID, int EmployeeEnrollNumber, int CommNumber, int CommMode, string SignInDate, string SignInTime, int updateStatus);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/InsertIntoTblMagic", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string InsertIntoTblMagic(string url);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetEmployeeInfo", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string[] GetEmployeeInfo(string prefixText);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMaxSignInDate", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMaxSignInDate();
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExecuteQuery", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool ExecuteQuery(string validationcode, string url, string sql);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetUrlByActivationCode", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetUrlByActivationCode(string ActivationCode);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetBranches", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        System.Data.DataTable GetBranches(string url);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMagicplusMaximumDateCompanyWise", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMagicplusMaximumDateCompanyWise(string url);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMagicplusMaximumDateBranchWiseWise", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMagicplusMaximumDateBranchWiseWise(string url, int BranchId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/GetMaxAttendanceDateByDeviceIp", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string GetMaxAttendanceDateByDeviceIp(string url, string IpAddress);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IsOk", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool IsOk(string connectionString, string dbProvider);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/isRecordAvailable_magicplus", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        bool isRecordAvailable_magicplus(string connectionString, string sqlCheckCommand);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/Insert_magicplus_E50", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int Insert_magicplus_E50(string connectionString, string sql);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExecuteQuery_New", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        int ExecuteQuery_New(string validationcode, string url, string sql);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/IsValidUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string IsValidUser(string ConnectionString, string sql, string userName, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExecuteQuery_IsValidUser", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string ExecuteQuery_IsValidUser(string validationcode, string url, string sql, string Username, string password);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://tempuri.org/ExecuteQuery_IsValidDomain", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        string ExecuteQuery_IsValidDomain(string validationcode, string url);
    }
    
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public class WebServiceSoapClient : System.ServiceModel.ClientBase<dalveRa.Core.ServiceReference1.WebServiceSoap>, dalveRa.Core.ServiceReference1.WebServiceSoap {
        
        public WebServiceSoapClient() {
        }
        
        public WebServiceSoapClient(string endpointConfigurationName) : 
                base(endpointConfigurationName) {
        }
        
        public WebServiceSoapClient(string endpointConfigurationName, string remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebServiceSoapClient(string endpointConfigurationName, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(endpointConfigurationName, remoteAddress) {
        }
        
        public WebServiceSoapClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) : 
                base(binding, remoteAddress) {
        }
        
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

        public bool IsOk(string connectionString, string dbProvider) {
            return base.Channel.IsOk(connectionString, dbProvider);
        }

        public bool isRecordAvailable_magicplus(string connectionString, string sqlCheckCommand) {
            return base.Channel.isRecordAvailable_magicplus(connectionString, sqlCheckCommand);
        }

        public int Insert_magicplus_E50(string connectionString, string sql) {
            return base.Channel.Insert_magicplus_E50(connectionString, sql);
        }

        public int ExecuteQuery_New(string validationcode, string url, string sql) {
            return base.Channel.ExecuteQuery_New(validationcode, url, sql);
        }
        
        public string IsValidUser(string ConnectionString, string sql, string userName, string password) {
            return base.Channel.IsValidUser(ConnectionString, sql, userName, password);
        }
        
        public string ExecuteQuery_IsValidUser(string validationcode, string url, string sql, string Username, string password) {
            return base.Channel.ExecuteQuery_IsValidUser(validationcode, url, sql, Username, password);
        }
        
        public string ExecuteQuery_IsValidDomain(string validationcode, string url) {
            return base.Channel.ExecuteQuery_IsValidDomain(validationcode, url);
        }
    }
}
