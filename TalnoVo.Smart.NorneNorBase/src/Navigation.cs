using System;

namespace TalnoVo.Smart.NorneNorBase
{
    public interface INavigationData
    {
        /// <summary>The page to open; it is created with this navigation data.</summary>
        Type TargetType { get; }

        /// <summary>The edited object (storey, room, manifold), if any.</summary>
        int? ObjectID { get; }

        object AdditionalData { get; }
    }

    public class NavigationData : INavigationData
    {
        public NavigationData(Type aTargetType, int? anObjectID = null, object anAdditionalData = null)
        {
            TargetType = aTargetType;
            ObjectID = anObjectID;
            AdditionalData = anAdditionalData;
        }

        public Type TargetType { get; }

        public int? ObjectID { get; }

        public object AdditionalData { get; }
    }

    public enum NavigationDirection
    {
        /// <summary>The back button.</summary>
        Back,
        /// <summary>The next button.</summary>
        Forward,
        /// <summary>A menu entry.</summary>
        Internal,
        /// <summary>A jump to a page from the page's own content.</summary>
        Both,
        /// <summary>The back or the next button.</summary>
        BackNext
    }

    /// <summary>The side menu, which opens the pages.</summary>
    public interface IMenu
    {
        void OpenPage(INavigationData aNavigationData);
        Type GetPrevOpenedPageType();
        void LockShowingMenu(bool aLock);
        void ShowFullMenu();
        void BeginInvokeShowFullMenu();
        void GenerateStartMenu();
        void BeginInvokeGenerateStartMenu();
        void BeginInvokeRefreshStoreysInMenu();
        void RefreshMenu();
        void HideMenu();
        void SavePageDataOnAppSleep();
    }

    public interface IGestureManager
    {
        void SetGestureState(bool anIsGestureEnabled);
    }
}
