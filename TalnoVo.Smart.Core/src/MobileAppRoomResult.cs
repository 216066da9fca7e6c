/*
 * Data contract for a per-room result keyed by RoomId. It holds the assigned manifold id,
 * OdstepUkladaniaPG as a string and IloscPG as an integer.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    [DataContract]
    public class MobileAppRoomResult
    {
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "roomId")]
        public int RoomId;

        [DataMember(Name = "assignedManifoldForPGId")]
        public int AssignedManifoldForPGId;

        [DataMember(Name = "odstepUkladaniaPG")]
        public string OdstepUkladaniaPG;

        [DataMember(Name = "iloscPG")]
        public int IloscPG;
    }
}
