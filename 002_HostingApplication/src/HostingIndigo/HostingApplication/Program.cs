/*
 * Hosts the Messenger service over TCP on localhost port 8000 in a console process, prints its
 * endpoint addresses, and keeps it open until Enter is pressed.
 */
using System;
using System.Linq;
using System.ServiceModel;

namespace HostingApplication
{
    class Program
    {
        static void Main(string[] args)
        {
            var uri1 = "net.tcp://localhost:8000/Messenger/";

            // Disposing the host at the end of the using block closes it, so calls are accepted
            // only while Main waits on ReadLine.
            using (ServiceHost svc = new ServiceHost(typeof(MessengerImpl.Messenger), new Uri(uri1)))
            {
                svc.Open();
                Console.WriteLine("Service is hosted, has the following endpoints, Hit <ENTER> to terminate");
                svc.Description.Endpoints.ToList()
                    .ForEach(x => Console.WriteLine(x.Address));
                Console.ReadLine();
            }
        }
    }
}
