// Stand-in for the vendor's SOAP web service (WebService.asmx) that dalveRa.exe, dalveRa.Core and
// Import.exe call: a WCF ServiceHost with BasicHttpBinding on loopback.
//     mono WebServiceStub.exe 127.0.0.1:8731 DATAFILE
// serves http://127.0.0.1:8731/WebService.asmx from the data file (format in Store.cs) until it
// is killed.
using System;
using System.ServiceModel;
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
            binding.MaxReceivedMessageSize = int.MaxValue;
            binding.ReaderQuotas.MaxStringContentLength = int.MaxValue;

            var host = new ServiceHost(new WebService(store));
            host.AddServiceEndpoint(typeof(IWebServiceSoap), binding, address);
            host.Open();
            Console.WriteLine("WebServiceStub listening on " + address);
            Thread.Sleep(Timeout.Infinite);
            return 0;
        }
    }
}
