namespace TalnoVo.Smart.NorneNor.StartPage
{
    using TalnoVo.Smart.NorneNorBase;

    /// <summary>
    /// Klasa widoku strony startowej
    /// </summary>
    public partial class StartPageView : CustomPageView
    {
        public StartPageView(INavigationData aNavigationData) : base(aNavigationData)
        {
            // Named controls and bindings must exist before the view model is created and bound
            // below.
            InitializeComponent();

            // Metoda bazowa nie utworzyła jeszcze VM dla tego widoku
            // (VM gotowy, dopiero tutaj uzyskujemy dostęp do metody wirtualnej
            // zwracającej VM dla tej klasy)
            CreateAndBindPageViewModel();
        }

        /// <summary>
        /// Called from the constructor after InitializeComponent; both parameters are ignored, so
        /// every start page gets the same view model.
        /// </summary>
        protected override BaseSmartViewModel CreatePageViewModel(int anId, object aAdditionalData)
        {
            return new StartPageViewModel(ApplicationManagerSingleton.Current);
        }
    }
}
