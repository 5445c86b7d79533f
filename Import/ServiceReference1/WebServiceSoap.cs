namespace Import.ServiceReference1 {
    
    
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
}
