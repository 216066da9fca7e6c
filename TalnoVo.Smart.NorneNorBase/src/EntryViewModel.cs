/*
 * A text entry that holds no text of its own: Value reads and writes through the given delegates.
 * IsValid follows the validation rule, which is checked once at construction and again on every
 * set. IsValid and IsInvalid are raised together, and only when validity flips. A null rule
 * accepts every value.
 */
using System;
using TalnoVo.Controls;

namespace TalnoVo.Smart.NorneNorBase
{
    /// <summary>A text entry: reads and writes the model through the getter and setter, and checks each value.</summary>
    public class EntryViewModel : BaseViewModel
    {
        private readonly Func<string> _getter;
        private readonly Action<string> _setter;
        private readonly Func<string, bool> _validationRule;
        private bool _isValid;

        public EntryViewModel(Func<string> aGetter, Action<string> aSetter, string aPlaceHolderText, Func<string, bool> aValidationRule, string aValidationErrorMessage)
        {
            _getter = aGetter;
            _setter = aSetter;
            _validationRule = aValidationRule;
            PlaceHolderText = aPlaceHolderText;
            ValidationErrorMessage = aValidationErrorMessage;
            // The constructor calls the getter, so the model must be readable before the entry is
            // built.
            _isValid = Validate(_getter());
        }

        public string Value
        {
            get => _getter();
            set
            {
                // Only a changed value is written and announced, but validation still runs on
                // every set.
                if (_getter() != value)
                {
                    _setter(value);
                    OnPropertyChanged();
                }

                IsValid = Validate(value);
            }
        }

        public string PlaceHolderText { get; }

        public string ValidationErrorMessage { get; }

        public bool IsValid
        {
            get => _isValid;
            private set
            {
                if (_isValid != value)
                {
                    _isValid = value;
                    OnPropertyChanged();
                    OnPropertyChanged(nameof(IsInvalid));
                }
            }
        }

        public bool IsInvalid => !_isValid;

        private bool Validate(string aValue) => _validationRule == null || _validationRule(aValue);
    }
}
