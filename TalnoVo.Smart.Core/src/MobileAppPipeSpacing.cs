/*
 * Data contract for one pipe spacing option: an integer Value with a Name, the system it is tied
 * to through ForSystem, and whether it is selected by default.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    [DataContract]
    public class MobileAppPipeSpacing
    {
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "value")]
        public int Value;

        [DataMember(Name = "name")]
        public string Name;

        [DataMember(Name = "forSystem")]
        public int ForSystem;

        [DataMember(Name = "isSelectedByDefault")]
        public bool IsSelectedByDefault;
    }
}
