using System;
using MessengerContracts;

namespace ClientApplication
{
    /// <summary>
    /// A sample application for the client. Consider this as a messenger client. Two client applications cannot connect to each other directly. Both can connect only to the server.
    /// </summary>
    class Program
    {
        //A callback for pull call 
        delegate void PullCallback(MessengerMessage msg);

        static void Main(string[] args)
        {
            // An argument is required; without one, args[0] throws before anything connects.
            MessengerCallBack cb = new MessengerCallBack(args[0]);
            cb.PullMessage(new MessengerMessage() { ProcessName = System.Threading.Thread.CurrentThread.ManagedThreadId.ToString(), InstanceNumber = args[0] });
           
	    // Blocking keeps the process alive while the timer pushes and callbacks arrive.
	    Console.ReadLine();
        }
    }
}
