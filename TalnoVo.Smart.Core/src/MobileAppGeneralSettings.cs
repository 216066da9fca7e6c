using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	/// <summary>
	/// Project-wide settings; most int fields hold Metka values from the matching choice lists in
	/// the startup result.
	/// </summary>
	[DataContract]
	public class MobileAppGeneralSettings
	{
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "floorSystem")]
        public int FloorSystem;            //Selected value from the list of types of underfloor system (0 means underfloor system is not applicable!)

        [DataMember(Name = "floorPipe")]
        public int FloorPipe;              //Selected value from the available pipes for FloorSystem

        [DataMember(Name = "floorSystemPlate")]
        public int FloorSystemPlate;       //Selected value from the available plates for FloorSystem

        /// <summary>
        /// When true the plate is chosen by the calculation instead of the FloorSystemPlate value.
        /// </summary>
        [DataMember(Name = "floorSystemPlateIsAuto")]
        public bool FloorSystemPlateIsAuto;

        [DataMember(Name = "manifold")]
        public int Manifold;               //Selected type of Manifold offered by TalnoVo.Smart (narazie jest nieużywane)

        [DataMember(Name = "controlSystem")]
        public int ControlSystem;          //Selected value from the available control systems

        [DataMember(Name = "roomThermostat")]
        public int RoomThermostat;         //Selected value from the available room thermostats

        [DataMember(Name = "covering")]
        public int Covering;               //Selected value from the list of covering types

        [DataMember(Name = "coveringResistanceFloor")]
        public MobileAppExpressionSimple CoveringResistanceFloor;

        [DataMember(Name = "supplyTemperature")]
        public MobileAppExpressionSimple SupplyTemperature;

        [DataMember(Name = "pipeSpacing")]
        public long PipeSpacing;           //Distance between adjacent pipes in centimeters (old default value: 10.0f) Na razie ta wartość jest ustawiana po wywołaniu funkcji GetStartupDataResult z serwisu i wysyłana na Mobile

        /// <summary>
        /// Unit text accompanying PipeSpacing, which is a plain long rather than an expression.
        /// </summary>
        [DataMember(Name = "pipeSpacingUnit")]
        public string PipeSpacingUnit;

        [DataMember(Name = "pipeSpacingIsAuto")]
        public bool PipeSpacingIsAuto;     //This value determines if the GeneralSettings.PipeSpacingPropertyName value should be calculated automaticly then distributed to all rooms with type "underfloor heat" marked as PipeColor allows

        [DataMember(Name = "heatLossCoef")]
        public MobileAppExpressionSimple HeatLossCoef;                                                             //Współczynik strat ciepła %

        [DataMember(Name = "heatLossCorrectionForPeripheralLevels")]
        public MobileAppExpressionSimple HeatLossCorrectionForPeripheralLevels;                                    //Korekta na strefę przypodłogową %

        [DataMember(Name = "tExternal")]
        public MobileAppExpressionSimple TExternal;                                                                //T zewnetrzna °C

        [DataMember(Name = "tGround")]
        public MobileAppExpressionSimple TGround;                                                                  //T gruntu °C

        //Manifold Editor

        [DataMember(Name = "manifoldCabinet")]
        public int ManifoldCabinet;    //Selected value from the manifold cabinet list

        [DataMember(Name = "screed")]
        public int Screed;

        [DataMember(Name = "manifoldSet")]
        public int ManifoldSet;

        /// <summary>
        /// Expression value like the temperatures above, so it has its own auto flag and range.
        /// </summary>
        [DataMember(Name = "maxWorkingLoad")]
        public MobileAppExpressionSimple MaxWorkingLoad;

        [DataMember(Name = "footerTextProject")]
        public string FooterTextProject;

        /// <summary>
        /// Key name is fixed by the service contract and must stay unchanged even if the member is
        /// renamed.
        /// </summary>
        [DataMember(Name = "niePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz")]
        public bool NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz;
	}
}
