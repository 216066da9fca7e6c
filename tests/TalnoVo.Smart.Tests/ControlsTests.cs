using System.ComponentModel;
using System.Globalization;
using TalnoVo.Controls;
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
            public double ValueRangeFrom { get; set; } = double.MinValue;
            public double ValueRangeTo { get; set; } = double.MaxValue;
            public int SignificantDigitCount { get; set; }
        }

        private class View : IViewInfo
        {
            public double ViewportWidth { get; set; } = 200;
            public double ViewportHeight { get; set; } = 100;
            public double AnchorX { get; set; } = 0.5;
            public double AnchorY { get; set; } = 0.5;
            public double ViewportScale { get; set; } = 1;
            public double ViewportTranslationX { get; set; }
            public double ViewportTranslationY { get; set; }
        }

        [Fact]
        public void ValueIsFormattedWithTheSignificantDigitsAndClampedToItsRange()
        {
            CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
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
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression, aValidationRule: v => v > 0);
            viewModel.ValidationErrorMessage = "must be greater than 0";
            Assert.False(viewModel.IsValid);

            var changed = new System.Collections.Generic.List<string>();
            ((INotifyPropertyChanged)viewModel).PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            viewModel.Value = 5;

            Assert.True(viewModel.IsValid);
            Assert.False(viewModel.IsInvalid);
            Assert.Contains(nameof(ExpressionViewModel.IsInvalid), changed);
            Assert.Equal("must be greater than 0", viewModel.ValidationErrorMessage);
        }

        [Fact]
        public void TypedValueLeavesAutoAndSwitchingBackRestoresTheAutoValue()
        {
            var expression = new Expression { Value = 20, ValueAuto = 20, IsAuto = true };
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression);

            viewModel.Value = 20.000001;
            Assert.True(expression.IsAuto);
            viewModel.Value = 22;
            Assert.False(expression.IsAuto);

            viewModel.IsAutoChangedCmd.Execute(null);
            Assert.True(expression.IsAuto);
            Assert.Equal(20, expression.Value);
        }

        [Fact]
        public void SpecialAutoTextIsShownOnlyOutsideEditing()
        {
            var expression = new Expression { Value = 3, ValueAuto = 3, IsAuto = true };
            var viewModel = (ExpressionViewModel)ExpressionViewModel.CreateExpressionViewModel(expression, anUseSpecialValueForAuto: true, aSpecialTextForAuto: "auto");

            Assert.Equal("auto", viewModel.ValueAsText);
            viewModel.SetEditMode(true);
            Assert.Null(viewModel.ValueAsText);
        }

        [Fact]
        public void WorldAndViewPointsConvertBothWays()
        {
            var view = new View();
            Assert.Equal(new Point(150, 20), view.ToViewPoint(new Point(50, 30)));
            Assert.Equal(new Point(50, 30), view.ToWorldPoint(new Point(150, 20)));

            view.ViewportScale = 2;
            view.ViewportTranslationX = 7;
            view.ViewportTranslationY = -4;
            var viewPoint = view.ToViewPoint(new Point(-12, 9));
            Assert.Equal(new Point(83, 28), viewPoint);
            Assert.Equal(new Point(-12, 9), view.ToWorldPoint(viewPoint));
            Assert.Equal(10, ViewHelper.ViewToWorldUnits(ViewHelper.WorldToViewUnits(10, 2.5), 2.5));
        }

        [Fact]
        public void ResourceTextsAreEmbeddedUnderTheDesignerNames()
        {
            Assert.Equal("m²", TalnoVo.Smart.Lang.Resources.TextResources._rssMetrDo2);
            Assert.Equal("Build ID", TalnoVo.Smart.Lang.Resources.NotTranslatedResources.BuildId);
        }

        [Fact]
        public void BoundingBoxSpansAllPointsAndIsNullForNone()
        {
            var box = ViewHelper.GetBoundingBox(new Point(3, -1), new Point(-2, 4), new Point(1, 1));
            Assert.Equal(new Point(-2, -1), box.Min);
            Assert.Equal(new Point(3, 4), box.Max);
            Assert.Equal(new Point(0.5, 1.5), box.Center);
            Assert.Null(ViewHelper.GetBoundingBox());
            Assert.Null(ViewHelper.GetBoundingBox((System.Collections.Generic.IReadOnlyCollection<Point>)null));
        }
    }
}
