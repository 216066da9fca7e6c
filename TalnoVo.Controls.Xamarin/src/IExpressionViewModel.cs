namespace TalnoVo.Controls
{
    using System;
    using System.ComponentModel;
    using System.Windows.Input;

    public interface IExpressionViewModel : INotifyPropertyChanged, IUnitCalcControlViewModel
    {
        ICommand UnitChanged { get; }

        double Value { get; set; }

        string Format { get; }

        /// <summary>
        /// Expected to reflect the outcome of ValidationRule for the current Value.
        /// </summary>
        bool IsValid { get; }

        /// <summary>
        /// Test applied to a candidate value; true means the value is accepted.
        /// </summary>
        Func<double, bool> ValidationRule { get; }

        /// <summary>
        /// Settable so the message can be replaced at runtime.
        /// </summary>
        string ValidationErrorMessage { get; set; }

        /// <summary>
        /// Gets called when the control is switching between edit/display mode.
        /// Control goes to edit mode whenever the cursor is above the control.
        /// When in edit mode, the control has a pen-like control that indicates
        /// that the value can be edited (and GUI disambiguates the sketch/input mode).
        /// </summary>
        void SetEditMode(bool anEditModeEnabled);
    }
}
