using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	/// <summary>
	/// Room template; its default temperature seeds new rooms.
	/// </summary>
	[DataContract]
	public class MobileAppRoomType
	{
        [DataMember(Name = "id")]
        public int Id;

        //
        // Summary:
        //     Nazwa danego typu pokoju
        [DataMember(Name = "name")]
        public string Name;

        //
        // Summary:
        //     Szablonowa temperatura w pomieszczeniu o tym typie. Służy jako wartość początkowa
        //     do pola RoomDefinition.Temperature
        [DataMember(Name = "defaultTemperature")]
        public double DefaultTemperature;

        //
        // Summary:
        //     Czy ten typ pokoju to powierzchnia inna niż pokój (np. droga)
        [DataMember(Name = "isOther")]
        public bool IsOther;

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
        //     Wskaznik mocy ogrzewania [W/m2]
        [DataMember(Name = "wskPowMocyOgrz")]
        public MobileAppExpressionSimple WskPowMocyOgrz;

        /// <summary>
        /// Key that rooms copy in RoomTypeDefinitionKey to reference this type.
        /// </summary>
        [DataMember(Name = "roomTypeDefinitionKey")]
        public string RoomTypeDefinitionKey;

        /// <summary>
        /// Sort key; the lowest value is the type given to a newly created room.
        /// </summary>
        [DataMember(Name = "numerPorzadkowy")]
        public int NumerPorzadkowy;
	}
}
