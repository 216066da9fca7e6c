/*
 * Data contract for a numeric value that comes with an automatic counterpart (ValueAuto) and an
 * IsAuto flag. It also carries the unit as text and as an id, a from–to range and a significant
 * digit count.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    [DataContract]
	public class MobileAppExpressionSimple
	{
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "value")]
        public double Value;

        [DataMember(Name = "valueAuto")]
        public double ValueAuto;

        [DataMember(Name = "isAuto")]
        public bool IsAuto;

        [DataMember(Name = "unit")]
        public string Unit;

        [DataMember(Name = "unitId")]
        public int UnitId;

        [DataMember(Name = "valueRangeFrom")]
        public double ValueRangeFrom;

        [DataMember(Name = "valueRangeTo")]
        public double ValueRangeTo;

        [DataMember(Name = "significantDigitCount")]
        public int SignificantDigitCount;
	}
}
