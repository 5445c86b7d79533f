// Stand-in for the vendor's licence server (LICENSE_SERVER) that dalveRa.exe calls through
// RestAPI: the token request (api/Token), api/License/Activate and api/Device/Register. It refuses
// every request with 403 Forbidden and the JSON body {"Message":"..."}; it never issues a token or
// a licence.
//     mono LicenseServerStub.exe 127.0.0.1:8732
// serves http://127.0.0.1:8732/ until it is killed.
using System;
using System.IO;
using System.Net;
using System.Text;

namespace LicenseServerStub
{
    public static class Program
    {
        public const string Refusal = "{\"Message\":\"The license server refused the request.\"}";

        public static int Main(string[] args)
        {
            if (args.Length != 1 || !args[0].StartsWith("127.0.0.1:"))
            {
                Console.Error.WriteLine("usage: LicenseServerStub.exe 127.0.0.1:PORT");
                return 2;
            }

            var listener = new HttpListener();
            listener.Prefixes.Add("http://" + args[0] + "/");
            listener.Start();
            Console.WriteLine("LicenseServerStub listening on http://" + args[0] + "/");

            while (true)
            {
                var context = listener.GetContext();
                try
                {
                    using (var reader = new StreamReader(context.Request.InputStream))
                    {
                        reader.ReadToEnd();
                    }
                    Console.WriteLine(context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " -> 403");

                    var body = Encoding.UTF8.GetBytes(Refusal);
                    context.Response.StatusCode = 403;
                    context.Response.ContentType = "application/json; charset=utf-8";
                    context.Response.ContentLength64 = body.Length;
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
                catch (Exception ex)
                {
                    Console.Error.WriteLine(ex.Message);
                    context.Response.Abort();
                }
            }
        }
    }
}
