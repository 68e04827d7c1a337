/*
 * Integration tests for a duplex messenger service. The first test runs the host and two client
 * executables under mono and queues their standard output line by line. It checks the host banner
 * and endpoint, then checks that each client and the host log messages from one another. Finally
 * it sends Enter to each process and expects it to exit, host first. The second test hosts the
 * service in-process on port 8001, apart from the executables' 8000, and checks that both calls
 * reach the caller's callback.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.ServiceModel;
using System.ServiceModel.Channels;
using MessengerContracts;
using Xunit;

namespace MessengerTests
{
    public class MessengerTests
    {
        /// <summary>
        /// Each non-null output line is queued from the process's event thread, so the test reads
        /// lines in order with a timeout instead of blocking on the stream; a null line marks the
        /// end of output and is skipped.
        /// </summary>
        static Process Start(string command, BlockingCollection<string> lines)
        {
            var process = Process.Start(new ProcessStartInfo("mono", command)
            {
                WorkingDirectory = AppDomain.CurrentDomain.BaseDirectory,
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            });
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lines.Add(e.Data); };
            process.BeginOutputReadLine();
            return process;
        }

        static string Next(BlockingCollection<string> lines)
        {
            string line;
            // After 20 seconds without output, the test fails with "no more output" instead of
            // hanging.
            Assert.True(lines.TryTake(out line, TimeSpan.FromSeconds(20)), "no more output");
            return line;
        }

        static void WaitFor(BlockingCollection<string> lines, string text)
        {
            // Discards lines until one contains the text, failing through Next if it never
            // arrives.
            while (!Next(lines).Contains(text)) { }
        }

        [Fact]
        public void HostServesTwoClientsAndEndsOnEnter()
        {
            var processes = new List<Process>();
            var outputs = new List<BlockingCollection<string>>();
            try
            {
                var host = new BlockingCollection<string>();
                outputs.Add(host);
                processes.Add(Start("HostingApplication.exe", host));
                Assert.Equal("Service is hosted, has the following endpoints, Hit <ENTER> to terminate", Next(host));
                Assert.Equal("net.tcp://localhost:8000/Messenger/", Next(host));
                // Each client gets its number on the command line; waiting on both outputs shows
                // traffic went both ways before the next client starts.
                foreach (var number in new[] { "1", "2" })
                {
                    var client = new BlockingCollection<string>();
                    outputs.Add(client);
                    processes.Add(Start("ClientApplication.exe " + number, client));
                    WaitFor(client, "of instance number Server Singleton,");
                    WaitFor(host, "of instance number " + number + ",");
                }
                // Index 0 is the host, so it is ended before either client.
                for (int i = 0; i < processes.Count; i++)
                {
                    // the host is gone: each client prints the failed push and goes on
                    if (i > 0) while (Next(outputs[i]).Contains("Server Singleton")) { }
                    processes[i].StandardInput.WriteLine();
                    // A process still alive after ten seconds fails the test, and the finally
                    // block kills it.
                    Assert.True(processes[i].WaitForExit(10000), "still running after Enter");
                }
            }
            finally
            {
                foreach (var process in processes)
                    if (!process.HasExited) process.Kill();
            }
        }

        /// <summary>
        /// With no synchronization context, callbacks can arrive on any thread while the test
        /// thread is blocked inside a proxy call.
        /// </summary>
        [CallbackBehavior(UseSynchronizationContext = false)]
        class Callback : IMessengerCallback
        {
            public readonly BlockingCollection<MessengerMessage> Pulled = new BlockingCollection<MessengerMessage>();
            public void PullMessage(MessengerMessage message) { Pulled.Add(message); }
            public void WriteOnServer() { }
        }

        [Fact]
        public void PushMessageAndWriteOnClientCallTheCallerBack()
        {
            var binding = new CustomBinding(new TextMessageEncodingBindingElement(), new TcpTransportBindingElement());
            var address = "net.tcp://localhost:8001/Messenger/";
            using (var host = new ServiceHost(typeof(MessengerImpl.Messenger), new Uri(address)))
            {
                host.AddServiceEndpoint(typeof(IMessenger), binding, "");
                host.Open();
                var callback = new Callback();
                // The InstanceContext carries the callback, so the service calls PullMessage back
                // on this client over the same channel.
                var proxy = DuplexChannelFactory<IMessenger>.CreateChannel(new InstanceContext(callback), binding, new EndpointAddress(address));
                var message = new MessengerMessage { ProcessName = "tests", InstanceNumber = "4", ThreadId = 42 };
                MessengerMessage pulled;

                Assert.Equal(message.Text.Length, proxy.PushMessage(message));
                Assert.True(callback.Pulled.TryTake(out pulled, 10000));
                // A pushed message returns stamped with "Server Singleton", while WriteOnClient
                // returns the caller's text.
                Assert.Equal("Server Singleton", pulled.InstanceNumber);

                Assert.Equal(message.Text.Length, proxy.WriteOnClient(message));
                Assert.True(callback.Pulled.TryTake(out pulled, 10000));
                Assert.Equal(message.Text, pulled.Text);
                ((IClientChannel)proxy).Abort();
            }
        }
    }
}
