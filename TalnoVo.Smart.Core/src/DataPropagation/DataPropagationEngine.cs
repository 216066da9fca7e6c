/*
 * Holds the IDataPropagator instances sorted by ExecutionOrder and runs them either per changed
 * entity or in a batch. Field ids registered through RegisterFieldChange accumulate in a set.
 * RunNecessaryPropagation then runs, project-wide, every propagator whose trigger ids overlap that
 * set, and empties it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.Core.DataPropagation
{
	public class DataPropagationEngine
	{
		private readonly IDataPropagator[] _propagators;
		private readonly HashSet<int> _registeredFieldChanged = new HashSet<int>();

		public DataPropagationEngine()
		{
			// Discovers propagators by reflection in this assembly, so each implementing type
			// needs a public parameterless constructor.
			_propagators = GetDataPropagators(GetType().GetTypeInfo().Assembly).OrderBy(p => p.ExecutionOrder).ToArray();
		}

		public DataPropagationEngine(IEnumerable<object> aPropagators)
		{
			_propagators = aPropagators.Cast<IDataPropagator>().OrderBy(p => p.ExecutionOrder).ToArray();
		}

		public void RegisterFieldChange(int aFieldId)
		{
			_registeredFieldChanged.Add(aFieldId);
		}

		public void RunNecessaryPropagation(UnitOfWorkForSmart aUnitOfWork, int aProjectId)
		{
			foreach (var propagator in _propagators)
			{
				if (propagator.TriggerFieldIds.Overlaps(_registeredFieldChanged))
				{
					propagator.ExecuteForAll(aUnitOfWork, aProjectId);
				}
			}

			_registeredFieldChanged.Clear();
		}

		public void RunImmediatePropagationsOnDataChange(UnitOfWorkForSmart aUnitOfWork, int aProjectId, int aFieldId, EntityForSmart anEntity)
		{
			foreach (var propagator in _propagators)
			{
				// Every propagator is called here; each one checks the entity type and the field
				// id itself.
				propagator.ExecuteForSingle(aUnitOfWork, aProjectId, anEntity, aFieldId);
			}
		}

		private static IEnumerable<IDataPropagator> GetDataPropagators(Assembly assembly)
		{
			return assembly.DefinedTypes
			               .Where(type => type.ImplementedInterfaces.Contains(typeof(IDataPropagator)))
			               .Select(type => (IDataPropagator) Activator.CreateInstance(type.AsType()));
		}
	}
}
