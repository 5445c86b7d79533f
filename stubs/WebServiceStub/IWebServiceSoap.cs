// Stand-in for the vendor's SOAP web service (WebService.asmx): the contract it answers, that is
// the operations that the project's clients call and no others. The generated WebServiceSoapClient
// (dalveRa.Core's and Import's ServiceReference1) calls ExecuteQuery_IsValidDomain, GetBranches, ExecuteQuery,
// GetMaxAttendanceDateByDeviceIp, GetMagicplusMaximumDateCompanyWise and
// GetMagicplusMaximumDateBranchWiseWise; the dalveRa.Core.Webservice.WebService proxy calls
// CheckServerStatus, ExecuteQuery, GetMaxAttendanceDateByDeviceIpNew, GetConnectionString, Login,
// GetCompanyDetail, GetIpAddress and GetActivationCode. Document/literal, namespace
// http://tempuri.org/, SOAP action http://tempuri.org/<operation>, parameter names as the clients
// send them.
using System.Data;
using System.ServiceModel;

namespace WebServiceStub
{
    [ServiceContract(Namespace = "http://tempuri.org/", Name = "WebServiceSoap")]
    public interface IWebServiceSoap
    {
        [OperationContract(Action = "http://tempuri.org/ExecuteQuery_IsValidDomain")]
        [XmlSerializerFormat(SupportFaults = true)]
        string ExecuteQuery_IsValidDomain(string validationcode, string url);

        [OperationContract(Action = "http://tempuri.org/GetBranches")]
        [XmlSerializerFormat(SupportFaults = true)]
        DataTable GetBranches(string url);

        [OperationContract(Action = "http://tempuri.org/ExecuteQuery")]
        [XmlSerializerFormat(SupportFaults = true)]
        bool ExecuteQuery(string validationcode, string url, string sql);

        [OperationContract(Action = "http://tempuri.org/GetMaxAttendanceDateByDeviceIp")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetMaxAttendanceDateByDeviceIp(string url, string IpAddress);

        [OperationContract(Action = "http://tempuri.org/GetMagicplusMaximumDateCompanyWise")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetMagicplusMaximumDateCompanyWise(string url);

        [OperationContract(Action = "http://tempuri.org/GetMagicplusMaximumDateBranchWiseWise")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetMagicplusMaximumDateBranchWiseWise(string url, int BranchId);

        [OperationContract(Action = "http://tempuri.org/CheckServerStatus")]
        [XmlSerializerFormat(SupportFaults = true)]
        string CheckServerStatus();

        [OperationContract(Action = "http://tempuri.org/GetMaxAttendanceDateByDeviceIpNew")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetMaxAttendanceDateByDeviceIpNew(string url, string ip);

        [OperationContract(Action = "http://tempuri.org/GetConnectionString")]
        [XmlSerializerFormat(SupportFaults = true)]
        string[] GetConnectionString(string domain);

        [OperationContract(Action = "http://tempuri.org/Login")]
        [XmlSerializerFormat(SupportFaults = true)]
        string Login(string conn, string user, string pass);

        [OperationContract(Action = "http://tempuri.org/GetCompanyDetail")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetCompanyDetail(string conn);

        [OperationContract(Action = "http://tempuri.org/GetIpAddress")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetIpAddress(string domain);

        [OperationContract(Action = "http://tempuri.org/GetActivationCode")]
        [XmlSerializerFormat(SupportFaults = true)]
        string GetActivationCode(string domain);
    }
}
