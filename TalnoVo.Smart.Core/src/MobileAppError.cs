/*
 * Data contract for one error reported to the mobile app, with a level, a code, a message and the
 * related item ids packed into one string.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    [DataContract]
    public class MobileAppError
    {
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "level")]
        public int Level;

        [DataMember(Name = "code")]
        public int Code;

        [DataMember(Name = "message")]
        public string Message;

        [DataMember(Name = "itemIds")]
        public string ItemIds;
    }
}
