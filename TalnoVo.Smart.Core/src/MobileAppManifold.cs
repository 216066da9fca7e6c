/*
 * Manifold on a storey plan. It inherits id, name and X/Y position from MobileAppGraphicalElement
 * and adds a type and a cabinet selection, each with its own auto flag.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	[DataContract]
	public class MobileAppManifold : MobileAppGraphicalElement
	{
        [DataMember(Name = "type")]
        public int Type;

        [DataMember(Name = "typeAuto")]
        public bool TypeAuto;

        [DataMember(Name = "cabinet")]
        public int Cabinet;

        [DataMember(Name = "cabinetAuto")]
        public bool CabinetAuto;
	}
}
