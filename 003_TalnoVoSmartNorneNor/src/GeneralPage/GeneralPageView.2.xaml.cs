using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TalnoVo.Smart.NorneNor.CustomControls;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Essentials;
using Xamarin.Forms;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;
using TalnoVo.Smart.NorneNor.GeneralPage.Models;
using TalnoVo.Smart.NorneNor.MenuPage;
using TalnoVo.Smart.NorneNor.WizardPage.Layers.Selection;
using TalnoVo.Smart.Utilities.Utils;

namespace TalnoVo.Smart.NorneNor.GeneralPage
{
    public partial class GeneralPageView : CustomPageView, IDisposable
    {
        #region ctor

        /// <summary>
        /// The view model must exist before SetupDatePicker runs, so binding happens right after
        /// InitializeComponent and before picker setup.
        /// </summary>
        public GeneralPageView(INavigationData aNavigationData)
          : base(aNavigationData)
        {
            InitializeComponent();
            CreateAndBindPageViewModel(0, aNavigationData.AdditionalData);
            SetupDatePicker();
        }

        #endregion ctor

        #region methods

        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            var result = new GeneralPageViewModel(ApplicationManagerSingleton.Current, aAdditionalData);
            // Subscribed here and removed in Dispose; without the removal the view model keeps
            // this page alive through the handler.
            result.PropertyChanged += OnPipeSpacingsListChanged;

            return result;
        }

        public override void Dispose()
        {
            GeneralPageViewModel vmodel = PageViewModel as GeneralPageViewModel;
            if (vmodel != null)
            {
                vmodel.PropertyChanged -= OnPipeSpacingsListChanged;
            }
            base.Dispose();
        }

        /// <summary>
        /// Copies view-model changes onto controls that are set from code rather than bound: the
        /// spacing list and the screed picker.
        /// </summary>
        private void OnPipeSpacingsListChanged(object anObject, PropertyChangedEventArgs anArgs)
        {
            if (anArgs.PropertyName == GeneralPageViewModel.PIPE_SPACING_PROPERTY_NAME)
            {
                var aModel = (GeneralPageViewModel)anObject;
                availableSpacings.Value = aModel.PipeSpacing;
            }
            if (anArgs.PropertyName == GeneralPageViewModel.MIN_SCREED_THICKNESS_PROPERTY_NAME)
            {
                var aModel = (GeneralPageViewModel)anObject;
                // ItemsSource is replaced before SelectedItem so the selection is looked up in the
                // new list; the other order can drop it.
                ScreedPicker.ItemsSource = aModel.MinScreedThicknessSource;
                ScreedPicker.SelectedItem = aModel.MinScreedThickness;
            }
        }

        public static void SetErrorVisibility(EntryWithSetError anEntry, bool aValue, Action aAction)
        {
            if (aValue)
            {
                aAction();
            }
            anEntry.ShowBorderError = aValue;
        }

        /// <summary>
        /// Opens the mail composer with a copy request for the current package, then records the
        /// address in the sent-mail file whether or not composing succeeded.
        /// </summary>
        private async void OpenEmailForm (string aEmail)
        {
            string subject = ApplicationManagerSingleton.Current.CurrentProject.PackageName +" aplikacja";

            var message = new EmailMessage
            {
                Subject = subject,
                Body = $"Proszę o przesłanie kopii systemu {subject} , który używam do obliczeń dla projektu: <br/> {projectNameEntry.Text}",
                BodyFormat = EmailBodyFormat.Html,
                To = new List<string> { aEmail }
            };
            try
            {
                await Email.ComposeAsync(message);
            }
            catch (FeatureNotSupportedException fbsEx)
            {
                // email is not supported on this device
                await DisplayAlert("", (string)Language.LookupText("EMAIL_NOT_SUPPORTED"), "OK");
            }
            catch (Exception ex)
            {
                // some other exception occurred
                await DisplayAlert("", (string)Language.LookupText("EMAIL_NOT_SAVED"), "OK");
            }
            finally {
                // Errors reading or writing the sent-mail file are swallowed, so a missing file
                // means nothing is recorded and the user sees no error.
                try
                {
                    string someText = System.IO.File.ReadAllText(PackageStorageManager.SavedSentEMailFile);
                    // Addresses are stored separated by ';'. A substring test also counts an
                    // address that is part of a longer stored one as already present.
                    if (!someText.Contains(aEmail))
                    {
                        System.IO.File.AppendAllText(PackageStorageManager.SavedSentEMailFile, aEmail + ';');
                    }
                }
                catch(Exception ex)
                {
                }
            }
        }

        /// <summary>
        /// Builds the choice list from the ';'-separated text plus the partner e-mail, with empty
        /// entries and duplicates removed. The action sheet is shown even when the list is empty or
        /// reading failed.
        /// </summary>
        private async void GetEmailAddressFromList ()
        {
            string strText = "";
            List<string> aEmailArray = new List<string>();
            string[] array;
            try
            {
                var act = StringProvider.AsActual(ApplicationManagerSingleton.Current.CurrentProject.PackageName);
                strText = act;

                array = strText.Split(';');
                foreach (string value in array)
                {
                    if (!String.IsNullOrEmpty(value)) aEmailArray.Add(value);
                }

                if (!String.IsNullOrEmpty(ApplicationManagerSingleton.Current.CurrentProject.PartnerEmail))
                    aEmailArray.Add(ApplicationManagerSingleton.Current.CurrentProject.PartnerEmail);
            }
            catch (Exception ex)
            {
            }

            finally
            {
                PickerOption[] aEmailOption = aEmailArray.Distinct().Select(
                       aEmail => new PickerOption(aEmail, aEmail)).ToArray();

                // The result is passed on unchecked, so the cancel text or a null result also
                // reaches OpenEmailForm.
                string action = await DisplayActionSheet((string)Language.LookupText("SEND_LINK"), "Anuluj", null, aEmailOption);
                OpenEmailForm(action);
            }

        }

        #endregion
    }
}
