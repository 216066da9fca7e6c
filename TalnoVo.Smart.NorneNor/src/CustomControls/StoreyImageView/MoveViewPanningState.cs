/*
 * Shifts the viewport by each pan step's view-space delta and then runs the supplied refresh
 * callback. World positions are ignored. Ending the pan clears the context's current state.
 */
using TalnoVo.Controls;
using TalnoVo.Smart.NorneNorBase;
using System;
using Xamarin.Forms;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
    internal class MoveViewPanningState : IPanningState
    {
        private Action RefreshVisualItemsAction { get; }

        private IViewInfo ViewInfo { get; }
        private IPanningStateContext PanningContext { get; }

        public MoveViewPanningState(IPanningStateContext aPanningStateContext, ApplicationManager anApplicationManager, IViewInfo aViewInfo, Action aRefreshVisualItemsAction)
        {
            ViewInfo = aViewInfo;
            RefreshVisualItemsAction = aRefreshVisualItemsAction;
            PanningContext = aPanningStateContext;
        }

        public void PerformPanning(Point aWorldPosition, Point aViewDeltaDistance)
        {
            MoveView(aViewDeltaDistance);
        }

        public void EndPanning(Point aWorldPosition)
        {
            // Clearing the context's state leaves it with no active panning state.
            PanningContext.PanningState = null;
        }

        private void MoveView(Point aDeltaDistanceView)
        {
            // Deltas add up across steps: a translation of 10 plus a delta of 5 gives 15.
            ViewInfo.ViewportTranslationX += aDeltaDistanceView.X;
            ViewInfo.ViewportTranslationY += aDeltaDistanceView.Y;
            // The refresh runs after both axes change, so there is one redraw per step.
            RefreshVisualItemsAction();
        }
    }
}
