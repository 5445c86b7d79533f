// Stand-in for the vendor's SOAP web service (WebService.asmx) that dalveRa.exe, dalveRa.Core and
// Import.exe call: a WCF ServiceHost with BasicHttpBinding on loopback.
//     mono WebServiceStub.exe 127.0.0.1:8731 DATAFILE
// serves http://127.0.0.1:8731/WebService.asmx from the data file (format in Store.cs) until it
// is killed.
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Description;
using System.ServiceModel.Dispatcher;
using System.Threading;

namespace WebServiceStub
{
    public static class Program
    {
        public static int Main(string[] args)
        {
            if (args.Length != 2 || !args[0].StartsWith("127.0.0.1:"))
            {
                Console.Error.WriteLine("usage: WebServiceStub.exe 127.0.0.1:PORT DATAFILE");
                return 2;
            }

            var store = new Store(args[1]);
            var address = new Uri("http://" + args[0] + "/WebService.asmx");
            var binding = new BasicHttpBinding();
            binding.HostNameComparisonMode = HostNameComparisonMode.Exact;
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            var host = new ServiceHost(new WebService(store));
            var endpoint = host.AddServiceEndpoint(typeof(IWebServiceSoap), binding, address);
            endpoint.Behaviors.Add(new PlainFaults());
            host.Open();
            Console.WriteLine("WebServiceStub listening on " + address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }

    /// <summary>
    /// Mono's WCF puts a mustUnderstand Action header on SOAP 1.1 faults, which ASMX clients
    /// (SoapHttpClientProtocol) refuse; the fault goes out without headers, as an ASMX service sends it.
    /// </summary>
    public class PlainFaults : IEndpointBehavior, IDispatchMessageInspector
    {
        public void AddBindingParameters(ServiceEndpoint endpoint, BindingParameterCollection bindingParameters)
        {
        }

        public void ApplyClientBehavior(ServiceEndpoint endpoint, ClientRuntime clientRuntime)
        {
        }

        public void ApplyDispatchBehavior(ServiceEndpoint endpoint, EndpointDispatcher endpointDispatcher)
        {
            endpointDispatcher.DispatchRuntime.MessageInspectors.Add(this);
        }

        public void Validate(ServiceEndpoint endpoint)
        {
        }

        public object AfterReceiveRequest(ref Message request, IClientChannel channel, InstanceContext instanceContext)
        {
            return null;
        }

        public void BeforeSendReply(ref Message reply, object correlationState)
        {
            if (reply != null && reply.IsFault)
            {
                reply.Headers.Clear();
            }
            if (reply != null)
            {
                // Mono's listener drops a kept-alive connection after 15 s idle, while clients
                // keep it for up to 100 s and may send their next call on it; each reply therefore
                // closes its connection.
                var http = new HttpResponseMessageProperty();
                http.Headers[System.Net.HttpResponseHeader.Connection] = "close";
                reply.Properties[HttpResponseMessageProperty.Name] = http;
            }
        }
    }
}
