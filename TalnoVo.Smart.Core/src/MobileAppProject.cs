using System;
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    /// <summary>
    /// Identifies a project and the installed app to the service.
    /// </summary>
    [DataContract]
    public class MobileAppProject
    {
        [DataMember(Name = "id")]
        public int Id;

        /// <summary>
        /// Guid is created on the device when the project is made, so it is unique before the
        /// service sees it.
        /// </summary>
        [DataMember(Name = "projectId")]
        public Guid ProjectId;            // Identyfikator Unikalny obiektu Projekt. Często używane po przesłaniu wiadomości Mobile->WCF

        /// <summary>
        /// Set from the caller's packet code when the project is created.
        /// </summary>
        [DataMember(Name = "packetCode")]
        public int PacketCode;            // Kod pakietu oprogramowania, tak żeby zapewnić, że klient na telefonie zapisuje wartość wbudowaną w oprogramowaniu. (w Manualu to chyba nazywa się kod oprogramowania)

        [DataMember(Name = "templateIndex")]
        public int TemplateIndex;         // Numer indeksu szablonu Projektu w pliku bazy danych

        //Informacje na temat aplikacji zainstalowanej na urządzeniu
        [DataMember(Name = "applicationName")]
        public string ApplicationName;

        [DataMember(Name = "applicationVersion")]
        public string ApplicationVersion;    // Wersja oprogramowania

        [DataMember(Name = "applicationPublicationID")]
        public string ApplicationPublicationID;

        /// <summary>
        /// OS and app info travel with every project identity, so the service can tell clients
        /// apart.
        /// </summary>
        [DataMember(Name = "oSName")]
        public string OSName;                // Nazwa systemu operacyjnego (xamarin.iOS, android, WindowsPhone)

        [DataMember(Name = "oSVersion")]
        public string OSVersion;             // Wersja systemu operacyjnego (np. 8.2 dla WindowsPhone)

        [DataMember(Name = "appCountrySetting")]
        public string AppCountrySetting;
    }
}
