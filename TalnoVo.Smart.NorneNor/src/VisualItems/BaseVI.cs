/*
 * Base for items drawn on a plan view. Each item has a size in world units and is placed on screen
 * only through ViewTranslationX and ViewTranslationY, because its layout position is always zero.
 * Subclasses supply WorldWidth and WorldHeight, and the UI binds to LayoutBounds. Property changes
 * reach bindings through INotifyPropertyChanged.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    public abstract class BaseVI : INotifyPropertyChanged
    {
        double _viewTranslationX;
        double _viewTranslationY;
        double _viewScale;
        protected UnitOfWorkForSmart DataSource { get; }
        public abstract double WorldWidth { get; set; }
        public abstract double WorldHeight { get; set; }
        public int ProjectId { get; }

        protected IViewInfo ViewInfo { get; }

        /// <summary>
        /// This is computed from the data source on every read, so a binding refreshes only when
        /// RefreshIsResultUpToDate raises the change event.
        /// </summary>
        public bool IsResultUpToDate => DataSource.CalcResultState(ProjectId) == CalculationResultState.UpToDate;

        public void RefreshIsResultUpToDate() => NotifyPropertyChanged(nameof(IsResultUpToDate));

        protected BaseVI(UnitOfWorkForSmart aDataSource, int aProjectId, IViewInfo aViewInfo)
        {
            DataSource = aDataSource;
            ProjectId = aProjectId;
            ViewInfo = aViewInfo;
        }

        /// <summary>
        /// Both position properties always read 0 and drop the value set. The setter only tells
        /// bindings that LayoutBounds changed, so items are placed entirely by the translation
        /// values.
        /// </summary>
        public double ViewPositionX
        {
            get => 0;
            set
            {
                NotifyPropertyChanged(nameof(LayoutBounds));
            }
        }

        public double ViewPositionY
        {
            get => 0;
            set
            {
                NotifyPropertyChanged(nameof(LayoutBounds));
            }
        }

        public double ViewTranslationX
        {
            get => _viewTranslationX;
            set
            {
                _viewTranslationX = value;
                NotifyPropertyChanged();
            }
        }

        public double ViewTranslationY
        {
            get => _viewTranslationY;
            set
            {
                _viewTranslationY = value;
                NotifyPropertyChanged();
            }
        }

        public double ViewScale
        {
            get => _viewScale;
            set
            {
                _viewScale = value;
                NotifyPropertyChanged();
            }
        }

        /// <summary>
        /// The origin is always (0,0), and the size equals the world width and height, so a
        /// subclass that changes its size must raise LayoutBounds itself.
        /// </summary>
        public Rectangle LayoutBounds => new Rectangle(ViewPositionX, ViewPositionY, WorldWidth, WorldHeight);

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// CallerMemberName fills in the calling property's name; a null or empty name raises no
        /// event.
        /// </summary>
        protected void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            if (!string.IsNullOrEmpty(propertyName))
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

    }
}
