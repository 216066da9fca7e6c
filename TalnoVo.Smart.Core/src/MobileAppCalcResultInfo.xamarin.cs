// ReSharper disable RedundantUsingDirective
// ReSharper disable UnusedMember.Global

using System;
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    ///<summary>
    /// Obiekt wejściowy/wyjściowy usługi mobilnej - informacja o wyniku kalkulacji, jednoznacznie identyfikowanym kodem oraz powiązanym z podwykonawcą i projektem
    ///</summary>
    [DataContract]
    public class MobileAppCalcResultInfo
    {
        /// <summary>
        /// Wewnętrzny identyfikator wspomagający serwis (w aplikacji mobilnej, sprawdzać, czy rekordy lokalne nie mają identyfikatora dodatniego gdyż taki posiadają tylko rekordy zapisane w chmurze
        /// </summary>
        [DataMember(Name = "id")]
        public int Id;

        /// <summary>
        /// Identyfikator projektu, którego kalkulacja dotyczy
        /// </summary>
        [DataMember(Name = "projectId")]
        public Guid ProjectId;

        /// <summary>
        /// Identyfikator instalacji programu
        /// </summary>
        [DataMember(Name = "deploymentId")]
        public string DeploymentId;

        /// <summary>
        /// Informacja o systemie na jakim program wykonał kalkulację
        /// </summary>
        [DataMember(Name = "systemInfo")]
        public string SystemInfo;

        /// <summary>
        /// Informacja o wyjątku w module kalkulacji
        /// </summary>
        [DataMember(Name = "exceptionMessage")]
        public string ExceptionMessage;

        /// <summary>
        /// Obiekty błędu w odpowiedzi serwisu, null wraca w przypadku, gdy nie było żadnego błędu, wywołanie zakończyło się 200 żądania HTTP
        /// </summary>
        [DataMember(Name = "errors")]
        public string[] Errors;

        /// <summary>
        /// Obiekty błędu w odpowiedzi serwisu, null wraca w przypadku, gdy nie było żadnego błędu, wywołanie zakończyło się 200 żądania HTTP
        /// </summary>
        [DataMember(Name = "errorEntries")]
        public MobileAppError[] ErrorEntries { get; set; }

        /// <summary>
        /// Filled only by the service; no converter in this code sets it.
        /// </summary>
        [DataMember(Name = "publicationRelease")]
        public string PublicationRelease;

        /// <summary>
        /// Filled only by the service; no converter in this code reads or writes it.
        /// </summary>
        [DataMember(Name = "pathToNonBin")]
        public string PathToNonBin;
    }
}
