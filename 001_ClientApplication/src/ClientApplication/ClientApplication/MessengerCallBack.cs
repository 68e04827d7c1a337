///Global namespace
using System;

//Contracts namespace
using MessengerContracts;

//Service model namespace
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace ClientApplication
{
    /// <summary>
    /// This callback class is implemented in the client application for receiving pulled messages
    /// </summary>
    [CallbackBehavior(ConcurrencyMode = ConcurrencyMode.Reentrant, UseSynchronizationContext = false)]
    public class MessengerCallBack:IMessengerCallback
    {
        IMessenger _proxy = null;
        System.Threading.Timer _timer = null; //pushing messages every three seconds
        string _instanceNumber;

        public MessengerCallBack(string clientNumber)
        {
            // Wraps this object so that the service's callbacks land in PullMessage.
            InstanceContext context = new InstanceContext(this);
            // "DualChannel" names the endpoint configuration the channel is built from.
            _proxy = DuplexChannelFactory<IMessenger>.CreateChannel(context, "DualChannel");
            // First push after one second, then every three seconds on a thread-pool thread.
            // Errors are printed rather than rethrown, so one failed push doesn't end the timer's
            // work.
            _timer = new System.Threading.Timer((x) => { try { WriteOnServer(); } catch (Exception e) when (!(e is System.Threading.ThreadAbortException)) { Console.WriteLine(e.Message); } }, null, 1000, 3000);
            _instanceNumber = clientNumber;
        }

        public void WriteOnServer()
        {
            System.IO.FileInfo f = new System.IO.FileInfo(System.Diagnostics.Process.GetCurrentProcess().MainModule.FileName);

            _proxy.PushMessage(new MessengerMessage() { ProcessName = f.Name, InstanceNumber = _instanceNumber, ThreadId = System.Threading.Thread.CurrentThread.ManagedThreadId });
        }

        /// <summary>
        /// This function will be overriten in client application'
        /// </summary>
        /// <param name="message"></param>
        public void PullMessage(MessengerMessage message)
        {
            // Restore the previous colour so later console output isn't green.
            ConsoleColor originalColor = Console.ForegroundColor;
            Console.ForegroundColor = ConsoleColor.Green;
            Console.WriteLine( message.Text);
            Console.ForegroundColor = originalColor;
        }
    }
}
