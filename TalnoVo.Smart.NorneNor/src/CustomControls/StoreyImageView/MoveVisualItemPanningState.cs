/*
 * Drags one visual item on the storey image. Each pan update sets the item's world position. When
 * the pan ends, the position is set one last time, the item is saved, and the context's panning
 * state is cleared so this object is dropped. Listed extra items redraw their view after every
 * move, and an optional callback runs on the first move.
 */
using System;
using Xamarin.Forms;
using TalnoVo.Smart.NorneNor.VisualItems;

namespace TalnoVo.Smart.NorneNor.CustomControls.StoreyImageView
{
	internal class MoveVisualItemPanningState : IPanningState
	{
		private IVisualItem VisualItem { get; }

		private IVisualItem[] AdditionalVisualItemsToUpdate { get; }

		private Action ActionOnFirstMove { get; set; }

		private IPanningStateContext PanningContext { get; }

		public MoveVisualItemPanningState(IPanningStateContext aPanningStateContext, IVisualItem aVisualItem,
			IVisualItem[] aAdditionalVisualItemsToUpdate, Action aActionOnFirstMove)
		{
			VisualItem = aVisualItem;
			AdditionalVisualItemsToUpdate = aAdditionalVisualItemsToUpdate;
			ActionOnFirstMove = aActionOnFirstMove;
			PanningContext = aPanningStateContext;
		}

		public void PerformPanning(Point aWorldPosition, Point aViewDeltaDistance)
		{
			MoveVisualItem(VisualItem, aWorldPosition);
		}

		public void EndPanning(Point aWorldPosition)
		{
			MoveVisualItem(VisualItem, aWorldPosition);
			VisualItem.SaveData(); 
			
			PanningContext.PanningState = null;
		}

		private void MoveVisualItem(IVisualItem aVisualItem, Point aNewWorldPosition)
		{
			aVisualItem.WorldPosition = aNewWorldPosition;

			// Cleared after its first call, so it runs once per drag, after the item already has
			// its new position.
			if (ActionOnFirstMove != null)
			{
				ActionOnFirstMove();
				ActionOnFirstMove = null;
			}

			if (AdditionalVisualItemsToUpdate != null)
			{
				foreach (IVisualItem visualItem in AdditionalVisualItemsToUpdate)
					visualItem.UpdateViewPositionAndScale();
			}
		}
	}
}
