/*
 * A line on the plan that links a room to a manifold. It is sized as the box between the two
 * points and drawn diagonally across that box. It holds no data record: its id is a temporary one
 * supplied by the caller, and the delete, save, hit test and edit page members do nothing or
 * return null or false. Every UpdateViewPositionAndScale call first rebuilds the box from the
 * current room and manifold coordinates, so the line follows either end when it moves.
 */
using System;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    class RoomManifoldLinkVI: BaseVI, IRoomManifoldLinkVI
    {
        bool _isReverseDiagonal;
        double _worldWidth;
        double _worldHeight;
        Point _worldPosition;

        public RoomManifoldLinkVI(UnitOfWorkForSmart aDataSource, int aProjectId, int aTmpId, Room aRoom, Manifold aManifold, bool aIsManifoldAuto, IViewInfo aViewInfo) : base(aDataSource, aProjectId, aViewInfo)
        {
            // Room and Manifold have to be assigned before CalculateStandardViewValues, which
            // reads the coordinates of both.
            IsManifoldAuto = aIsManifoldAuto;
            Room = aRoom;
            Manifold = aManifold;
            CalculateStandardViewValues();
            DataItemId = aTmpId;
        }

        public int DataItemId { get; }

        /// <summary>
        /// Both size setters also raise LayoutBounds, because the base class derives it from these
        /// values.
        /// </summary>
        public override double WorldWidth
        {
            get => _worldWidth;
            set
            {
                _worldWidth = value;
                NotifyPropertyChanged(nameof(WorldWidth));
                NotifyPropertyChanged(nameof(LayoutBounds));
            }
        }

        public override double WorldHeight
        {
            get => _worldHeight;
            set
            {
                _worldHeight = value;
                NotifyPropertyChanged(nameof(WorldHeight));
                NotifyPropertyChanged(nameof(LayoutBounds));
            }
        }
        public float StrokeWidth => 2;
        public double Scale => ViewScale;

        public Point WorldPosition
        {
            get => _worldPosition;
            set
            {
                _worldPosition = value;
                NotifyPropertyChanged(nameof(WorldPosition));
            }
        }

        public void UpdateViewPositionAndScale()
        {
            // Rebuilding here first lets the link pick up endpoint moves made through the room or
            // manifold items.
            CalculateStandardViewValues();
            var p = ViewInfo.ToViewPoint(WorldPosition);
            ViewTranslationX = p.X - WorldWidth / 2 - ViewPositionX;
            ViewTranslationY = p.Y - WorldHeight / 2 - ViewPositionY;
            // This uses the viewport scale rather than an item scale, so the line stretches with
            // plan zoom and its ends stay on the points.
            ViewScale = ViewInfo.ViewportScale;
        }

        /// <summary>
        /// With no backing record, delete and save do nothing, the link cannot be edited, and
        /// IsPointNearVI never reports a hit.
        /// </summary>
        public object DataItem => null;
        public void DeleteDataItem()
        {
        }

        public NavigationData GetEditPage()
        {
            return null;
        }

        public bool IsPointNearVI(Point aPoint)
        {
            return false;
        }

        public void SaveData()
        {
        }

        public Color StrokeColor => Color.Gold;

        public bool IsReverseDiagonal
        {
            get => _isReverseDiagonal;
            set
            {
                _isReverseDiagonal = value;
                NotifyPropertyChanged(nameof(IsReverseDiagonal));
            }
        }

        public Room Room { get; }
        public Manifold Manifold { get; }
        public bool IsManifoldAuto { get; }

        /// <summary>
        /// The box spans the two endpoints: with the room at (0,0) and the manifold at (10,4), the
        /// position is (5,2), the width is 10 and the height is 4.
        /// </summary>
        void CalculateStandardViewValues()
        {
            WorldPosition = new Point((Room.X + Manifold.X) / 2, (Room.Y + Manifold.Y) / 2);
            WorldWidth = Math.Abs(Manifold.X - Room.X);
            WorldHeight = Math.Abs(Manifold.Y - Room.Y);
            // True when the line runs from bottom left to top right across the box; world Y grows
            // upward, so with the room at the origin and the manifold at (10,4) it is true.
            IsReverseDiagonal = Manifold.X < Room.X ^ Manifold.Y > Room.Y;
        }
    }
}
