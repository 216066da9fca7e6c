/*
 * Contract for a unit of work over Entity objects: it creates entities, keeps an entity map by id,
 * queries with an optional filter and persists pending changes through Save.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace TalnoVo.Smart.Core.Data
{
	public interface IUnitOfWork
	{
		IObjectIdProvider ObjectIdProvider { get; }
		T CreateObject<T>() where T : Entity;
		Entity FindObjectInEntityMap(int anId);
		void Save();
		List<T> GetAllWithChildren<T>(Expression<Func<T, bool>> filter = null) where T: Entity, new();
		void RemoveEntityFromEntityMap(Entity anEntity);
		void AddEntityToEntityMap(Entity anEntity);
	}
}
