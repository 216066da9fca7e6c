/*
 * Xamarin.Forms page that binds a GeneralPageViewModel built from the application manager
 * singleton. When the menu reports that the previously opened page was of this same type, the page
 * jumps its scroll view to a bottom spacer whenever its size changes. Dispose detaches that
 * handler after base disposal.
 */
using System;
using TalnoVo.Smart.NorneNorBase;
using Plugin.Media;
using Plugin.Media.Abstractions;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using TalnoVo.Smart.NorneNor.CustomControls;
using Xamarin.Essentials;

namespace TalnoVo.Smart.NorneNor.GeneralPage
{
	public partial class GeneralPageView : CustomPageView, IDisposable
	{
		public GeneralPageView(INavigationData aNavigationData) : base()
		{
			InitializeComponent();


            // The override below ignores both the id and the extra data.
            CreateAndBindPageViewModel(0, null);

            // Without this match the handler is never attached, so the page keeps its default
            // scroll position.
            if (ApplicationManagerSingleton.Current.Menu.GetPrevOpenedPageType() == GetType())
                SizeChanged += GeneralPageView_SizeChanged;
        }

        private void GeneralPageView_SizeChanged(object sender, EventArgs e)
        {
            ScrollToBottom();
        }

        public new void Dispose()
        {
            base.Dispose();
            SizeChanged -= GeneralPageView_SizeChanged;
        }

        public async void ScrollToBottom()
        {
            // The jump is not animated and aligns the spacer's end with the viewport end.
            await MainPageScrollView.ScrollToAsync(AvailableSpacingsBoxViewControl, ScrollToPosition.End, false);
        }

        public ScrollView MainPageScrollView
        {
            get
            {
                return mainScroll;
            }
        }

        public BoxView AvailableSpacingsBoxViewControl
        {
            get
            {
                return availableSpacingsBoxView;
            }
        }

        /// <summary>
        /// Passes null navigation data, which the main constructor never reads.
        /// </summary>
        public GeneralPageView() : this(null)
		{ }

		protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
		{
			return new GeneralPageViewModel(ApplicationManagerSingleton.Current);
		}
	}

}
