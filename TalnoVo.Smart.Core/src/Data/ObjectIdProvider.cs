/*
 * Hands out integer ids from blocks of 500 reserved in a single-row KeyTable. When no block is
 * held or the block is used up, the table is reread and surplus rows are deleted. The stored
 * Current becomes the next id, and Current is advanced by 500 and written back. Later calls count
 * up in memory under the lock.
 */
using System.Linq;
using SQLite;
using SQLiteNetExtensions.Extensions;

namespace TalnoVo.Smart.Core.Data
{
	public class ObjectIdProvider : IObjectIdProvider
	{
		const int IdRange = 500, IdInit = 100_000;

		readonly SQLiteConnection _database;
		private int _currentId;

		private readonly object _lock = new object();
		private KeyTable _currentKeyTableInstance;

		public ObjectIdProvider(SQLiteConnection aDatabase)
		{
			_database = aDatabase;
		}

		public int GetNextId()
		{
			int id;
			lock (_lock)
			{
				// On an empty table the first block is 100000..100499, with 100500 stored; the
				// refill fires when _currentId reaches that stored value.
				if (_currentKeyTableInstance == null || _currentId == _currentKeyTableInstance.Current)
				{
					var keyTableInstances = _database.GetAllWithChildren<KeyTable>();
					if (keyTableInstances.Count > 1)
					{
						foreach (var keyTableInstance in keyTableInstances.Skip(1))
						{
							_database.Delete(keyTableInstance);
						}
					}

					_currentKeyTableInstance = keyTableInstances.FirstOrDefault() ??
					                           new KeyTable
					                           {
						                           Current = IdInit
					                           };
					_currentId = _currentKeyTableInstance.Current;
					_currentKeyTableInstance.Current += IdRange;
					_database.InsertOrReplaceWithChildren(_currentKeyTableInstance);
				}

				id = _currentId++;
			}

			return id;
		}
	}

	[Table("KeyTable")]
	public class KeyTable
	{
		[PrimaryKey, AutoIncrement] public int Id { get; set; }
		public int Current { get; set; }
	}
}
