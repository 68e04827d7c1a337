/*
 * Serializable message whose Text is composed on each read from the sender's process name,
 * instance number and thread id.
 */
using System;
using System.Runtime.Serialization;


namespace MessengerContracts
{
    [DataContract]
    public class MessengerMessage
    {
        [DataMember]
        public string Text
        {
            get 
            {
                return String.Format("This message is being written by {0} of instance number {1}, using thread id {2} ",this.ProcessName, this.InstanceNumber, this.ThreadId);

            }
            // The empty setter only lets the serializer accept Text; received values are dropped
            // and the getter rebuilds it.
            private set
            {

            }
        }

        [DataMember]
        public string ProcessName { get; set; }

        [DataMember]
        public int ThreadId { get; set; }

        [DataMember]
        public string InstanceNumber { get; set; }

       
    }

}
