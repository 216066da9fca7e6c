using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    /// <summary>
    /// Base for items placed on a storey plan; rooms and manifolds inherit the id, name and
    /// position.
    /// </summary>
    [DataContract]
    public class MobileAppGraphicalElement
    {
        [DataMember(Name = "id")]
        public int Id;

        /// <summary>
        /// Locally generated names combine the storey name with a two-digit number.
        /// </summary>
        [DataMember(Name = "name")]
        public string Name;

        //
        // Summary:
        //     X coordinate of the upper left corner of the bounding box in the Rendering
        //     World Coordinates
        [DataMember(Name = "x")]
        public double X;

        //
        // Summary:
        //     Y coordinate of the upper left corner of the bounding box in the Rendering
        //     World Coordinates
        [DataMember(Name = "y")]
        public double Y;
    }
}
