// Stand-in for the application server, which is another program that cannot be had here. It is
// not that server: it only hosts the project's contract so that the library can run.
using System;
using System.ServiceModel;
using System.Threading;
using KNmAntceBD.ServiceReference;

namespace KNmAntceServer
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            ServiceHost host = Open(args.Length > 0 ? int.Parse(args[0]) : 8090);
            Console.WriteLine(host.Description.Endpoints[0].Address);
            Thread.Sleep(Timeout.Infinite);
        }

        /// <summary>
        /// Opens the service at the address and binding that KactusDiscovery.ServiceWrapper builds.
        /// </summary>
        public static ServiceHost Open(int port)
        {
            ServiceHost host = new ServiceHost(typeof(StandInService));
            host.AddServiceEndpoint(typeof(IKNmAntceWCF), new NetTcpBinding(SecurityMode.None),
                "net.tcp://localhost:" + port + "/IKNmAntceWCF");
            host.Description.Behaviors.Find<ServiceBehaviorAttribute>().IncludeExceptionDetailInFaults = true;
            host.Open();
            return host;
        }
    }
}
