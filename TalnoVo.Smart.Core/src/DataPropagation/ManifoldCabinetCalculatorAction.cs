/*
 * Copies the project's general manifold cabinet setting onto manifolds whose CabinetAuto flag is
 * set. ExecuteForAll walks every storey of the project and every manifold on it. ExecuteForSingle
 * handles one changed manifold, and only when the changed field is one of its triggers.
 */
using System.Collections.Generic;
using System.Linq;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.DataPropagation
{
	[Preserve]
	class ManifoldCabinetCalculatorAction : IDataPropagator
	{
		private HashSet<int> _triggerFieldIds;

		public PropagatorExecutionOrder ExecutionOrder => PropagatorExecutionOrder.ManifoldCabinetCalculator;

		/// <summary>
		/// Built on first access and then reused; these ids decide when the engine runs this
		/// propagator in its batch pass.
		/// </summary>
		public HashSet<int> TriggerFieldIds => _triggerFieldIds ?? (
			                                                       _triggerFieldIds = new HashSet<int>
			                                                                          {
				                                                                          (int) DataFieldId.ManifoldCabinetAuto,
				                                                                          (int) DataFieldId.ManifoldCabinet,
			                                                                          });

		public void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			// Settings are read once and shared by every manifold in the loop.
			var generalSettings = aUnitOfWork.GetGeneralSettingsForProject(aProjectId);

			foreach (var storey in aUnitOfWork.GetAllStoreysForProject(aProjectId))
			{
				foreach (var manifold in aUnitOfWork.GetAllManifoldsForStorey(storey.Id))
				{
					CalculateForSingleManifold(generalSettings, manifold);
				}
			}
		}

		private static void CalculateForSingleManifold(GeneralSettings aGeneralSettings, Manifold aManifold)
		{
			// Manifolds with CabinetAuto off keep their own value.
			if (aManifold.CabinetAuto)
			{
				aManifold.Cabinet = aGeneralSettings.ManifoldCabinet;
			}
		}

		public void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId)
		{
			if (anEntity is Manifold manifold && TriggerFieldIds.Contains(aChangedFieldId))
			{
				CalculateForSingleManifold(aUnitOfWork.GetGeneralSettingsForProject(aProjectId), manifold);
			}
		}
	}
}
