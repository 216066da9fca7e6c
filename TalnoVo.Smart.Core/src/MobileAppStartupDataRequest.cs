/*
 * Data contract for the startup request from the mobile app. It carries project identity and
 * device information in ProjectIdData, project and designer details in ProjectData, and the
 * receive time and client IP as plain strings.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	[DataContract]
	public class MobileAppStartupDataRequest
	{
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "utcDateTimeRecieved")]
		public string UtcDateTimeRecieved;

        [DataMember(Name = "mobileIP")]
		public string MobileIP;

        [DataMember(Name = "projectIdData")]
        public MobileAppProject ProjectIdData { get; set; }

        [DataMember(Name = "projectData")]
        public MobileAppProjectData ProjectData { get; set; }
	}
}
