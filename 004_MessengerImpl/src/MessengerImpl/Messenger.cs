using MessengerContracts;
using System;
using System.ServiceModel;
using System.Diagnostics;
using System.Threading;
using System.IO;

namespace MessengerImpl {

	// Type of instancing:
	// InstanceContextMode.PerSession - an instance per client session
	// InstanceContextMode.Single - Instance per Service appdomain - Singleton Instance
	// InstanceContextMode.PerCall - a new instance for each method call
	// ConcurrencyMode.Single - multiple threads are not called in the context at the same time
	// ConcurrencyMode.Multiple - multiple threads are called in the context at the same time,
	//                            which should be protected by explicit synchronization primitives like lock

	[ServiceBehavior(InstanceContextMode = InstanceContextMode.PerSession, ConcurrencyMode = ConcurrencyMode.Single, AddressFilterMode = AddressFilterMode.Any)]
	public class Messenger : IMessenger {

		/// <summary>
		/// Static so every per-session instance shares one lock; ConcurrencyMode.Single only
		/// serializes calls within one instance, so without this, concurrent sessions could swap
		/// colors mid-write.
		/// </summary>
		private static object _synchObject = new object();
		private IMessengerCallback Callback {
			get {
				// Valid only while an operation is executing, since it reads the current call's
				// context.
				return OperationContext.Current.GetCallbackChannel<IMessengerCallback>();
			}
		}

		[OperationBehavior]
		public int PushMessage(MessengerMessage message) {
			lock (_synchObject) {
				var originalColor = Console.ForegroundColor;
				// Only "1", "2" and "3" get their own color; any other value prints white.
				switch (message.InstanceNumber) {
					case "1": Console.ForegroundColor = ConsoleColor.Red; break;
					case "2": Console.ForegroundColor = ConsoleColor.Blue; break;
					case "3": Console.ForegroundColor = ConsoleColor.Yellow; break;
					default: Console.ForegroundColor = ConsoleColor.White; break;
				}
				Console.WriteLine(message.Text);
				// Restored inside the lock so the next writer starts from the original color.
				Console.ForegroundColor = originalColor;
			}

			var fi = new FileInfo(Process.GetCurrentProcess().MainModule.FileName);
			var m = new MessengerMessage();
			m.ProcessName = fi.Name;
			m.InstanceNumber = "Server Singleton";
			m.ThreadId = Thread.CurrentThread.ManagedThreadId;
			this.WriteOnClient(m);

			// A null Text throws here.
			return message.Text.Length;
		}

		[OperationBehavior]
		public int WriteOnClient(MessengerMessage message) {
			this.Callback.PullMessage(message);
			return message.Text.Length;
		}
	}

}
