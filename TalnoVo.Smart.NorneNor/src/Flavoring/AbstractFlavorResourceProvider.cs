/*
 * Supplies branding settings such as packets, menu HTML documents and flags, all read from string
 * resources that a subclass looks up by name. The packet list and the menu document list are
 * parsed lazily, on the first read of any packet-dependent property, and the first packet becomes
 * current until CurrentPacketCode is set. HideStoreysInMainMenu is cached on its own, independent
 * of that initialization. Packet lines that lack a required key or carry a non-integer code raise
 * InvalidPacketConfigurationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.Flavoring
{
    public abstract class AbstractFlavorResourceProvider : IFlavorResourceProvider
    {
        private bool _initialized;
        private Packet _currentPacket;
        private IReadOnlyCollection<Packet> _availablePackets;
        private IReadOnlyCollection<Tuple<string, string>> _menuHtmlDocs;
        private bool? _hideStoreysInMainMenu;

        public abstract string GetString(string aResourceName);
        protected abstract IReadOnlyCollection<string> GetStringArray(string aResourceName);

        public string AppName => GetString("app_name");

        public bool HideStoreysInMainMenu
        {
            get
            {
                if (!_hideStoreysInMainMenu.HasValue)
                {
                    var resourceValue = GetString("HideStoreysInMainMenu");
                    // Matching ignores case: "1" or "true" give true, while a missing resource or
                    // any other text gives false; the result is cached after the first read.
                    _hideStoreysInMainMenu =
                        resourceValue != null
                        && (resourceValue.ToLower() == "1" || resourceValue.ToLower() == "true");
                }
                return _hideStoreysInMainMenu.Value;
            }
        }

        public IReadOnlyCollection<Packet> AvailablePackets { get { InitializeIfNeeded(); return _availablePackets; } }
        public IReadOnlyCollection<Tuple<string, string>> MenuHtmlDocs { get { InitializeIfNeeded(); return _menuHtmlDocs; } }

        public int CurrentPacketCode
        {
            get { InitializeIfNeeded(); return _currentPacket.Code; }
            set
            {
                // Reading AvailablePackets initializes first, so a code set before any other
                // access is not later overwritten by Initialize picking the first packet.
                var newCurrentPacket = AvailablePackets.FirstOrDefault(p => p.Code == value);
                if (newCurrentPacket == null)
                {
                    throw new ArgumentOutOfRangeException(value.ToString(), "Packet code doesn't exist");
                }

                _currentPacket = newCurrentPacket;
            }
        }

        private void InitializeIfNeeded()
        {
            if (!_initialized)
            {
                Initialize();
                // The flag is set only after Initialize returns, so if parsing throws, the next
                // access tries again.
                _initialized = true;
            }
        }

        public string PacketName { get { InitializeIfNeeded(); return _currentPacket.Name; } }
        public string PacketLang { get { InitializeIfNeeded(); return _currentPacket.Lang; } }
        public string PacketContact { get { InitializeIfNeeded(); return _currentPacket.Contact; } }
        public string PacketHelpUri { get { InitializeIfNeeded(); return _currentPacket.HelpUri; } }
        public string PartnerEmail { get { InitializeIfNeeded(); return _currentPacket.PartnerEmail; } }
        public string PartnerCompanyName => GetString("partner_company_name");

        private void Initialize()
        {
            _availablePackets = LoadPacketsData();
            // Each line splits on '|' into a pair, for example "A|b.html" gives ("A", "b.html");
            // parts after the second are ignored, and a line without '|' throws at arr[1].
            _menuHtmlDocs = this.GetStringArray("menu_html_docs")
                .Select(line => line.Split('|'))
                .Select(arr => new Tuple<string, string>(arr[0], arr[1]))
                .ToArray();
            // First throws InvalidOperationException when no packets are configured.
            _currentPacket = _availablePackets.First();
        }

        private IReadOnlyCollection<Packet> LoadPacketsData()
        {
            // Each line looks like "code=1|name=X|...". A key with no '=' maps to an empty string,
            // a value keeps any further '=', and a repeated key makes ToDictionary throw.
            return this.GetStringArray("available_packets")
                .Select(line => line.Split('|'))
                .Select(arr => arr.Select(e => e.Split(new[] { '=' }, 2)))
                .Select(arr => arr.ToDictionary(e => e[0], e => e.Length > 1 ? e[1] : string.Empty))
                .Select(d => new Packet(
                    code: ParseToInt(GetValue(d,"code")),
                    name: GetValue(d, "name"),
                    lang: GetValue(d, "lang"),
                    contact: GetValue(d, "contact"),
                    helpUri: GetValue(d, "help_uri"),
                    partnerEmail: GetValue(d, "partner_email", true)))
                .ToArray();
        }

        /// <summary>
        /// A missing key throws unless aTryFlavorResourceProvider is set, in which case the plain
        /// resource of the same name is used instead; only partner_email is read this way.
        /// </summary>
        private string GetValue(Dictionary<string,string> aValueDictionary, string aValueName, bool aTryFlavorResourceProvider = false)
        {
            string value;
            if (!aValueDictionary.TryGetValue(aValueName, out value))
            {
                if (!aTryFlavorResourceProvider)
                {
                    throw new InvalidPacketConfigurationException("Packet configuration with missing " + aValueName + " value found");
                }

                value = GetString(aValueName);
            }
            return value;
        }

        /// <summary>
        /// For example "12" gives 12, while "x" throws with the offending text in the message.
        /// </summary>
        private static int ParseToInt(string aValue)
        {
            int result;
            if (!int.TryParse(aValue, out result))
            {
                throw new InvalidPacketConfigurationException("Packet configuration with non integer code " + aValue + " found");
            }
            return result;
        }
    }

    /// <summary>
    /// Raised while packets are parsed, so it surfaces from the first packet-dependent property
    /// access or from CurrentPacketCode.
    /// </summary>
    public class InvalidPacketConfigurationException : Exception
    {
        public InvalidPacketConfigurationException(string aMessage) : base(aMessage)
        {
        }
    }
}
