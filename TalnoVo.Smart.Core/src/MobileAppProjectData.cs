using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	/// <summary>
	/// Descriptive project data, including designer and client contact details, sent with the
	/// startup request.
	/// </summary>
	[DataContract]
	public class MobileAppProjectData
	{
        [DataMember(Name = "id")]
        public int Id;

        /// <summary>
        /// New projects start with an empty name, not null.
        /// </summary>
        [DataMember(Name = "projectName")]
        public string ProjectName;

        //Dane projektanta

        [DataMember(Name = "designerData")]
        public string DesignerData;       // Dane Projektanta, zestawione w jeden string!!! Folder, nazwa, format pliku etc.

        [DataMember(Name = "designerFirstName")]
        public string DesignerFirstName;   // Imię i nazwisko projektanta

        [DataMember(Name = "designerEmailAddresses")]
        public string DesignerEmailAddresses;   // Adres email projektanta

        [DataMember(Name = "designerUserID")]
        public string DesignerUserID;     // Identyfikator projektanta w systemie

        [DataMember(Name = "designerCompany")]
        public string DesignerCompany;    // Nazwa firmy projektanta

        [DataMember(Name = "designerStreet")]
        public string DesignerStreet;     // Ulica firmy projektanta

        [DataMember(Name = "designerPostalCode")]
        public string DesignerPostalCode; // Kod pocztowy firmy projektanta

        [DataMember(Name = "designerCity")]
        public string DesignerCity;       // Miasto firmy projektanta

        [DataMember(Name = "designerPhone")]
        public string DesignerPhone;      // Numer telefonu firmy projektanta

        //Dane klienta

        [DataMember(Name = "clientEmail")]
        public string ClientEmail;

        /// <summary>
        /// Additional recipient fields sit beside ClientEmail and PartnerEmail as separate strings,
        /// not a list.
        /// </summary>
        [DataMember(Name = "additionalEmail1")]
        public string AdditionalEmail1;

        [DataMember(Name = "additionalEmail2")]
        public string AdditionalEmail2;

        [DataMember(Name = "partnerEmail")]
        public string PartnerEmail;

        /// <summary>
        /// These address fields belong to the client, unlike the Designer-prefixed ones above.
        /// </summary>
        [DataMember(Name = "street")]
        public string Street;

        [DataMember(Name = "city")]
        public string City;

        [DataMember(Name = "postalCode")]
        public string PostalCode;
	}
}
