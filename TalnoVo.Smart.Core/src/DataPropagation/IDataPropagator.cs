/*
 * Contract for a propagation step: its execution order, the field ids that trigger it, and entry
 * points for a whole project or for one changed entity.
 */
using System.Collections.Generic;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.DataPropagation
{
	interface IDataPropagator
	{
		PropagatorExecutionOrder ExecutionOrder { get; }
		HashSet<int> TriggerFieldIds { get; }
		void ExecuteForAll(UnitOfWorkForSmart aUnitOfWork, int aProjectId);
		void ExecuteForSingle(UnitOfWorkForSmart aUnitOfWork, int aProjectId, EntityForSmart anEntity, int aChangedFieldId);
	}
}
