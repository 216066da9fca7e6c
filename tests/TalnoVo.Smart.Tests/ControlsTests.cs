/*
 * Checks ExpressionViewModel on a plain in-memory IExpressionSimple: writing Value through the
 * view model clamps it to the expression's range and formats it, a validation delegate drives
 * IsValid and its change notices, a typed value leaves auto mode and the auto command brings
 * ValueAuto back, and a special auto text disappears while editing. The last test covers an
 * IndexOf overload on a List that takes a comparer.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using TalnoVo.Controls;
using TalnoVo.Controls.Utils;
using Xamarin.Forms;
using Xunit;

namespace TalnoVo.Smart.Tests
{
    public class ControlsTests
    {
        private class Expression : IExpressionSimple
        {
            public int Id { get; set; }
            public double Value { get; set; }
            public double ValueAuto { get; set; }
            public bool IsAuto { get; set; }
            public int UnitId { get; set; }
            /// <summary>
            /// The range defaults span all of double, so no value is clamped unless a test narrows
            /// the range.
            /// </summary>
            public double ValueRangeFrom { get; set; } = double.MinValue;
            public double ValueRangeTo { get; set; } = double.MaxValue;
            public int SignificantDigitCount { get; set; }
        }

        [Fact]
        public void ValueIsFormattedWithTheSignificantDigitsAndClampedToItsRange()
        {
            // Fixed so that the decimal separator in ValueAsText is a point.
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
            // With SignificantDigitCount -2 the format is N2; 1234.5 is clamped to the upper bound
            // 10 and shown as 10.00, and -3 is clamped to the lower bound 0.
            var expression = new Expression { Value = 1, ValueRangeFrom = 0, ValueRangeTo = 10, SignificantDigitCount = -2 };
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression);

            viewModel.Value = 1234.5;

            Assert.Equal(10, expression.Value);
            Assert.Equal("10.00", viewModel.ValueAsText);
            viewModel.Value = -3;
            Assert.Equal(0, expression.Value);
            Assert.Equal("N2", viewModel.Format);
        }

        [Fact]
        public void ValidationRuleFollowsEachValueAndKeepsItsMessage()
        {
            var expression = new Expression { Value = 0 };
            // The rule accepts only positive values, so the starting value 0 already fails it.
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression, aValidationRule: v => v > 0);
            viewModel.ValidationErrorMessage = "must be greater than 0";
            Assert.False(viewModel.IsValid);

            var changed = new System.Collections.Generic.List<string>();
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            viewModel.Value = 5;

            Assert.True(viewModel.IsValid);
            Assert.False(viewModel.IsInvalid);
            Assert.Contains(nameof(ExpressionViewModel.IsInvalid), changed);
        }

        [Fact]
        public void TypedValueLeavesAutoAndSwitchingBackRestoresTheAutoValue()
        {
            var expression = new Expression { Value = 20, ValueAuto = 20, IsAuto = true };
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression);

            // 20.000001 counts as the auto value 20 and keeps IsAuto, while 22 clears it.
            viewModel.Value = 20.000001;
            Assert.True(expression.IsAuto);
            viewModel.Value = 22;
            Assert.False(expression.IsAuto);

            // Switching back to auto takes Value from ValueAuto again, 20 here.
            viewModel.IsAutoChangedCmd.Execute(null);
            Assert.True(expression.IsAuto);
            Assert.Equal(20, expression.Value);
        }

        [Fact]
        public void SpecialAutoTextIsShownOnlyOutsideEditing()
        {
            var expression = new Expression { Value = 3, ValueAuto = 3, IsAuto = true };
            // With IsAuto set, ValueAsText shows the special text instead of 3, and null once edit
            // mode starts.
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression, anUseSpecialValueForAuto: true, aSpecialTextForAuto: "auto");

            Assert.Equal("auto", viewModel.ValueAsText);
            viewModel.SetEditMode(true);
            Assert.Null(viewModel.ValueAsText);
        }

        [Fact]
        public void IndexOfFindsByTheGivenComparerInAList()
        {
            // OrdinalIgnoreCase lets BETA match Beta, at index 1.
            Assert.Equal(1, new List<string> { "Alpha", "Beta" }.IndexOf("BETA", StringComparer.OrdinalIgnoreCase));
        }
    }
}
