// ReSharper disable RedundantUsingDirective
// ReSharper disable UnusedMember.Global

using System.Runtime.Serialization;
using Newtonsoft.Json;
using TalnoVo.Smart.Core.Communication;

namespace TalnoVo.Smart.Core
{
    ///<summary>
    /// Request wejściowy/wyjściowy usługi mobilnej - identyfikator projektu, którego kalkulacja dotyczy, będzie powiązany z kalkulacją powodując nadpisanie wszystkich wyników
    /// zwraca identyfikator obiektu kalkulacji
    ///</summary>
    [DataContract]
    public class MobileAppCalculationRequest
    {
        /// <summary>
        /// Wewnętrzny identyfikator wspomagający serwis (w aplikacji mobilnej, sprawdzać, czy rekordy lokalne nie mają identyfikatora dodatniego gdyż taki posiadają tylko rekordy zapisane w chmurze
        /// </summary>
        [DataMember(Name = "id")]
		public int Id;

		/// <summary>
		/// Flaga określającą, czy mają być wysłane wyniki projektu na maile (projektanta w GeneralSettings i takżę info mail)
		/// </summary>
		[DataMember(Name = "sendEmailAfter")]
		public bool SendEmailAfter;
		
		/// <summary>
		/// Flaga określająca, czy dołączyć pliki GAEB/UGS
		/// </summary>
		[DataMember(Name = "includeGaebUgs")]
		public bool IncludeGaebUgs;

		/// <summary>
		/// Długości strumieni podkładów przesyłanych w Underlays
		/// </summary>
		[DataMember(Name = "underlayLengths")]
		public long[] UnderlayLengths;

		/// <summary>
		/// Ze względu na sposób serializacji potrzebna konwersja na/z Base64 w converterze JsonConverter o nazwie MemoryStreamJsonConverter
		/// </summary>
		[DataMember(Name = "underlays")]
		[JsonConverter(typeof(MemoryStreamJsonConverter))]
		public System.IO.Stream Underlays;

	    /// <summary>
	    /// Niepotrzebne, serwis zapisuje w swojej strukturze DateTime UTC.Now na moment otrzymania kalkulacji (aby móc wyszukiwać kalkulacje późniejsze niż publikacja serwisu)
	    /// </summary>
	    [DataMember(Name = "utcDateTimeRecieved")]
	    public string UtcDateTimeRecieved;

		/// <summary>
		/// IP, które chce ukryć w kalkulacjach na chmurze
		/// </summary>
	    [DataMember(Name = "mobileIP")]
	    public string MobileIP;

		/// <summary>
		/// Dane identyfikujące projekt oraz aplikację
		/// </summary>
		[DataMember(Name = "projectIdData")]
        public MobileAppProject ProjectIdData { get; set; }

		/// <summary>
		/// Informacje o kliencie, do ustalenia, czy wysłać maila
		/// </summary>
        [DataMember(Name = "projectData")]
        public MobileAppProjectData ProjectData { get; set; }

		/// <summary>
		/// Informacje generalne projektu, potrzebne oryginalnej aplikacji oraz w pliku XLSX z iloścami (płyty w katalogu dla systemu podłogowego)
		/// </summary>
		[DataMember(Name = "generalSettings")]
        public MobileAppGeneralSettings GeneralSettings { get; set; }

		/// <summary>
		/// Kondygnacje z pomieszczeniami i rozdzielaczami
		/// </summary>
		[DataMember(Name = "storeys")]
        public MobileAppStorey[] Storeys { get; set; }
	}
}
