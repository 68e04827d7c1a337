/*
 * Serializable user record that carries only a name.
 */
using System.Runtime.Serialization;

namespace MessengerContracts
{
    [DataContract]
    public class MessengerUser
    {
        [DataMember]
        public string Name { get; set; }
    }
}
