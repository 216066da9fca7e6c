/*
 * Chooses the next page in a guided walk through a project. First it picks the next room whose
 * data is not filled in on the current storey, then the next heated storey, and at the end the
 * results page. A second method maps a bare item id to its edit page. Each result is a
 * NavigationData that carries a page type, an optional item id and an optional second page type.
 * Both methods read only from the UnitOfWorkForSmart passed in and change no state.
 */
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.NorneNorBase;
using TalnoVo.Smart.NorneNor.StoreyDataPage;
using TalnoVo.Smart.NorneNor.RoomPage;
using TalnoVo.Smart.NorneNor.ResultsPage;
using System.Linq;
using TalnoVo.Smart.NorneNor.ProjectPage;
using TalnoVo.Smart.NorneNor.ManifoldDataPage;
using TalnoVo.Smart.NorneNor.GeneralPage;

namespace TalnoVo.Smart.NorneNor
{
    public static class NavigatorManager
    {
        public static INavigationData GetNextPageNavigationData(UnitOfWorkForSmart aDataSource, int aProjectId, int aCurrStoreyId, int aCurrRoomId = 0)
        {
            // The current room is excluded so that leaving a room that is still not filled does
            // not return to the same room. Other rooms are taken in the order the data source
            // returns them.
            var firstNotFilledRoom = aDataSource.GetAllRoomsForStorey(aCurrStoreyId).FirstOrDefault(r => aCurrRoomId != r.Id && !r.IsDataFilled);
            if (firstNotFilledRoom != null)
            {
                return new NavigationData(typeof(RoomPageView), firstNotFilledRoom.Id);
            }
            var storeys = aDataSource.GetAllStoreysForProjectOrdered(aProjectId);
            var currentStorey = storeys.FirstOrDefault(s => s.Id == aCurrStoreyId);
            // An unheated current storey is handled as if there were no current storey: the -1
            // marker sends navigation to the first heated storey of the project.
            if(currentStorey != null && !currentStorey.IsHeated)
            {
                aCurrStoreyId = -1;
            }
            if (aCurrStoreyId == -1)
            {
                // If no storey is heated, this falls through. The loop below cannot match -1, so
                // the walk ends on the results page.
                var firstHeatedStorey = storeys.FirstOrDefault(s => s.IsHeated);
                if (firstHeatedStorey != null)
                {
                    return new NavigationData(typeof(StoreyDataPageView), firstHeatedStorey.Id);
                }
            }
            // Only the storey directly after the current one is checked. For storeys [A heated, B
            // unheated, C heated] with A current and its rooms filled, B fails the heated test, so
            // the method returns the results page and not C.
            for (int i = 1; i < storeys.Count; i++)
            {
                if (storeys[i-1].Id == aCurrStoreyId && storeys[i].IsHeated)
                {
                    return new NavigationData(typeof(StoreyDataPageView), storeys[i].Id);
                }
            }
            return new NavigationData(typeof(ResultsPageView));
        }

        /// <summary>
        /// Checks the id as a room, then a storey, then a manifold, then general settings, and the
        /// first match wins. It returns null when nothing has this id. General settings pass
        /// GeneralPageView as the third argument, where the others pass ProjectPageView.
        /// </summary>
        public static INavigationData GetPageNavigationData(UnitOfWorkForSmart aDataSource, int aItemId)
        {
            if (aDataSource.IsRoomExist(aItemId))
            {
                return new NavigationData(typeof(RoomPageView), aItemId, typeof(ProjectPageView));
            }
            if (aDataSource.IsStoreyExist(aItemId))
            {
                return new NavigationData(typeof(StoreyDataPageView), aItemId, typeof(ProjectPageView));
            }
            if (aDataSource.IsManifoldExist(aItemId))
            {
                return new NavigationData(typeof(ManifoldDataPageView), aItemId, typeof(ProjectPageView));
            }
            if (aDataSource.IsGeneralSettingsExist(aItemId))
            {
                return new NavigationData(typeof(GeneralPageView), aItemId, typeof(GeneralPageView));
            }
            return null;
        }
    }
}
