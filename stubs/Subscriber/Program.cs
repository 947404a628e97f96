// A stand-in for a subscriber's endpoint, the event sink: another program, which can't be had here.
// It prints each SOAP envelope it receives, one per line, as it arrived, and answers 202 Accepted
// with an empty body, as a WS-Eventing sink does.
using System;
using System.IO;
using System.Net;

namespace MinoTia.EVS.Stubs
{
    public static class Subscriber
    {
        /// <summary>
        /// Listens on the address given as the argument, or on the default one, until stopped.
        /// </summary>
        public static void Main(string[] args)
        {
            string address = args.Length > 0 ? args[0] : "http://127.0.0.1:8731/subscriber/";
            HttpListener listener = new HttpListener();

            listener.Prefixes.Add(address);
            listener.Start();
            Console.Error.WriteLine("Listening on " + address);

            while (true)
            {
                HttpListenerContext context = listener.GetContext();

                using (StreamReader reader = new StreamReader(context.Request.InputStream))
                {
                    Console.WriteLine(reader.ReadToEnd());
                }

                context.Response.StatusCode = (int)HttpStatusCode.Accepted;
                context.Response.Close();
            }
        }
    }
}
