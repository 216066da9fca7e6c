/*
 * Defines a drawable item bound to a data object, with a world position and size, a view position,
 * translation, scale and layout bounds, and calls to delete or save the data, fetch its edit page
 * and hit-test a point. Property changes are announced through INotifyPropertyChanged.
 */
using System.ComponentModel;
using TalnoVo.Smart.NorneNorBase;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.VisualItems
{
    public interface IVisualItem : INotifyPropertyChanged
    {
        object DataItem { get; }
        int DataItemId { get; }

        bool IsResultUpToDate { get; }
        void RefreshIsResultUpToDate();

        Point WorldPosition { get; set; }
        double WorldWidth{ get; }
        double WorldHeight { get; }
        float StrokeWidth { get; }

        double ViewPositionX { get; set; }
        double ViewPositionY { get; set; }
        double ViewTranslationX { get; set; }
        double ViewTranslationY { get; set; }
        double ViewScale { get; set; }
        Rectangle LayoutBounds { get; }


        void UpdateViewPositionAndScale();
        void DeleteDataItem();
        NavigationData GetEditPage();
        bool IsPointNearVI(Point aPoint);
        void SaveData();
    }
}
