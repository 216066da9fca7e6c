/*
 * Backs the results page: it lazily loads the project's calculation result, its error entries and
 * its result files from DataSource, and exposes button states and commands to the view. It also
 * runs a server round trip that either recalculates or sends the project by email. Calculate and
 * SendProjectAsEmail both first require some storey with a room, then disable the buttons, set
 * WaitText and call PerformCalculationOnServer, which re-enables them once the response is
 * handled. A successful recalculation writes the response to the database, stamps
 * LastCalculationDate and clears the three cached fields, so the next getter reads fresh data.
 * Selecting an error navigates to the page of the first item it names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Communication;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.DependencyServices;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.ResultsPage
{
	using System.Diagnostics;
	using System.Windows.Input;
							 
	// ReSharper disable once InconsistentNaming
	internal class ResultsPageViewModel : NavigablePageViewModel
	{
		/// <summary>
		/// Filled on first read by CalcResultInfo and reset to null after a successful
		/// recalculation, so the next read queries DataSource again.
		/// </summary>
		private CalcResultInfo _calcResultInfo;

		/// <summary>
		/// Cached error array, reset together with _calcResultInfo after a successful
		/// recalculation.
		/// </summary>
		private Error[] _errorEntries;

		/// <summary>
		/// Cached result files for the project, reset after a successful recalculation.
		/// </summary>
		private IEnumerable<ResultsFileInfo> _resultsFileInfoList;

		private ICommand _calculateCommand;
					
		/// <summary>
		/// Stored enable flags start true; several getters below combine them with data checks, so
		/// a true flag alone does not always enable a button.
		/// </summary>
		private bool _isCalculateBtnEnabled = true;
		
        private bool _isCalculationOnServer;

        private string _waitText;

        private ICommand _showPdfFileCommand;

        private bool _isShowMaterialsBtnEnabled = true;
        
        private bool _isShowParametersBtnEnabled = true;

		private ICommand _showDiagnosticsCommand;

		private bool _isShowDiagnosticsBtnEnabled = true;
        
        private Error _selectedError;

		private ICommand _sendProjectCommand;

		private bool _isSendProjectBtnEnabled = true;

        private bool _isErrorListViewVisible;

        private IFlavorResourceProvider _flavorResProvider;

		public ResultsPageViewModel(ApplicationManager anApplicationManager)
			: base(anApplicationManager)
		{
		}

		protected override INavigationData GetBackPage()
		{
			// Back leads to the project page, while GetNextPage returns null and ShowGoNextButton
			// is false, so this page has no forward step.
			return new NavigationData(typeof(ProjectPageView));
		}

		protected override INavigationData GetNextPage()
		{
			return null;
		}

		public override bool ShowGoNextButton
		{
			get { return false; }
		}

		public string Title
		{
			get { return TextResources.ResultModuleTitle.ToUpper(); }
		}

		private CalcResultInfo CalcResultInfo
		{
			// Loaded for the current ProjectId on first access and kept until
			// PerformCalculationOnServer clears the field.
			get { return _calcResultInfo ?? (_calcResultInfo = DataSource.GetCalcResultInfoForProject(ProjectId)); }
		}

		public Error[] ErrorEntries
		{
			[DebuggerStepThrough]
			get
			{
				// Reading this also loads CalcResultInfo, whose Id selects the errors; the array
				// form lets repeated Any calls reuse the loaded entries.
				return _errorEntries ?? (_errorEntries = DataSource.GetAllErrorsForCalcResultInfo(CalcResultInfo.Id).ToArray());
			}
		}

		private IEnumerable<ResultsFileInfo> ResultsFileInfoList
		{
			// Cached as returned; the Materials and Parameters button getters and
			// IsResultOutOfDate all enumerate this same instance.
			get { return _resultsFileInfoList ?? (_resultsFileInfoList = DataSource.GetAllResultsFileInfosForProject(ProjectId)); }
		}

		private IFlavorResourceProvider FlavorResProvider
		{
			// Resolved once through the singleton's dependency service provider, not through the
			// constructor argument.
			get { return _flavorResProvider ?? (_flavorResProvider = ApplicationManagerSingleton.Current.DependencyServiceProvider.Get<IFlavorResourceProvider>()); }
		}

		#region Calculate button

		public ICommand CalculateCommand
		{
			[DebuggerStepThrough]
			get
			{
				// Created once and reused, so the view keeps binding to the same command instance.
				return _calculateCommand ?? (_calculateCommand = new Command(() =>
				{
				    Calculate();
				}
				));
			}
		}

		public bool IsCalculateBtnEnabled
		{
			set
			{
				// The equality guard keeps an unchanged value from raising a change notice.
				if (_isCalculateBtnEnabled == value) return;
				_isCalculateBtnEnabled = value;
				OnPropertyChanged(nameof(IsCalculateBtnEnabled));
			}
			[DebuggerStepThrough]
			get { return _isCalculateBtnEnabled; }
		}

		#endregion Calculate button

		#region calculate and send project button group

        public bool IsCalculationOnServer
        {
            set
            {
                if (_isCalculationOnServer == value) return;
                _isCalculationOnServer = value;
                OnPropertyChanged(nameof(IsCalculationOnServer));
				// A view bound to IsCalculateBtnEnabled re-reads it whenever the server state
				// flips.
				OnPropertyChanged(nameof(IsCalculateBtnEnabled));
            }
            [DebuggerStepThrough]
            get { return _isCalculationOnServer; }
        }

		/// <summary>
		/// Set to the Calculating or SendingProject text just before a server call starts.
		/// </summary>
		public string WaitText
		{
			set
			{
				if (_waitText == value) return;
				_waitText = value;
				OnPropertyChanged(nameof(WaitText));
			}
			[DebuggerStepThrough]
			get { return _waitText; }
		}

		#endregion calculate and send project button group

		#region Material and Parameter buttons

		public ICommand ShowPdfFileCommand
		{
			[DebuggerStepThrough]
			get
			{
				// The bound command parameter chooses the file to open, for example
				// ResultFileType.Materials.
				return _showPdfFileCommand ?? (_showPdfFileCommand = new Command<ResultFileType>(ShowPdfFile));
			}
		}

		public bool IsShowMaterialsBtnEnabled
		{
			set
			{
                if (_isShowMaterialsBtnEnabled == value) return;
				_isShowMaterialsBtnEnabled = value;
				OnPropertyChanged(nameof(IsShowMaterialsBtnEnabled));
			}
			[DebuggerStepThrough]
			get
            {
				// The getter re-checks the cached list on every read, so the button stays disabled
				// while no Materials file exists, whatever the stored flag says.
				return _isShowMaterialsBtnEnabled && ResultsFileInfoList.Any(rfi => rfi.ResultFileType == ResultFileType.Materials);
			}
		}
		
		public bool IsShowParametersBtnEnabled
		{
			set
			{
				if (_isShowParametersBtnEnabled == value) return;
				_isShowParametersBtnEnabled = value;
				OnPropertyChanged(nameof(IsShowParametersBtnEnabled));
			}
			[DebuggerStepThrough]
			get
            {
				// Same rule as the Materials button, but for a Parameters file.
				return _isShowParametersBtnEnabled && ResultsFileInfoList.Any(rfi => rfi.ResultFileType == ResultFileType.Parameters);
			}
		}

		#endregion Material and Parameter buttons

		#region Diagnostics button

		public ICommand ShowDiagnosticsCommand
		{
			[DebuggerStepThrough]
			get
			{
				return _showDiagnosticsCommand ?? (_showDiagnosticsCommand = new Command(() =>
				{
				    ShowDiagnostics();
				}
				));
			}
		}

		public bool IsShowDiagnosticsBtnEnabled
		{
			[DebuggerStepThrough]
			get
			{
				// Requires at least one error entry, so a read here loads ErrorEntries and
				// CalcResultInfo if they are not cached yet.
				return _isShowDiagnosticsBtnEnabled && ErrorEntries.Any();
			} 
			set
			{
				if (_isShowDiagnosticsBtnEnabled == value) return;
				_isShowDiagnosticsBtnEnabled = value;
				OnPropertyChanged(nameof(IsShowDiagnosticsBtnEnabled));
            }
		}
		
        public Error SelectedError
        {
            set
            {
                if (_selectedError == value) return;
                _selectedError = value;
                // Navigation runs before the change notice, and SelectPageByError may clear
                // _selectedError directly, in which case the notice reports null.
                SelectPageByError(_selectedError);
                OnPropertyChanged(nameof(SelectedError));
            }
			[DebuggerStepThrough]
            get { return _selectedError; }
        }

        #endregion Diagnostics button

		#region Send project button

		public ICommand SendProjectCommand
		{
			[DebuggerStepThrough]
			get
			{
				return _sendProjectCommand ?? (_sendProjectCommand = new Command(()=>
				{
					SendProjectAsEmail();
				}
				));
			}
		}

		public bool IsSendProjectBtnEnabled
        {
            set
            {
                if (_isSendProjectBtnEnabled == value) return;
                _isSendProjectBtnEnabled = value;
                OnPropertyChanged(nameof(IsSendProjectBtnEnabled));
            }
            [DebuggerStepThrough]
            get { return _isSendProjectBtnEnabled; }
        }

		#endregion Send project button

		/// <summary>
		/// Out of date only when a calculation was recorded (date above DateTime.MinValue), the
		/// project changed after it and result files exist; calculated at T1 and edited at a later
		/// T2 with files gives true, while never calculated gives false.
		/// </summary>
		public bool IsResultOutOfDate
		{
		    [DebuggerStepThrough]
			get
			{
			    var projData = DataSource.GetProjectDataForProject(ProjectId);
			    return (projData.LastCalculationDate > DateTime.MinValue) && 
                    (projData.LastCalculationDate < projData.LastModificationDate) &&
                    ResultsFileInfoList.Any();
			}
		}

        public bool IsErrorListViewVisible
		{
		    set
		    {
		        if (_isErrorListViewVisible == value) return;
		        _isErrorListViewVisible = value;
		        OnPropertyChanged(nameof(IsErrorListViewVisible));
		    }
			[DebuggerStepThrough]
			get { return _isErrorListViewVisible; }
		}

		#region private methods

		private void Calculate()
		{
            // When no room exists, ValidateData has already shown its toast and nothing else
            // happens.
            if (ValidateData())
            {
                WaitText = TextResources.Calculating;
                ChangeButtonStatusesWhenStartCalculationOnServer(true);
                // Passing false, false asks for a recalculation without any email.
                PerformCalculationOnServer(false, false);
            }
		}

        private bool ValidateData()
        {
            // Storeys are walked in order and the walk stops at the first one with a room; a
            // project with no storeys, or only empty ones, fails.
            foreach (var storey in DataSource.GetAllStoreysForProjectOrdered(ProjectId))
            {
                if (DataSource.GetAllRoomsForStorey(storey.Id).Any())
                    return true;
            }

            ToastManager.ShowToastShort(TextResources.ErrorMessageNoRooms);
            return false;
        }

        private void ShowPdfFile(ResultFileType aResultFileType)
        {
            var resultsFileInfo = ResultsFileInfoList.FirstOrDefault(rfi => rfi.ResultFileType == aResultFileType);

            // The button getters disable a button whose file type is absent from the cached list,
            // so this throw is reached only if the command runs anyway.
            if (resultsFileInfo == null) throw new Exception("No ResultFile found");

            var fileProvider = ApplicationManager.DependencyServiceProvider.Get<IFileProvider>();

            // The stored bytes are written under the provider's root directory with the stored
            // file name, then opened from that path, so each view rewrites the file.
            var filePath = Path.Combine(fileProvider.GetRootDirectory(), resultsFileInfo.ResultFileName);

            fileProvider.SaveFile(resultsFileInfo.ResultFileBytes, filePath);

            try
            {
                // A failure may come back through the callback or as a thrown exception; both
                // paths end in the same toast.
                fileProvider.OpenPdfFile(filePath, OnNoPdfApplicationException);
            }
            catch (Exception exc)
            {
                OnNoPdfApplicationException(exc);
            }
        }

		private void OnNoPdfApplicationException(Exception exc)
		{
			// The debug setting switches the toast from the localized message to the full
			// exception text.
			ToastManager.ShowToastShort(ApplicationManager.DebugSettingsValue.ShowOriginalException ?
				exc.ToString() : TextResources.ErrorNoPdfApplication);
		}

		private void ShowDiagnostics()
        {
            IsErrorListViewVisible = !IsErrorListViewVisible;
            // Raising ErrorEntries makes the list re-read the array, which may have been reloaded
            // since the last recalculation.
            OnPropertyChanged(nameof(ErrorEntries));
        }

        private void SelectPageByError(Error anError)
        {
            if (anError == null) return;
            // ItemIds is comma separated and only its first entry counts: "12,40" navigates for
            // item 12, while "0" or a non-numeric entry clears the selection and hides the list.
            if (int.TryParse(anError.ItemIds.Split(',').FirstOrDefault(), out var itemId) && (itemId != 0))
            {
                var navigationData = NavigatorManager.GetPageNavigationData(DataSource, itemId);

                // The page opens only when a target exists and ValidatePage allows moving there;
                // otherwise the selection is dropped as in the parse-failure branch.
                if ((navigationData != null) && ValidatePage(NavigationDirection.Both, navigationData.TargetType))
                {
                    ApplicationManager.Menu.OpenPage(navigationData);
                }
                else
                {
                    // Clearing the field directly skips the setter, whose own change notice runs
                    // after this method returns.
                    _selectedError = null;
                    IsErrorListViewVisible = false;
                }
            }
            else
            {
                _selectedError = null;
                IsErrorListViewVisible = false;
            }
        }

        /// <summary>
        /// Declared async void so it can await the confirmation dialog; the command starts it
        /// without awaiting it.
        /// </summary>
        private async void SendProjectAsEmail()
        {
            if (ValidateData())
            {
                if (ValidateEmails())
                {
                    // Mail goes only to the designer when the stored result has an exception
                    // message or no result files exist.
                    var sendMailOnlyToDesigner = (!string.IsNullOrEmpty(CalcResultInfo.ExceptionMessage)) ||
                                                 (!ResultsFileInfoList.Any());

                    if (sendMailOnlyToDesigner)
                    {
                        // In that case a designer address is required, even if a client email is
                        // set.
                        if (string.IsNullOrEmpty(DataSource.GetStaticProjectData().DesignerEmailAddresses))
                        {
                            ToastManager.ShowToastShort(TextResources.ErrorEmailAddressIsUndefined);
                            return;
                        }

                        var msg = string.Format(TextResources.WyslaniePlikuNieprzeliczonegoLubZBledami, DataSource.GetStaticProjectData().DesignerEmailAddresses);

                        // The partner notice is added only when the flavor defines a partner
                        // email, and that email is also passed into the calculation request.
                        if (!string.IsNullOrEmpty(FlavorResProvider.PartnerEmail))
                        {
                            msg += $"\r\n{string.Format(TextResources.ProjektBedzieTezWyslanyDo, FlavorResProvider.PartnerCompanyName)}";
                        }
                        
                        var userAnswer = await Application.Current.MainPage.DisplayAlert(string.Empty, msg, TextResources.rsBtnOK, TextResources.rsBtnCancel);

                        // Cancelling returns before any button state or WaitText changes.
                        if (!userAnswer)
                        {
						    return;
                        }
                    }

                    WaitText = TextResources.SendingProject;
                    ChangeButtonStatusesWhenStartCalculationOnServer(true);
                    PerformCalculationOnServer(true, sendMailOnlyToDesigner);
                }
                else
                {
                    ToastManager.ShowToastShort(TextResources.ErrorEmailAddressIsUndefined);
                }
            }
        }


        private bool ValidateEmails()
        {
            // Passes when either the client email or the designer addresses are non-empty;
            // SendProjectAsEmail decides which recipients are used.
            if (!string.IsNullOrEmpty(DataSource.GetProjectDataForProject(ProjectId).ClientEmail) ||
                !string.IsNullOrEmpty(DataSource.GetStaticProjectData().DesignerEmailAddresses))
            {
                return true;
            }

            return false;
        }

        private void ChangeButtonStatusesWhenStartCalculationOnServer(bool anIsCalculationOnServer)
        {
            // The error list is hidden both when a server call starts and when it ends.
            IsErrorListViewVisible = false;

            IsShowDiagnosticsBtnEnabled = !anIsCalculationOnServer;
            IsCalculateBtnEnabled = !anIsCalculationOnServer;
            IsShowMaterialsBtnEnabled = !anIsCalculationOnServer;
            IsShowParametersBtnEnabled = !anIsCalculationOnServer;
            IsSendProjectBtnEnabled = !anIsCalculationOnServer;

            // Set last because its setter also raises the change for IsCalculateBtnEnabled.
            IsCalculationOnServer = anIsCalculationOnServer;
        }

        /// <summary>
        /// async void, so callers continue at once; the buttons stay disabled until the last line
        /// re-enables them after the response is handled.
        /// </summary>
        private async void PerformCalculationOnServer(bool aSendMail, bool aSendMailOnlyToDesigner)
        {
            // The server type from the debug settings selects the service configuration before the
            // request is built.
            MobileServiceReference.ConfigurationName = ApplicationManager.DebugSettingsValue.ServerType;

            var calculationRequest = RequestAndResponseManager.CreateCalculationRequest(DataSource, ProjectId, ApplicationManager.DebugSettingsValue, aSendMail, 
                aSendMailOnlyToDesigner, LocalizeUtils.CurrentCultureInfo.Name, ApplicationManager.OSVersionInfo.OSName, ApplicationManager.OSVersionInfo.OSVersion, FlavorResProvider.PartnerEmail);

            var response = await PerformCommunicationAndCheckStatus<MobileAppCalculationRequest, MobileAppCalculationResult>("getcalculationresult", calculationRequest);

            if (response.Succeed)
            {
                if (!aSendMail)
                {
                    // Only a recalculation stores the response; an email run leaves the stored
                    // results untouched.
                    RequestAndResponseManager.WriteCalculationResultToDB(DataSource, ProjectId, response);

                    try
                    {
                        // Suppressing the modification stamp during this save keeps
                        // LastCalculationDate equal to LastModificationDate, so IsResultOutOfDate
                        // reads false afterwards; the finally block restores the flag even if Save
                        // throws.
                        DataSource.DisableSettingLastModificationDate = true;
                        var proj = DataSource.GetProjectDataForProject(ProjectId);
                        if (proj != null)
                        {
                            proj.LastCalculationDate = proj.LastModificationDate;
                        }

                        DataSource.Save();
                    }
                    finally
                    {
                        DataSource.DisableSettingLastModificationDate = false;
                    }

                    // Clearing the caches makes the next getter reads pick up the result that was
                    // just written.
                    _calcResultInfo = null;
                    _errorEntries = null;
                    _resultsFileInfoList = null;
                    
                    OnPropertyChanged(nameof(IsResultOutOfDate));
                    OnPropertyChanged(nameof(PerformCalculationOnServer));
                }
                else
                {
                    ShowEmailSentInfo(response.SendMailSuccess);
                }

                if (!aSendMail)
                {
                    // Any level 0 entry triggers the error alert, and reading ErrorEntries here
                    // refills the cache cleared above.
                    if (ErrorEntries.Any(e => e.Level == 0))
                    {
                        await Application.Current.MainPage.DisplayAlert(TextResources.cErrorString, TextResources.CalcStatusErrors, TextResources.rsBtnOK);
                    }
                }
            }
            else
            {
                // On failure the server's exception message is shown and nothing is written.
                await Application.Current.MainPage.DisplayAlert(_flavorResProvider.AppName, response.ResultInfo.ExceptionMessage, TextResources.rsBtnOK);
            }

            // Runs after both the success and failure branches, re-enabling the buttons and
            // clearing the server flag.
            ChangeButtonStatusesWhenStartCalculationOnServer(false);
        }

        private static void ShowEmailSentInfo(bool aSendMailSuccess)
        {
            // Success gives a short toast, while failure shows a dialog that is not awaited.
            if (aSendMailSuccess)
            {
                ToastManager.ShowToastShort(TextResources.SendingMessageSuccessful);
            }
            else
            {
                Application.Current.MainPage.DisplayAlert(TextResources.cErrorString, Environment.NewLine + TextResources.SendingMessageFailure, TextResources.rsBtnOK);
            }
        }

        #endregion private methods
    }
}
