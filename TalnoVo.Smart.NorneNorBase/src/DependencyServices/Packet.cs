/*
 * Describes one product packet. The constructor stores its arguments unchecked, so null strings
 * pass through. There are only getters, so nothing changes after construction.
 */
namespace TalnoVo.Smart.NorneNorBase.DependencyServices
{
    /// <summary>A product packet: its code, language, contact, help address and partner.</summary>
    public class Packet
    {
        public Packet(int code, string name, string lang, string contact, string helpUri, string partnerEmail)
        {
            Code = code;
            Name = name;
            Lang = lang;
            Contact = contact;
            HelpUri = helpUri;
            PartnerEmail = partnerEmail;
        }

        public int Code { get; }

        public string Name { get; }

        public string Lang { get; }

        public string Contact { get; }

        public string HelpUri { get; }

        public string PartnerEmail { get; }
    }
}
