using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    /// <summary>
    /// Storey with its rooms and manifolds; the underlay fields place a background plan in world
    /// coordinates.
    /// </summary>
    [DataContract]
    public class MobileAppStorey
    {
        [DataMember(Name = "id")]
        public int Id;

        /// <summary>
        /// Nazwa kondygnacji
        /// </summary>
        [DataMember(Name = "name")]
        public string Name;

        /// <summary>
        /// Dodatkowe informacje na temat kondygnacji
        /// </summary>
        [DataMember(Name = "description")]
        public string Description;

        /// <summary>
        /// Size and centre are in world coordinates, the same space as room and manifold X and Y.
        /// </summary>
        [DataMember(Name = "underlayWidthWorld")]
        public double UnderlayWidthWorld;

        [DataMember(Name = "underlayHeightWorld")]
        public double UnderlayHeightWorld;

        [DataMember(Name = "underlayCenterXWorld")]
        public double UnderlayCenterXWorld;

        [DataMember(Name = "underlayCenterYWorld")]
        public double UnderlayCenterYWorld;


        /// <summary>
        /// Określa, czy kondygnacja jest kondygnacją podziemną (piwnicą)
        /// </summary>
        [DataMember(Name = "isBelowGround")]
        public bool IsBelowGround;

        /// <summary>
        /// Id ostaniego pokoju który był używany w projekcie
        /// </summary>
        [DataMember(Name = "lastRoomId")]
        public int LastRoomId;

        [DataMember(Name = "rooms")]
        public MobileAppRoom[] Rooms { get; set; }

        [DataMember(Name = "manifolds")]
        public MobileAppManifold[] Manifolds { get; set; }
    }
}
