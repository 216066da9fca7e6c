/*
 * Data contract for a calculation result sent to the mobile app. It holds a summary, a mail flag,
 * per-room results and result file info. The ResultsToDisplay stream goes through
 * MemoryStreamJsonConverter when serialized with Json.NET.
 */
using Newtonsoft.Json;
using System.IO;
using System.Runtime.Serialization;
using TalnoVo.Smart.Core.Communication;

namespace TalnoVo.Smart.Core
{
	[DataContract]
	public class MobileAppCalculationResult : IMobileAppResult
	{
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "calculationSummary")]
        public string CalculationSummary;

        [DataMember(Name = "sendMailSuccess")]
        public bool SendMailSuccess;

        [DataMember(Name = "resultsToDisplay")]
        [JsonConverter(typeof(MemoryStreamJsonConverter))]
        public Stream ResultsToDisplay;

        [DataMember(Name = "resultInfo")]
        public MobileAppCalcResultInfo ResultInfo { get; set; }

        [DataMember(Name = "resultsFileInfo")]
        public MobileAppResultsFileInfo[] ResultsFileInfo { get; set; }

        [DataMember(Name = "roomResults")]
        public MobileAppRoomResult[] RoomResults { get; set; }


        #region IMobileAppResult

        [IgnoreDataMember]
        public bool Succeed
        {
            // True when ResultInfo.ExceptionMessage is null or empty. ResultInfo must be set, or
            // this getter throws NullReferenceException. IgnoreDataMember keeps the property out
            // of the serialized output.
            get { return string.IsNullOrEmpty(ResultInfo.ExceptionMessage); }
        }
        #endregion
    }
}
