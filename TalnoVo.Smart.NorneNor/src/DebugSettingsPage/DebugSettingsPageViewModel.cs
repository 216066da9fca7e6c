/*
 * View model for a debug settings screen. The constructor fills the server and locale lists,
 * copies the stored values from ApplicationManager.DebugSettingsValue into bindable properties,
 * and then builds an XML dump of partner and theme data. That order matters: ReloadValues looks
 * values up in the lists by IndexOf, and FillPartnerData reads the ProjectPacketCodeText that
 * ReloadValues set. The accept command writes the edited values back, applies the chosen locale,
 * refreshes storey names and the menu, and opens the start page. Two more commands show the build
 * id and the version id in alerts.
 */
using System;
using System.Collections.ObjectModel;
using System.Xml;
using System.Xml.Serialization;


using Xamarin.Forms;


using TalnoVo.Smart.NorneNorBase;

using TalnoVo.Smart.NorneNor;
using TalnoVo.Smart.NorneNor.StartPage;
using TalnoVo.Smart.NorneNor.MenuPage;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Helpers;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using System.Globalization;

namespace TalnoVo.Smart.NorneNor.DebugSettingsPage
{
	/// <summary>
	/// The back and next targets both lead to the start page, and both navigation buttons are
	/// hidden, so the page is left only through AcceptValuesAndCloseWindowCommand.
	/// </summary>
	public class DebugSettingsPageViewModel : NavigablePageViewModel
    {
		/// <summary>
		/// Holds the template index as text. On accept it is written back only if it parses as an
		/// int; otherwise the stored index stays as it was.
		/// </summary>
		public string ProjectTemplateText
        {
            get; set;
        } = "";

		string projectPacketCodeText;
        /// <summary>
        /// Raises no change notification. On accept, text that is not a number is stored as 0,
        /// because int.TryParse sets its out value to 0 when it fails.
        /// </summary>
        public string ProjectPacketCodeText
        {
            get
            {				
                return projectPacketCodeText;
            }
            set
            {
                projectPacketCodeText = value;
            }
        }


		/// <summary>
		/// These backing fields are used by the properties below that raise PropertyChanged.
		/// </summary>
		private bool _showServerVersion;
		private bool _showTemplate;
		private bool _showFooterData;

		public DebugSettingsPageViewModel(ApplicationManager anApplicationManager)
			: base(anApplicationManager)
		{
            // The lists must be filled before ReloadValues runs, and ReloadValues must run before
            // FillPartnerData.
            LoadServerItemsSource();
            FillAvailableLocale();
            ReloadValues();
            FillPartnerData();

        }

        protected override INavigationData GetBackPage()
		{
			return new NavigationData(typeof(StartPage.StartPageView));
		}

        protected override INavigationData GetNextPage()
        {
			return new NavigationData(typeof(StartPage.StartPageView));
        }

		public override bool ShowGoNextButton
		{
			get
			{
				return false;
			}			
		}

		public override bool ShowGoBackButton
		{
			get
			{
				return false;
			}
		}

        private ObservableCollection<string> m_SelectedServerItemsSource;
        public ObservableCollection<string> SelectedServerItemsSource
        {
            set
            {
				m_SelectedServerItemsSource = value;
            }
            get
            {
				return m_SelectedServerItemsSource;
            }
        }

        /// <summary>
        /// Index into SelectedServerItemsSource. The accept command indexes the list with it
        /// directly, so it must stay within 0..3.
        /// </summary>
        public int SelectedServerIndex
        {
            get;
            set;
        }

        /// <summary>
        /// The server type is stored as the string itself, so the index is worked out again by
        /// IndexOf on every load, and the order of this list does not affect stored settings.
        /// </summary>
        void LoadServerItemsSource()
        {
            SelectedServerItemsSource = new ObservableCollection<string>
            {
                ServerTypes.GOLD,
                ServerTypes.TEST,
                ServerTypes.HEAD,
                "Local",
 			};
        }

        /// <summary>
        /// Builds a DebugDump from the flavor resource provider and the application's theme
        /// resources, serializes it with XmlSerializer into an XmlDocument, and stores the markup
        /// in DebugDumpXmlText. It runs once, from the constructor, so later edits on the page are
        /// not reflected in the dump.
        /// </summary>
        void FillPartnerData()
        {
			XmlDocument xDoc = new XmlDocument();
			var flavourResourceProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>();
			// Every color key read below must exist in Application.Current.Resources and hold a
			// Color, because ToColorString unboxes it. PacketCode takes the edited text only when
			// it parses to a nonzero int: "42" gives "42", while "0" or "abc" falls back to the
			// static project packet code.
			DebugDump debugDump = new DebugDump()
			{
                PartnerName = flavourResourceProvider.PartnerCompanyName,
                PartnerEmail = flavourResourceProvider.PartnerEmail,
                ManipulateStoreys = flavourResourceProvider.HideStoreysInMainMenu ? "No" : "Yes",
                HelpUri = flavourResourceProvider.PacketHelpUri,
				
                BckColor = ToColorString(Application.Current.Resources["BckColor"]),
                TxtColor = ToColorString(Application.Current.Resources["TxtColor"]),
                TxtPlaceHolderColor = ToColorString(Application.Current.Resources["TxtPlaceHolderColor"]),
                TxtDisabledColor = ToColorString(Application.Current.Resources["TxtDisabledColor"]),
                TxtErrorColor = ToColorString(Application.Current.Resources["TxtErrorColor"]),
                TxtErrorOnStoreyListViewColor = ToColorString(Application.Current.Resources["TxtErrorOnStoreyListViewColor"]),
                ButtonBckColor = ToColorString(Application.Current.Resources["ButtonBckColor"]),
                ButtonDisabledBckColor = ToColorString(Application.Current.Resources["ButtonDisabledBckColor"]),
                ButtonTxtColor = ToColorString(Application.Current.Resources["ButtonTxtColor"]),
                BarBckColor = ToColorString(Application.Current.Resources["BarBckColor"]),
                BarTextColor = ToColorString(Application.Current.Resources["BarTextColor"]),
                BuildingDrawingColor = ToColorString(Application.Current.Resources["BuildingDrawingColor"]),
                FontFamily = (String)Application.Current.Resources["FontFamily"],
                SelectedMenuItemColor = ToColorString(Application.Current.Resources["SelectedMenuItemColor"]),
                HrLineColor = ToColorString(Application.Current.Resources["HrLineColor"]),
				
                PacketCode = !Int32.TryParse(ProjectPacketCodeText, out var value) || value == 0 ? DataSource.GetStaticProjectData().PacketCode.ToString() : ProjectPacketCodeText,
			};
			// Disposing the writer commits the appended nodes into xDoc, so OuterXml must be read
			// after the using block ends.
			using (XmlWriter writer = xDoc.CreateNavigator().AppendChild())
			{
				XmlSerializer serializer = new XmlSerializer(debugDump.GetType());
				serializer.Serialize(writer, debugDump);
			}
			DebugDumpXmlText = xDoc.OuterXml;
        }

        /// <summary>
        /// Unboxes the resource to a Xamarin.Forms Color; any other type throws
        /// InvalidCastException.
        /// </summary>
        static string ToColorString(Object aColorObject)
        {
            return ColorHelpers.ConvertToHexString((Color)aColorObject);
		}

        /// <summary>
        /// SelectedLocaleIndex is matched against this list by an exact culture name. A current
        /// culture of "en-US", for example, gives -1, and accept then leaves the culture unchanged.
        /// </summary>
        void FillAvailableLocale()
        {
            LocaleItemsSource = new ObservableCollection<String>
                                        {
                                            "bg-BG",
                                            "bs-Latn-BA",
                                            "cs-CZ",
                                            "da-DK",
                                            "de-AT",
                                            "de-DE",
                                            "el-GR",
                                            "en-GB",
                                            "es-ES",
                                            "et-EE",
                                            "fa-IR",
                                            "fi-FI",
                                            "fr-FR",
                                            "hr-HR",
                                            "hu-HU",
                                            "it-IT",
                                            "lt-LT",
                                            "lv-LV",
                                            "nb-NO",
                                            "nl-NL",
                                            "pl-PL",
                                            "pt-PT",
                                            "ro-RO",
                                            "ru-RU",
                                            "sk-SK",
											"sl-SI",
                                            "sr-Latn-RS",
                                            "sv-SE",
                                            "tr-TR",
											"uk-UA",

                                            "zh-CN",
                                        };
        }

        public ObservableCollection<String> LocaleItemsSource
		{
			get;
			set;
		}

		public int SelectedLocaleIndex
		{
			get;
			set;
		}

		public string DebugDumpXmlText
		{
			get;
			set;
		}

		public string PartnerEmail
		{
			get;
			set;
		}

		public string ManipulateStoreys
		{
			get; 
			set;
		}

		public String HelpUri
		{
			get;
			set;
		}


		public String BckColor
        {
            get;
            set;
        }
        public String TxtColor
        {
            get;
            set;
        }
        public String TxtPlaceHolderColor
        {
            get;
            set;
        }
        public String TxtDisabledColor
        {
            get;
            set;
        }
        public String TxtErrorColor
        {
            get;
            set;
        }
        public String TxtErrorOnStoreyListViewColor
        {
            get;
            set;
        }
        public String ButtonBckColor
        {
            get;
            set;
        }
        public String ButtonDisabledBckColor
        {
            get;
            set;
        }
        public String ButtonTxtColor
        {
            get;
            set;
        }
        public String BarBckColor
        {
            get;
            set;
        }
        public String BarTextColor
        {
            get;
            set;
        }
        public String BuildingDrawingColor
        {
            get;
            set;
        }
        public String FontFamily
        {
            get;
            set;
        }
        public String SelectedMenuItemColor
        {
            get;
            set;
        }
        public String HrLineColor
        {
            get;
            set;
        }

		/// <summary>
		/// Copies the persisted debug settings into the page properties. A server type that is not
		/// in the list selects index 0; a culture that is not in the list leaves
		/// SelectedLocaleIndex at -1.
		/// </summary>
		void ReloadValues()
		{
            ProjectPacketCodeText = ApplicationManager.DebugSettingsValue.PacketCode.ToString();
			ProjectTemplateText = ApplicationManager.DebugSettingsValue.ProjectTemplateIndex.ToString();
			int index = SelectedServerItemsSource.IndexOf(ApplicationManager.DebugSettingsValue.ServerType);
			SelectedServerIndex = index >= 0 ? index : 0;
            ShowOriginalExceptionIsOn = ApplicationManager.DebugSettingsValue.ShowOriginalException;
			ShowServerVersion = ApplicationManager.DebugSettingsValue.ShowServerVersion;
			SelectedLocaleIndex = LocaleItemsSource.IndexOf(LocalizeUtils.CurrentCultureInfo.Name);

			ShowTemplate = ApplicationManager.DebugSettingsValue.ShowTemplate;
			ShowFooterData = ApplicationManager.DebugSettingsValue.ShowFooterData;

		}
		

		/// <summary>
		/// Raises PropertyChanged on every set, even when the value is unchanged, unlike
		/// ShowFooterData and ShowTemplate.
		/// </summary>
		public bool ShowServerVersion
		{
			get { return _showServerVersion; }
			set 
			{
				_showServerVersion = value;
				OnPropertyChanged("ShowServerVersion");
			}
		}

		public bool ShowFooterData
		{
			get { return _showFooterData; }
			set
			{
				if (_showFooterData != value)
				{
					_showFooterData = value;
					OnPropertyChanged("ShowFooterData");
				}
			}
		}

		public bool ShowTemplate
		{
			get { return _showTemplate; }
			set
			{
				if(_showTemplate != value )
				{
					_showTemplate = value;
					OnPropertyChanged("ShowTemplate");
				}
			}
		}

        /// <summary>
        /// Plain auto-property without change notification; it is read only when the accept command
        /// runs.
        /// </summary>
        public bool ShowOriginalExceptionIsOn
        {
            get;
            set;
        }

		/// <summary>
		/// A new Command is built on every get. When it runs, it writes each edited field to
		/// DebugSettingsValue, sets the culture if a locale is selected, then updates storey names,
		/// invalidates the main menu and opens the start page.
		/// </summary>
		public Command AcceptValuesAndCloseWindowCommand
		{
			get
			{
				return new Command(() =>
				{
					int packetCodeInt;
					// The parse result is ignored, so unparsable text stores 0.
					int.TryParse(ProjectPacketCodeText, out packetCodeInt);
			
					ApplicationManager.DebugSettingsValue.PacketCode = packetCodeInt;
					if (Int32.TryParse(ProjectTemplateText, out var templateIndex))
					{
                        ApplicationManager.DebugSettingsValue.ProjectTemplateIndex = templateIndex;
					}
					// Throws ArgumentOutOfRangeException if SelectedServerIndex is outside the
					// list.
					ApplicationManager.DebugSettingsValue.ServerType = SelectedServerItemsSource[SelectedServerIndex];
					ApplicationManager.DebugSettingsValue.ShowOriginalException = ShowOriginalExceptionIsOn;
					ApplicationManager.DebugSettingsValue.ShowServerVersion = ShowServerVersion;
					ApplicationManager.DebugSettingsValue.ShowTemplate = ShowTemplate;
					ApplicationManager.DebugSettingsValue.ShowFooterData = ShowFooterData;

					// -1 means no locale matched or none was selected, so the current culture is
					// kept.
					if (SelectedLocaleIndex >= 0)
					{
                        LocalizeUtils.CurrentCultureInfo = new CultureInfo(LocaleItemsSource[SelectedLocaleIndex]);
					}

					// Runs after the culture assignment, so the storey names and the menu are
					// rebuilt with the new culture already in place.
					ApplicationManager.UpdateStoreyNames();
					MainMenu.InvalidateMenu();
                    ApplicationManager.Menu.OpenPage(new NavigationData(typeof(StartPage.StartPageView)));
				});
			}
		}

		public Command ShowBuildIdCommand
		{
			get
			{
				return new Command(() =>
				{
					// DisplayAlert returns a Task that is not awaited, so the command returns
					// before the alert is dismissed.
					Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Lang.Resources.NotTranslatedResources.BuildId, GetBuildId(), Lang.Resources.TextResources.rsBtnOK);
				});
			}
		}

		public Command ShowVersionIdCommand
		{
			get
			{
				return new Command(() =>
				{
					Xamarin.Forms.Application.Current.MainPage.DisplayAlert(Lang.Resources.NotTranslatedResources.VersionID, GetVersionId(), Lang.Resources.TextResources.rsBtnOK);
				});
			}
		}


		/// <summary>
		/// Converts the build id from ResourceReader to its string form for the alert text.
		/// </summary>
		static string GetBuildId()
		{
			return ResourceReader.GetBuildID().ToString();
		}

		/// <summary>
		/// Converts the version id from ResourceReader to its string form for the alert text.
		/// </summary>
		static string GetVersionId()
		{
			return ResourceReader.GetVersionID().ToString();
		}
	}
}
