/*
 * A room's marker on the plan, whose world position is stored in the Room record. It shows name,
 * area, pipe spacing and count, and its colors depend on selection and on whether the room's data
 * is filled in. The marker is a 162.5 by 65 box centered on the room point, scaled by the shared
 * item scale. Selection changes raise events for every look that depends on it. A room can also
 * reference its manifold item.
 */
using TalnoVo.Formula;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNor.RoomPage;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Forms;
using TalnoVo.Controls;
using TalnoVo.Controls.Utils;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    class RoomVI: BaseVI, IRoomVI
    {
        readonly Room _room;

        /// <summary>
        /// A selected circle is 65 across, which is RadiusSelected 32.5 doubled and is also the
        /// marker height.
        /// </summary>
        const double DiameterSelected = 65.0;
        bool _isSelected = false;

        public Point WorldPosition
        {
            get => new Point(_room.X, _room.Y);
            set
            {
                _room.X = value.X;
                _room.Y = value.Y;
                UpdateViewPositionAndScale();
            }
        }
        /// <summary>
        /// Two thirds of 32.5, about 21.67, is the radius used for hit testing.
        /// </summary>
        public double Radius => (2.0 * RadiusSelected) / 3.0;
        public double RadiusSelected => 32.5;
        public string Name => _room.Name;
        public string Area => _room.Area.ValueAsString;
        /// <summary>
        /// This is an epsilon compare, so a very small nonzero area still counts as zero.
        /// </summary>
        public bool HasNonZeroArea => !_room.Area.Value.EqualsWithEpsilonTo(0.0);
        public string AreaUnit => FormulaToUnicode.FormulaScriptToUnicode(TextResources._rssMetrDo2);
        /// <summary>
        /// One heating type shows no spacing at all, and an empty or null spacing shows "???" so
        /// that missing input stands out.
        /// </summary>
        public string PipeSpacing
        {
            get
            {
                if (_room.TypPG == TypPG.OgrzewanePrzylaczami)
                {
                    return string.Empty;
                }
                if (string.IsNullOrEmpty(_room.OdstepUkladaniaPG))
                {
                    return "???";
                }

                return _room.OdstepUkladaniaPG;
            }
        }

        IVisualItemScaleProvider ScaleProvider { get; }

        public string PGCount => _room.IloscPG.ToString();
        public Color FillColor => GetBgColor();
        public Color StrokeColor => GetFgColor();
        public override double WorldHeight { get => DiameterSelected; set { } }
        /// <summary>
        /// The width of 162.5 is five times RadiusSelected, which matches the 2.5 times
        /// RadiusSelected offset used when centering.
        /// </summary>
        public override double WorldWidth { get => 162.5; set { } }
        public float StrokeWidth => _isSelected ? 2f : 1f;

        public IManifoldVI Manifold { get; set; }

        /// <summary>
        /// The icon letter is "C" for the OgrzewanePrzylaczami type and "A" for every other type.
        /// </summary>
        public string Icon => (_room.TypPG == TypPG.OgrzewanePrzylaczami) ? "C" : "A";

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // Stroke color, fill color and stroke width all read IsSelected, so each of them
                // is raised here as well.
                _isSelected = value;
                NotifyPropertyChanged(nameof(IsSelected));
                NotifyPropertyChanged(nameof(StrokeColor));
                NotifyPropertyChanged(nameof(FillColor));
                NotifyPropertyChanged(nameof(StrokeWidth));
            }
        }

        internal RoomVI(UnitOfWorkForSmart aDataSource, int aProjectId, Room aRoom, bool anIsSelected, Point aWorldPosition, IViewInfo aViewInfo, IVisualItemScaleProvider aVisualItemScaleProvider): base(aDataSource, aProjectId, aViewInfo)
        {
            ScaleProvider = aVisualItemScaleProvider;
            _room = aRoom;
            // The field is set directly, so the constructor raises no selection events.
            _isSelected = anIsSelected;
            // This is assigned last because its setter calls UpdateViewPositionAndScale, which
            // needs ScaleProvider and ViewInfo.
            WorldPosition = aWorldPosition;
        }

        public object DataItem => _room;
        public int DataItemId => _room.Id;

        public NavigationData GetEditPage()
        {
            return new NavigationData(typeof(RoomPageView), _room.Id);
        }

        public void DeleteDataItem()
        {
            _room.Delete();
        }

        /// <summary>
        /// This is a circular test: the world distance to the point must be under the scaled
        /// radius, turned into world units.
        /// </summary>
        public bool IsPointNearVI(Point aPoint)
        {
            var maxDistance = ViewHelper.ViewToWorldUnits(Radius * ScaleProvider.CurrentScale, ViewInfo.ViewportScale);
            return WorldPosition.Distance(aPoint) < maxDistance;
        }

        /// <summary>
        /// Selection takes precedence over the filled state. Otherwise filled rooms are drawn in
        /// blue and rooms still missing data in grey; the fill colors below follow the same rule,
        /// partly transparent.
        /// </summary>
        Color GetFgColor()
        {
            Color result;
            if (IsSelected)
            {
                result = Color.FromRgb(0xF2, 0xB0, 0x18);
            }
            else
            {
                result = _room.IsDataFilled ? Color.FromRgb(0, 135, 255) : Color.FromRgb(81, 81, 81);
            }

            return result;
        }

        Color GetBgColor()
        {
            Color result;
            if (IsSelected)
            {
                result = Color.FromRgba(0xF2, 0xDC, 0xA9, 200);
            }
            else
            {
                result = _room.IsDataFilled ? Color.FromRgba(178, 219, 255, 200) : Color.FromRgba(181, 181, 181, 200);
            }

            return result;
        }

        public void UpdateViewPositionAndScale()
        {
            var p = ViewInfo.ToViewPoint(WorldPosition);
            // Half the width and half the height are subtracted to center the box: a view point of
            // (200,100) gives a translation of (118.75,67.5).
            ViewTranslationX = p.X - 2.5 * RadiusSelected - ViewPositionX;
            ViewTranslationY = p.Y - 1 * RadiusSelected - ViewPositionY;
            ViewScale = ScaleProvider.CurrentScale;
        }

        public void SaveData()
        {
            DataSource.Save();
        }
    }
}
