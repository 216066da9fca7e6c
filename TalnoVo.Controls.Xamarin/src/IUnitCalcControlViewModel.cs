namespace TalnoVo.Controls
{
    using System.Windows.Input;

    /// <summary>
    /// Implements View Model part of MVVM pattern.
    /// </summary>
    public interface IUnitCalcControlViewModel
    {
        bool IsUnitVisible { get; }

        bool IsPencilAutoVisible { get; }

        string Unit { get; }

        /// <summary>
        /// Gets or sets the IsAuto state for the VM.
        /// If None, then sets then manual state. Otherwise, set
        /// the calculation state to either Auto when true or None otherwise.
        /// </summary>
        bool IsAuto { get; set; }

        /// <summary>
        /// Command raised when the IsAuto state is toggled.
        /// </summary>
        ICommand IsAutoChangedCmd { get; }

        /// <summary>
        /// Size request for the pencil/auto indicator shown when IsPencilAutoVisible is true.
        /// </summary>
        int PencilAutoWidthRequest { get; }

        int PencilAutoHeightRequest { get; }
    }
}
