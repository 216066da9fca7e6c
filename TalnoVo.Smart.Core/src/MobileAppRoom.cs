using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	/// <summary>
	/// Room on a storey plan; X and Y come from the base class.
	/// </summary>
	[DataContract]
	public class MobileAppRoom : MobileAppGraphicalElement
	{
        //
        // Summary:
        //     Area of the room in square meters [m2]
        [DataMember(Name = "area")]
        public MobileAppExpressionSimple Area;

        //
        // Summary:
        //     Description of the room
        [DataMember(Name = "description")]
        public string Description;

        //
        // Summary:
        //     Indoor temperature on the floor level in [°C]
        [DataMember(Name = "temperature")]
        public MobileAppExpressionSimple Temperature;

        //
        // Summary:
        //     Indoor temperature (in [°C]) on the level of the floor below
        [DataMember(Name = "temperatureBelow")]
        public MobileAppExpressionSimple TemperatureBelow;

        //
        // Summary:
        //     Distance between adjacent pipes in centimeters (old default value: 10.0f)
        [DataMember(Name = "pipeSpacing")]
        public long PipeSpacing;

        //
        // Summary:
        //     This value determines if the RoomDefinition.PipeSpacingPropertyName value
        //     should be calculated automaticly then distributed to all rooms with type "underfloor
        //     heat" marked as PipeColor allows
        [DataMember(Name = "isPipeSpacingAuto")]
        public bool IsPipeSpacingAuto;

        //
        // Summary:
        //     Required heat output in the calculation room in Watts [W]
        [DataMember(Name = "reqHeatOutput")]
        public MobileAppExpressionSimple ReqHeatOutput;

        //
        // Summary:
        //     This value determines whenever the room will calculate underfloor system parameters
        //     UnderFloorSystemRawSystemPowerPropertyName
        [DataMember(Name = "hasUnderFloorSystem")]
        public bool HasUnderFloorSystem;

        //
        // Summary:
        //     This value determines if the ResistanceFloorPropertyName value should be calculated
        //     automaticly then distributed to all rooms with the heat as covering
        [DataMember(Name = "isCoveringAuto")]
        public bool IsCoveringAuto;

        //
        // Summary:
        //     Selected value from the list of covering types
        [DataMember(Name = "covering")]
        public int Covering;

        //
        // Summary:
        //     Resistance of floor covering [(m² * K) / W]
        [DataMember(Name = "coveringResistanceFloor")]
        public MobileAppExpressionSimple CoveringResistanceFloor;

        //
        // Summary:
        //     Temperatura powierzchni podłogi
        [DataMember(Name = "tppmax")]
        public MobileAppExpressionSimple Tppmax;

        //Room Check 1.0


        [DataMember(Name = "roomTypeDefinitionKey")]
        public string RoomTypeDefinitionKey;

        /// <summary>
        /// PG values come back in MobileAppRoomResult under the same keys, matched by RoomId.
        /// </summary>
        [DataMember(Name = "typPG")]
        public int TypPG;

        /// <summary>
        /// When true, SelectedManifoldForPGId is the user's choice instead of an automatic
        /// assignment.
        /// </summary>
        [DataMember(Name = "manifoldNotAuto")]
        public bool ManifoldNotAuto;

        [DataMember(Name = "selectedManifoldForPGId")]
        public int SelectedManifoldForPGId;

        /// <summary>
        /// Carried as a string, not a number as PipeSpacing is.
        /// </summary>
        [DataMember(Name = "odstepUkladaniaPG")]
        public string OdstepUkladaniaPG;

        [DataMember(Name = "iloscPG")]
        public int IloscPG;
	}
}
