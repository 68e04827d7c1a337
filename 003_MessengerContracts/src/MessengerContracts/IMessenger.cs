/*
 * Duplex WCF contract: clients call PushMessage or WriteOnClient over a session and wait for an
 * int reply, while the service calls back into the client through IMessengerCallback.
 */
using System;
using System.ServiceModel;

namespace MessengerContracts
{
    /// <summary>
    /// SessionMode.Required makes opening fail on bindings without sessions, which the callback
    /// channel depends on.
    /// </summary>
    [ServiceContract(Name="IMessenger",Namespace="http://messenger.example/messenger", SessionMode = SessionMode.Required,  CallbackContract = typeof(IMessengerCallback))]
    public interface IMessenger
    {
        [OperationContract(Action = "http://messenger.example/messenger/pushMessage", IsOneWay = false)]
        int PushMessage(MessengerMessage message);

        [OperationContract(Action = "http://messenger.example/messenger/writeOnClient", IsOneWay = false)]
        int WriteOnClient(MessengerMessage message);

    }

    public interface IMessengerCallback
    {
        /// <summary>
        /// One-way, so the service does not wait for the client to handle the call.
        /// </summary>
        [OperationContract(IsOneWay = true)]
        void PullMessage(MessengerMessage message);

        [OperationContract(IsOneWay = true)]
        void WriteOnServer();

    }
}
