/*
 * A manifold's marker on the plan. Its world position is read from and written to the Manifold
 * record, and the marker is kept centered on that point in view coordinates, scaled by the shared
 * item scale. Setting WorldPosition stores the coordinates and moves the marker at once. Hit
 * testing, delete, edit page and save all act on the same manifold and data source.
 */
using System;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNor.ManifoldDataPage;
using TalnoVo.Controls;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    class ManifoldVI: BaseVI, IManifoldVI
    {
        readonly Manifold _manifold;

        IVisualItemScaleProvider ScaleProvider { get; }

        internal ManifoldVI(UnitOfWorkForSmart aDataSource, int aProjectId, Manifold aManifold, Point aWorldPosition, IViewInfo aViewInfo, IVisualItemScaleProvider aVisualItemScaleProvider) : base(aDataSource, aProjectId, aViewInfo)
        {
            ScaleProvider = aVisualItemScaleProvider;
            _manifold = aManifold;
            // This has to come after ScaleProvider is set and after the base constructor stores
            // ViewInfo, because the setter calls UpdateViewPositionAndScale, which reads both.
            WorldPosition = aWorldPosition;
        }

        /// <summary>
        /// The marker is always 35 by 35, and assigned values are dropped.
        /// </summary>
        public override double WorldWidth
        {
            get => 35;
            set { }
        }

        public override double WorldHeight
        {
            get => 35;
            set { }
        }

        /// <summary>
        /// Only this height, without the label area, is used for hit testing, so taps on the label
        /// do not count.
        /// </summary>
        public double WorldHeightWithoutLabel => 21;

        public float StrokeWidth => 1f;

        public Point WorldPosition
        {
            get => new Point(_manifold.X, _manifold.Y);
            set
            {
                _manifold.X = value.X;
                _manifold.Y = value.Y;
                UpdateViewPositionAndScale();
            }
        }

        public void UpdateViewPositionAndScale()
        {
            var p = ViewInfo.ToViewPoint(WorldPosition);
            // Subtracting half the size centers the marker on the point: a view point of (100,50)
            // gives a translation of (82.5,32.5).
            ViewTranslationX = p.X - WorldWidth / 2 - ViewPositionX;
            ViewTranslationY = p.Y - WorldHeight / 2 - ViewPositionY;
            // This uses the item scale provider, not the viewport scale, so the marker's size on
            // screen does not follow plan zoom.
            ViewScale = ScaleProvider.CurrentScale;
        }

        public object DataItem => _manifold;
        public int DataItemId => _manifold.Id;
        public string Name => _manifold.Name ?? string.Empty;

        public Color UpperBeamFillColor => Color.FromRgba(0x00, 132, 255, 184);
        public Color UpperBeamStrokeColor => Color.FromRgb(0x00, 132, 255);
        public Color LowerBeamFillColor => Color.FromRgba(0xFF, 0x48, 0x00, 143);
        public Color LowerBeamStrokeColor => Color.FromRgb(0xFF, 0x48, 0x00);

        public NavigationData GetEditPage()
        {
            return new NavigationData(typeof(ManifoldDataPageView), _manifold.Id);
        }

        public void DeleteDataItem()
        {
            _manifold.Delete();
        }

        /// <summary>
        /// This is a box test around the manifold. Half-widths of 17.5 and 10.5 view units are
        /// multiplied by the item scale and turned into world units, then compared on each axis.
        /// </summary>
        public bool IsPointNearVI(Point aPoint)
        {
            var maxDistanceX = ViewHelper.ViewToWorldUnits(WorldWidth / 2 * ScaleProvider.CurrentScale, ViewInfo.ViewportScale);
            var maxDistanceY = ViewHelper.ViewToWorldUnits(WorldHeightWithoutLabel / 2 * ScaleProvider.CurrentScale, ViewInfo.ViewportScale);
            return Math.Abs(WorldPosition.X - aPoint.X) <= maxDistanceX && Math.Abs(WorldPosition.Y - aPoint.Y) <= maxDistanceY;
        }

        /// <summary>
        /// This saves the whole unit of work, including any change made through WorldPosition.
        /// </summary>
        public void SaveData()
        {
            DataSource.Save();
        }
    }
}
