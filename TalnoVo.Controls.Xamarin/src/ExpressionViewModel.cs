/*
 * Wraps an IExpressionSimple model for a numeric input control. Setting Value clamps the number to
 * the model's range, stores it, rebuilds ValueAsText and reruns the optional validation rule.
 * IsAuto switches the model's auto mode: turning it on copies ValueAuto into Value, and storing
 * any other value turns it off. ValueAsText shows SpecialTextForAuto in auto mode unless
 * SetEditMode has marked the control as being edited.
 */
using TalnoVo.Controls.Utils;
using System;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class ExpressionViewModel : BaseViewModel, IExpressionViewModel, IUnitCalcControlViewModel, IPropertyChangedForcable
    {
        #region Constructor Methods
        /// <summary>
        /// Runs the validation rule once against the model's current value, so IsValid starts out
        /// matching it; with no model, Value reads NaN and the rule receives NaN.
        /// </summary>
        private ExpressionViewModel(
            IExpressionSimple anExpressionSimple,
            bool anIsUnitVisible,
            bool anIsPencilAutoVisible,
            bool aIsPencilAutoPlaceVisible,
            bool anUseSpecialTextForAuto,
            string aSpecialTextForAuto,
            Func<double, bool> aValidationRule)
        {
            ExpressionSimple = anExpressionSimple;
            IsUnitVisible = anIsUnitVisible;
            IsPencilAutoVisible = anIsPencilAutoVisible;
            IsPencilAutoPlaceVisible = aIsPencilAutoPlaceVisible;
            UseSpecialTextForAuto = anUseSpecialTextForAuto;
            SpecialTextForAuto = aSpecialTextForAuto;
            ValidationRule = aValidationRule;
            if (ValidationRule != null)
            {
                IsValid = ValidationRule(Value);
            }
        }

        /// <summary>
        /// Code outside the class must create instances here, because the constructor is private.
        /// The defaults give a visible pencil in a visible place, no unit, no special auto text and
        /// no validation. anUseSpecialValueForAuto feeds UseSpecialTextForAuto.
        /// </summary>
        public static IExpressionViewModel CreateExpressionViewModel(
            IExpressionSimple anExpressionSimple,
            bool anIsUnitVisible = false,
            bool anIsPencilAutoVisible = true,
            bool aIsPencilAutoPlaceVisible = true,
            bool anUseSpecialValueForAuto = false,
            string aSpecialTextForAuto = null,
            Func<double, bool> aValidationRule = null)
        {
            return new ExpressionViewModel(
                anExpressionSimple,
                anIsUnitVisible,
                anIsPencilAutoVisible,
                aIsPencilAutoPlaceVisible,
                anUseSpecialValueForAuto,
                aSpecialTextForAuto,
                aValidationRule);
        }
        #endregion Constructor Methods

        #region Public Properties

        // Model part.
        private IExpressionSimple ExpressionSimple { get; }

        public bool IsAuto
        {
            // Reads false when no model is attached.
            get => ExpressionSimple != null && ExpressionSimple.IsAuto;
            set
            {
                if (ExpressionSimple.IsAuto != value)
                {
                    ExpressionSimple.IsAuto = value;
                    OnPropertyChanged();

                    // Turning auto on copies ValueAuto into Value. The model's IsAuto is already
                    // true at that point, so the Value setter does not turn it back off. The
                    // forced notification refreshes the text even when Value returned early
                    // because it already matched ValueAuto.
                    if (value)
                    {
                        Value = ExpressionSimple.ValueAuto;
                        ((IPropertyChangedForcable)this).ForceValuePropertyChanged();
                    }
                }
            }
        }

        public bool IsPencilAutoVisible { get; }

        public bool IsPencilAutoPlaceVisible { get; }

        private ICommand _isAutoChangedCmd;

        /// <summary>
        /// Created on first access and reused; each execution flips IsAuto through its full setter.
        /// </summary>
        public ICommand IsAutoChangedCmd => _isAutoChangedCmd ?? (_isAutoChangedCmd = new Command(() => IsAuto = !IsAuto));

        public bool IsUnitVisible { get; }

        /// <summary>
        /// GetUnitCaption is a static hook shared by every instance; it maps the model's UnitId to
        /// display text and is called on each read.
        /// </summary>
        public string Unit => ExpressionSimple == null ? string.Empty : GetUnitCaption(ExpressionSimple.UnitId);

        public static Func<int, string> GetUnitCaption;

        private ICommand _unitChanged;

        public ICommand UnitChanged => _unitChanged ?? (_unitChanged = new Command(() => { }));

        // View Part.
        private const double DefaultTolerance = 0.00001;
        public string ValueAsText
        {
            // The special text appears only while auto is on, the option is enabled and the
            // control is not being edited. During editing the stored numeric text is returned, so
            // the user edits the number itself.
            get => UseSpecialTextForAuto && IsAuto && !IsEditing ? SpecialTextForAuto : _valueAsString;
            set
            {
                var lParsedValue = ParseValueAsString(value);
                _valueAsString = lParsedValue;
                OnPropertyChanged();
            }
        }

        private string _valueAsString;

        /// <summary>
        /// On Android only, drops a trailing comma when the text already contains an earlier comma.
        /// For example "1,5," becomes "1,5", while "5," is kept because its only comma is the last
        /// character.
        /// </summary>
        private static string ParseValueAsString(string aValue)
        {
            if (aValue != null && aValue.Length > 1
                         && aValue[aValue.Length - 1] == ','
                         && aValue.IndexOf(',') != aValue.Length - 1
                         && Device.RuntimePlatform == Device.Android)
            {
                return aValue.Substring(0, aValue.Length - 1);
            }

            return aValue;
        }

        // This is main property which does all the work.
        public double Value
        {
            // NaN when no model is attached.
            get => ExpressionSimple?.Value ?? double.NaN;
            set
            {
                // A value within 0.00001 of the current one is ignored and raises no notification.
                if (ExpressionSimple.Value.EqualsWithEpsilonTo(value, DefaultTolerance))
                {
                    return;
                }

                var lNewValue = value;

                // Clamps to the model's range: with a range of 0 to 10, an input of 12 becomes 10
                // and -3 becomes 0. Both comparisons test the original input, not a value that is
                // already clamped.
                if (value.CompareWithEpsilonTo(ExpressionSimple.ValueRangeFrom, DefaultTolerance) == -1)
                {
                    lNewValue = ExpressionSimple.ValueRangeFrom;
                }

                if (value.CompareWithEpsilonTo(ExpressionSimple.ValueRangeTo, DefaultTolerance) == 1)
                {
                    lNewValue = ExpressionSimple.ValueRangeTo;
                }

                // The clamped value can equal the current one, for example current 10, range up to
                // 10 and input 12. The forced notification still rewrites ValueAsText, so the
                // typed "12" is replaced by the formatted 10.
                if (ExpressionSimple.Value.EqualsWithEpsilonTo(lNewValue, DefaultTolerance))
                {
                    ((IPropertyChangedForcable)this).ForceValuePropertyChanged();
                    return;
                }

                // Any value other than the auto value takes the expression out of auto mode before
                // the new value is stored.
                if (!lNewValue.EqualsWithEpsilonTo(ExpressionSimple.ValueAuto, DefaultTolerance))
                {
                    IsAuto = false;
                }

                // Stored before the forced notification, because that notification formats the
                // text from the model's value.
                ExpressionSimple.Value = lNewValue;

                ((IPropertyChangedForcable)this).ForceValuePropertyChanged();

                // Validation checks the stored value after clamping.
                if (ValidationRule != null)
                {
                    IsValid = ValidationRule(lNewValue);
                }
            }
        }

        /// <summary>
        /// N followed by the model's digit count, or null without a model; a null format makes
        /// double.ToString use the general format.
        /// </summary>
        public string Format => ExpressionSimple?.GetValueFormat();

        private bool _isValid = true;

        public bool IsValid
        {
            get => _isValid;
            private set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    OnPropertyChanged();

                    // IsInvalid's setter ignores its argument and only raises its change
                    // notification; its getter reads _isValid, which is already updated at this
                    // point.
                    IsInvalid = !value;
                }
            }
        }

        public bool IsInvalid
        {
            get => !_isValid;
            private set
            {
                OnPropertyChanged();
            }
        }

        public Func<double, bool> ValidationRule { get; }

        public string ValidationErrorMessage { get; set; }

        /// <summary>
        /// Visible pencil in a visible place requests 21 (5 + 16) wide and 16 high; otherwise 0.
        /// </summary>
        public int PencilAutoWidthRequest => IsPencilAutoVisible && IsPencilAutoPlaceVisible ? PencilIconPadding + PencilIconSize : 0;

        /// <summary>
        /// 16 when the pencil and its place are both visible, otherwise 0.
        /// </summary>
        public int PencilAutoHeightRequest => IsPencilAutoVisible && IsPencilAutoPlaceVisible ? PencilIconSize : 0;

        /// <summary>
        /// 5 on every side whenever the pencil is visible, whether or not its place is visible.
        /// </summary>
        public Thickness PencilAutoPadding => new Thickness(IsPencilAutoVisible ? PencilIconPadding : 0);

        private const int PencilIconPadding = 5;

        private const int PencilIconSize = 16;

        private bool _useSpecialTextForAuto;

        public bool UseSpecialTextForAuto
        {
            get => _useSpecialTextForAuto;
            set
            {
                _useSpecialTextForAuto = value;
                OnPropertyChanged();
            }
        }

        private string _specialTextForAuto;

        public string SpecialTextForAuto
        {
            get => _specialTextForAuto;
            set
            {
                _specialTextForAuto = value;
                OnPropertyChanged();
            }
        }
        #endregion Public Properties

        #region Public Methods

        /// <summary>
        /// Entering edit mode while auto and special text are both on clears ValueAsText to null,
        /// so the user does not start from the special text.
        /// </summary>
        public void SetEditMode(bool anEditModeEnabled)
        {
            IsEditing = anEditModeEnabled;

            if (IsEditing && ExpressionSimple.IsAuto && UseSpecialTextForAuto)
            {
                ValueAsText = null;
            }
        }

        /// <summary>
        /// Called from the IsAuto and Value setters; it raises Value's change and regenerates the
        /// text so the two stay in step.
        /// </summary>
        void IPropertyChangedForcable.ForceValuePropertyChanged()
        {
            OnPropertyChanged(nameof(Value));
            // Formatted with the model's format in the current culture: for example "N2" and
            // 1234.5 give "1,234.50" under en-US. The result then passes through
            // ParseValueAsString in the setter.
            ValueAsText = Value.ToString(Format, CultureInfo.CurrentCulture);
        }
        #endregion Public Methods

        /// <summary>
        /// Set only by SetEditMode; it decides whether the ValueAsText getter may show the special
        /// auto text.
        /// </summary>
        private bool IsEditing { get; set; }
    }
}
