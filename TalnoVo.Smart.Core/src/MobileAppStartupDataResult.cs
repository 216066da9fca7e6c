/*
 * Data contract for the startup data returned to the mobile app. Systems, manifold types, control
 * systems and coverings each come as a single choice list. Pipes, plates, manifolds, thermostats,
 * screed, cabinets and sets come as arrays of choice lists, each list carrying its own ListId.
 * General settings, room types and pipe spacings come alongside, and Succeed is worked out from
 * ResultInfo.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    [DataContract]
    public class MobileAppStartupDataResult : IMobileAppResult
    {
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "startupDataSummary")]
        public string StartupDataSummary;

        [DataMember(Name = "systems")]
        public MobileAppChoiceList Systems;

        /// <summary>
        /// Holds one MobileAppChoiceList per element; a client tells the lists apart by their
        /// ListId.
        /// </summary>
        [DataMember(Name = "pipesBySystem")]
        public MobileAppChoiceList[] PipesBySystem;

        [DataMember(Name = "platesBySystem")]
        public MobileAppChoiceList[] PlatesBySystem;

        [DataMember(Name = "manifoldTypes")]
        public MobileAppChoiceList ManifoldTypes;

        [DataMember(Name = "manifoldsBySystem")]
        public MobileAppChoiceList[] ManifoldsBySystem;

        [DataMember(Name = "controlSystems")]
        public MobileAppChoiceList ControlSystems;

        [DataMember(Name = "roomThermostats")]
        public MobileAppChoiceList[] RoomThermostats;

        [DataMember(Name = "coverings")]
        public MobileAppChoiceList Coverings;

        [DataMember(Name = "screed")]
        public MobileAppChoiceList[] Screed;

        [DataMember(Name = "manifoldCabinet")]
        public MobileAppChoiceList[] ManifoldCabinet;

        [DataMember(Name = "manifoldSet")]
        public MobileAppChoiceList[] ManifoldSet;

        [DataMember(Name = "resultInfo")]
        public MobileAppCalcResultInfo ResultInfo { get; set; }

        [DataMember(Name = "generalSettings")]
        public MobileAppGeneralSettings GeneralSettings { get; set; }

        [DataMember(Name = "roomTypes")]
        public MobileAppRoomType[] RoomTypes { get; set; }

        [DataMember(Name = "pipeSpacings")]
        public MobileAppPipeSpacing[] PipeSpacings { get; set; }

        #region IMobileAppResult

        [IgnoreDataMember]
        public bool Succeed
        {
            // True when ResultInfo.ExceptionMessage is null or empty, and throws
            // NullReferenceException if ResultInfo is not set. IgnoreDataMember keeps it out of
            // the serialized payload.
            get { return string.IsNullOrEmpty(ResultInfo.ExceptionMessage); }
        }
        #endregion
    }
}
