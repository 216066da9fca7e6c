/*
 * A view model for the unit and auto-pencil parts of a calculation control that keeps no model of
 * its own. Unit and IsAuto read and write through delegates the owner assigns, and each write
 * raises a change notification. Without a getter, Unit reads null and IsAuto reads false; without
 * a setter, the write is dropped but still notified. Pencil sizing uses the same rules and
 * constants as ExpressionViewModel, but here IsPencilAutoPlaceVisible can change, and it
 * re-announces both size requests when it does.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Runtime.CompilerServices;
using System.Windows.Input;
using Xamarin.Forms;

namespace TalnoVo.Controls
{
    public class UnitCalcControlViewModel : BaseViewModel, IUnitCalcControlViewModel
    {
        #region Unit

        [SuppressMessage("ReSharper", "UnusedMember.Global")]
        public string Unit
        {
            get => UnitGetter?.Invoke();
            set
            {
                // Notifies even when no setter is assigned or the value is unchanged.
                UnitSetter?.Invoke(value);
                OnPropertyChanged();
            }

        }

        public Func<string> UnitGetter { get; set; }

        public Action<string> UnitSetter { get; set; }

        public bool IsUnitVisible { get; set; }
        #endregion Unit

        #region Auto change
        private const int PencilIconPadding = 5;

        private const int PencilIconSize = 16;

        public bool IsPencilAutoVisible { get; set; }

        private bool _isPencilAutoPlaceVisible = true;

        public bool IsPencilAutoPlaceVisible
        {
            get => _isPencilAutoPlaceVisible;
            set
            {
                if (_isPencilAutoPlaceVisible != value)
                {
                    _isPencilAutoPlaceVisible = value;
                    OnPropertyChanged();
                    // The size requests are computed from this flag, so their changes are raised
                    // by hand; without this, bound views would keep the old 21 by 16 or 0 by 0
                    // size.
                    OnPropertyChanged(nameof(PencilAutoHeightRequest));
                    OnPropertyChanged(nameof(PencilAutoWidthRequest));
                }
            }
        }

        /// <summary>
        /// Visible pencil in a visible place requests 21 (5 + 16) wide and 16 high; otherwise 0.
        /// </summary>
        public int PencilAutoWidthRequest => IsPencilAutoVisible && IsPencilAutoPlaceVisible ? PencilIconPadding + PencilIconSize : 0;

        /// <summary>
        /// 16 when the pencil and its place are both visible, otherwise 0; the padding below
        /// depends only on IsPencilAutoVisible.
        /// </summary>
        public int PencilAutoHeightRequest => IsPencilAutoVisible && IsPencilAutoPlaceVisible ? PencilIconSize : 0;

        public Thickness PencilAutoPadding => new Thickness(IsPencilAutoVisible ? PencilIconPadding : 0);

        public bool IsAuto
        {
            get => IsAutoGetter?.Invoke() ?? false;
            set
            {
                // Notifies after every write, even when the delegate is missing or the value is
                // the same.
                IsAutoSetter?.Invoke(value);
                OnPropertyChanged();
            }

        }

        private ICommand _isAutoChangedCmd;

        /// <summary>
        /// Created once; each execution reads the current state through IsAutoGetter and writes its
        /// negation through IsAutoSetter.
        /// </summary>
        public ICommand IsAutoChangedCmd => _isAutoChangedCmd ?? (_isAutoChangedCmd = new Command(() => IsAuto = !IsAuto));

        public Func<bool> IsAutoGetter { get; set; }

        public Action<bool> IsAutoSetter { get; set; }
        #endregion Auto change
    }
}
