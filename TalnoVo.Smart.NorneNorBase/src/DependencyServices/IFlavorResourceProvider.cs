using System;
using System.Collections.Generic;

namespace TalnoVo.Smart.NorneNorBase.DependencyServices
{
    /// <summary>The resources of the product flavour and of its current packet.</summary>
    public interface IFlavorResourceProvider
    {
        string AppName { get; }

        bool HideStoreysInMainMenu { get; }

        IReadOnlyCollection<Packet> AvailablePackets { get; }

        /// <summary>Title resource key and file name of each help document.</summary>
        IReadOnlyCollection<Tuple<string, string>> MenuHtmlDocs { get; }

        int CurrentPacketCode { get; set; }

        string PacketLang { get; }

        string PacketContact { get; }

        string PacketHelpUri { get; }

        string PartnerEmail { get; }

        string PartnerCompanyName { get; }
    }
}
