/*
 * Tracks entities in an id-keyed identity map and writes their pending changes to SQLite in one
 * transaction. Reads merge database rows with the map: cached instances replace loaded ones,
 * deleted ones are hidden and new unsaved ones are appended. Fresh rows get this unit of work
 * through EntityLoaded. Save runs FK validation and per-entity BeforeSave hooks, then does
 * inserts, updates, deletes and EntitySaved callbacks inside the transaction.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace TalnoVo.Smart.Core.Data
{
	public class UnitOfWork : IUnitOfWork
	{
		/// <summary>
		/// Keyed by Entity.Id, so each id holds one instance; Dictionary.Add in the mapping methods
		/// throws on a duplicate id.
		/// </summary>
		private readonly Dictionary<int, Entity> _entityMap = new Dictionary<int, Entity>();
		private readonly SQLiteConnection _database;
		protected SQLiteConnection DBD_DatabaseAccess => _database;

		public IObjectIdProvider ObjectIdProvider { get; }

		public UnitOfWork(SQLiteConnection aSqliteConnection, IObjectIdProvider aObjectIdProvider)
		{
			_database = aSqliteConnection;
			ObjectIdProvider = aObjectIdProvider;
		}

		public List<T> GetAllWithChildren<T>(Expression<Func<T, bool>> filter = null) where T : Entity, new()
		{
			var result = _database.GetAllWithChildren(filter);

			// Walks backwards so RemoveAt does not shift the rows still to be visited.
			for (var i = result.Count - 1; i >= 0; i--)
			{
				var entity = result[i];
				if (_entityMap.TryGetValue(entity.Id, out var cachedEntity))
				{
					if (cachedEntity.State == EntityState.Deleted)
						result.RemoveAt(i);
					else
						result[i] = (T) cachedEntity;
				}
				else
				{
					result[i].EntityLoaded(this);
				}
			}

			// Dodanie obiektów nowo utworzonych
			var filterToExec = filter?.Compile();
			// New entities have no row yet, so they are matched in memory against the compiled
			// filter; a null filter keeps them all.
			result.AddRange(_entityMap.Values.OfType<T>().Where(e => e.State == EntityState.New && (filterToExec == null || filterToExec(e))));

			return result;
		}

		protected T GetWithChildren<T>(int anId) where T : Entity, new()
		{
			// A cached instance is returned without reading the database, so a new entity that has
			// no row yet is found too.
			if (_entityMap.TryGetValue(anId, out var cachedEntity))
			{
				return (T) cachedEntity;
			}

			var result = _database.GetWithChildren<T>(anId);
			result.EntityLoaded(this);

			return result;
		}

		public void Save()
		{
			BeforeSave();

			// Entities still in EntityState.Default are skipped, so a map with no changes starts
			// no transaction.
			var entitiesToSave = _entityMap.Values.Where(e => e.State != EntityState.Default).ToArray();
			if (entitiesToSave.Any())
			{
				foreach (var entityToSave in entitiesToSave.Where(e => e.State != EntityState.Deleted))
				{
					entityToSave.ValidateFKs();
				}

				foreach (var entityToSave in entitiesToSave.Where(e => e.State != EntityState.Deleted))
				{
					entityToSave.BeforeSave();
				}

				// Snapshot taken before the transaction so the cleanup after commit works on the
				// same deleted set.
				var entitiesToRemove = entitiesToSave.Where(e => e.State == EntityState.Deleted).ToArray();
				// If any step throws, RunInTransaction rolls back and the exception skips the map
				// cleanup below, so deleted entities stay tracked.
				_database.RunInTransaction(() =>
				{
					foreach (var newEntityToSave in entitiesToSave.Where(e => e.State == EntityState.New))
					{
						_database.InsertOrReplaceWithChildren(newEntityToSave);
					}

					foreach (var modifiedEntityToSave in entitiesToSave.Where(e => e.State == EntityState.Modified))
					{
						_database.InsertOrReplaceWithChildren(modifiedEntityToSave);
					}

					foreach (var entityToRemove in entitiesToRemove)
					{
						_database.Delete(entityToRemove);
					}

					foreach (var savedEntity in entitiesToSave)
					{
						savedEntity.EntitySaved();
					}
				});

				// Only once the transaction is committed does a deleted entity leave the map and
				// lose its unit of work.
				foreach (var entityToRemove in entitiesToRemove)
				{
					_entityMap.Remove(entityToRemove.Id);
					entityToRemove.UnitOfWork = null;
				}
			}
		}

		protected virtual void BeforeSave()
		{
		}

		public T CreateObject<T>() where T : Entity
		{
			// T needs a constructor taking this unit of work, and the id it sets there is the map
			// key; Add throws if that id is already tracked.
			var result = (T) Activator.CreateInstance(typeof(T), this);
			_entityMap.Add(result.Id, result);
			result.UnitOfWork = this;
			return result;
		}

		public void DeleteObject(int anId)
		{
			FindObjectInEntityMap(anId)?.Delete();
		}

		public void RemoveEntityFromEntityMap(Entity anEntity)
		{
			_entityMap.Remove(anEntity.Id);
		}

		public void AddEntityToEntityMap(Entity anEntity)
		{
			_entityMap.Add(anEntity.Id, anEntity);
		}

		public Entity FindObjectInEntityMap(int anId)
		{
			_entityMap.TryGetValue(anId, out var result);
			return result;
		}

		protected bool IsObjectExistingInDb(string aTableName, int anId)
		{
			// Doubling ] keeps the name inside the bracket-quoted identifier, while the id goes in
			// as a parameter.
			var escapedTableName = aTableName?.Replace("]", "]]");
			return _database.ExecuteScalar<int>($"SELECT 1 FROM [{escapedTableName}] WHERE [Id] = ?", anId) == 1;
		}

		protected int GetObjectCountInDb<T>() where T : Entity, new()
		{
			return _database.Table<T>().Count();
		}

		public IEnumerable<Entity> GetObjectsInEntityMap()
		{
			return _entityMap.Values;
		}
	}
}
