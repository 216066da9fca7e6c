/*
 * Backs the settings page by exposing fields of the stored project data (user, company, address,
 * phone, email) as bindable text properties that write directly into that object. Leaving the
 * page, through the back action or the go button, needs a valid email and clears IsFirstRun before
 * the start page is opened. Choosing a packet writes its code to the project data and the flavor
 * resource provider, resets the locale, rebuilds the menu and raises change notifications again
 * for each localized label property.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Reflection;
using TalnoVo.Controls;
using TalnoVo.Smart.NorneNor.MenuPage;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang.Resources;
using System.Text.RegularExpressions;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.SettingsPage
{
    public class SettingsPageViewModel : NavigablePageViewModel
    {
        private readonly Core.Data.StaticProjectData _staticProjectData;
        private readonly IFlavorResourceProvider _flavorResourceProvider;

        /// <summary>
        /// AvailablePackets must be filled before SelectedPacket, which searches it. If no packet
        /// matches the stored code, FirstOrDefault yields null, which equals the still-null field,
        /// so the setter returns without writing anything.
        /// </summary>
        public SettingsPageViewModel(ApplicationManager anApplicationManager) : base(anApplicationManager)
        {
            _staticProjectData = DataSource.GetStaticProjectData();
            _flavorResourceProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>();
            AvailablePackets = new ObservableCollection<Packet>(_flavorResourceProvider.AvailablePackets);
            SelectedPacket = AvailablePackets.FirstOrDefault(p => p.Code == _staticProjectData.PacketCode);
        }

        /// <summary>
        /// Returning null while the email is invalid keeps the user on this page; otherwise the
        /// first-run flag is cleared and the start page becomes the target.
        /// </summary>
        protected override INavigationData GetBackPage()
        {
            if (!CheckEntriesAreValid(_emailEntryViewModel)) return null;

            _staticProjectData.IsFirstRun = false;
            return new NavigationData(typeof(StartPageView));
        }

        protected override INavigationData GetNextPage()
        {
            return new NavigationData(typeof(StartPageView));
        }

        public override bool ShowGoBackButton => false;

        public override bool ShowGoNextButton => false;

        public override bool ValidatePage(NavigationDirection aNavigationDirection, System.Type aTargetType)
        {
            return CheckEntriesAreValid(_emailEntryViewModel);
        }

        /// <summary>
        /// Each access builds a new Command around GoButtonClicked.
        /// </summary>
        public Command MessageCommand
        {
            get { return new Command(GoButtonClicked); }
        }

        /// <summary>
        /// Runs the same check as ValidatePage before clearing the first-run flag and opening the
        /// start page through the menu.
        /// </summary>
        private void GoButtonClicked()
        {
            var navigationData = new NavigationData(typeof(StartPageView));
            if (!ValidatePage(NavigationDirection.Forward, navigationData.TargetType))
            {
                return;
            }

            _staticProjectData.IsFirstRun = false;
            ApplicationManager.Menu.OpenPage(navigationData);
        }

        /// <summary>
        /// Each text property reads and writes one project-data field directly and raises no
        /// notification when the value is unchanged. Property and field names do not always match:
        /// UserNameText uses DesignerData and ImieText uses FirstName.
        /// </summary>
        public string UserNameText
        {
            get => _staticProjectData.DesignerData;
            set
            {
                if (_staticProjectData.DesignerData == value) return;
                _staticProjectData.DesignerData = value;
                OnDataPropertyChanged();
            }
        }

        public string UserIdText
        {
            get => _staticProjectData.UserID;
            set
            {
                if (_staticProjectData.UserID == value) return;
                _staticProjectData.UserID = value;
                OnDataPropertyChanged();
            }
        }

        public string ImieText
        {
            get => _staticProjectData.FirstName;
            set
            {
                if (_staticProjectData.FirstName == value) return;
                _staticProjectData.FirstName = value;
                OnDataPropertyChanged();
            }
        }

        public string CompanyText
        {
            get => _staticProjectData.Company;
            set
            {
                if (_staticProjectData.Company == value) return;
                _staticProjectData.Company = value;
                OnDataPropertyChanged();
            }
        }

        public string StreetText
        {
            get => _staticProjectData.Street;
            set
            {
                if (_staticProjectData.Street == value) return;
                _staticProjectData.Street = value;
                OnDataPropertyChanged();
            }
        }

        public string PhoneText
        {
            get => _staticProjectData.Phone;
            set
            {
                if (_staticProjectData.Phone == value) return;
                _staticProjectData.Phone = value;
                OnDataPropertyChanged();
            }
        }

        public string PostalCodeText
        {
            get => _staticProjectData.PostalCode;
            set
            {
                if (_staticProjectData.PostalCode == value) return;
                _staticProjectData.PostalCode = value;
                OnDataPropertyChanged();
            }
        }

        public string CityText
        {
            get => _staticProjectData.City;
            set
            {
                if (_staticProjectData.City == value) return;
                _staticProjectData.City = value;
                OnDataPropertyChanged();
            }
        }

        private EntryViewModel _emailEntryViewModel;

        /// <summary>
        /// Created on first access and then reused. Its getter and setter go to
        /// DesignerEmailAddresses. The validator runs the non-empty check first, and &amp;&amp;
        /// stops there, so a null or empty address never reaches the regex.
        /// </summary>
        public EntryViewModel EmailViewModel => _emailEntryViewModel
            ?? (_emailEntryViewModel = new EntryViewModel(
                () => _staticProjectData.DesignerEmailAddresses,
                s =>
                {
                    _staticProjectData.DesignerEmailAddresses = s;
                    OnDataPropertyChanged();
                },
                NotTranslatedResources.EmailPlaceHolder,
                (s) => CheckIsEmailNotEmpty(s) && CheckIsEmailValid(s),
                TextResources.BlednyEmail));

        private static bool CheckIsEmailNotEmpty(string anEmail)
        {
            return !string.IsNullOrEmpty(anEmail);
        }

        /// <summary>
        /// Lowercases the address, then matches the whole string. The local part is either a quoted
        /// string or letters, digits and symbols that start and end with a letter or digit and
        /// never have two dots in a row. The domain is either a bracketed IPv4-style literal or
        /// dot-separated labels ending in a final label of 2 to 24 characters.
        /// </summary>
        private static bool CheckIsEmailValid(string anEmail)
        {
            return Regex.Match(anEmail?.ToLower(),
                @"^(?(" + "\")" + "(" + "\".+?(?<!\\\\)" + "\"@)|" +
                @"(([0-9a-z]((\.(?!\.))|[-!#\$%&'\*\+/=\?\^`\{\}\|~\w])*)(?<=[0-9a-z])@))" +
                @"(?(\[)(\[(\d{1,3}\.){3}\d{1,3}\])|(([0-9a-z][-\w]*[0-9a-z]*\.)+[a-z0-9]" +
                @"[\-a-z0-9]{0,22}[a-z0-9]))$").Success;
        }

        /// <summary>
        /// The packet picker is shown only when there is more than one packet to choose from.
        /// </summary>
        public bool PacketSelectionVisible => AvailablePackets.Count > 1;

        public ObservableCollection<Packet> AvailablePackets { get; }

        private Packet _selectedPacket;

        /// <summary>
        /// Compares by reference, so selecting the same instance again does nothing. The new code
        /// is stored in both the project data and the provider before the locale, menu and labels
        /// are refreshed.
        /// </summary>
        public Packet SelectedPacket
        {
            get => _selectedPacket;
            set
            {
                if (ReferenceEquals(_selectedPacket, value)) return;

                _selectedPacket = value;
                _staticProjectData.PacketCode = _selectedPacket.Code;
                _flavorResourceProvider.CurrentPacketCode = _selectedPacket.Code;

                LocalizeUtils.SetDefaultLocale();
                MainMenu.InvalidateMenu();
                ApplicationManager.Menu.RefreshMenu();
                InvalidateLocalLabels();
                OnDataPropertyChanged();
            }
        }

        /// <summary>
        /// Raises PropertyChanged for each string property declared on the runtime type whose name
        /// ends in "DynamicText", so bound labels read TextResources again after a packet change. A
        /// new label property is refreshed only if it has that type and name ending.
        /// </summary>
        private void InvalidateLocalLabels()
        {
            var propertiesToUpdate = GetType().GetTypeInfo().DeclaredProperties.Where(pi => pi.PropertyType == typeof(string)).Select(pi => pi.Name).Where(n => n.EndsWith("DynamicText"));
            foreach (var propertyName in propertiesToUpdate)
            {
                OnPropertyChanged(propertyName);
            }
        }

        /// <summary>
        /// Each label is read from TextResources when accessed, so it follows the locale set by the
        /// last packet change.
        /// </summary>
        public string PacketDynamicText => TextResources.Kraj;
        public string UserIdDynamicText => TextResources.IdentyfikatorUzytkownika;
        public string UserNameDynamicText => TextResources.rpTabelkaProjektuNazwisko;
        public string FirstNameDynamicText => TextResources.OpisProjektuImie;
        public string EmailDynamicText => TextResources.strOpisProjektuEmail;
        public string CompanyDynamicText => TextResources.strErrorReportFirma;
        public string StreetDynamicText => TextResources.strOpisProjektuUlica;
        public string PostalCodeDynamicText => TextResources.KodPocztowy;
        public string CityDynamicText => TextResources.Miasto;
        public string PhoneDynamicText => TextResources.strOpisProjektuTelefon;
    }
}
