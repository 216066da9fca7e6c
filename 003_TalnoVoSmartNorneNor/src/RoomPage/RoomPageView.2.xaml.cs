using System;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using TalnoVo.Smart.Core;
using TalnoVo.Smart.Core.Enums;
using TalnoVo.Smart.Core.Services;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNorBase.Utils;
using TalnoVo.Smart.Lang;

namespace TalnoVo.Smart.NorneNor.RoomPage
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class RoomPageView : CustomPageView, IDisposable
    {
		/// <summary>
		/// Constructor
		/// </summary>
        public RoomPageView()
        {
            // Builds the controls declared in the page's XAML; named elements stay null until this
            // runs, so any setup touching them must come after.
            InitializeComponent();
        }
    }
}
