/*
 * Gives a data unit of work typed read access to the program's entities and lookup tables, and
 * ties saving to project bookkeeping. Each entity type gets the same set of reads: every row, rows
 * under a parent id, one row with its children, an existence test and a count. These reads merge
 * what the unit of work holds in memory with what the database holds, while the lookup tables are
 * read straight from DBD_DatabaseAccess. Every locked read goes through one static lock that all
 * instances share. Before a save, the class stamps the bound project's modification date and asks
 * the data propagation engine to run, and it forwards single field changes to that engine as they
 * happen. Composite helpers derive a project's calculation state, create single records on demand
 * and copy a template project's data into another project.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using TalnoVo.Smart.Core.DataPropagation;

namespace TalnoVo.Smart.Core.Data
{
    /// <summary>
    /// A project is bound through ProjectIdForDataPropagation, where 0 means none is bound. Only
    /// with a bound project do the modification timestamp and the save-time propagation happen.
    /// </summary>
    public class UnitOfWorkForSmart : UnitOfWork
    {
        #region Fields

        /// <summary>
        /// The lock is static, so it serialises the locked reads of every UnitOfWorkForSmart
        /// instance in the process, not just those of one instance. Monitor locks are reentrant, so
        /// a locked method may call another locked method on the same thread without blocking
        /// itself.
        /// </summary>
        private static readonly object _locker = new object();

        #endregion Fields

        #region Public Methods

        /// <summary>
        /// The lock is held only while the base class builds the result. A caller that enumerates
        /// the returned sequence later does so outside the lock.
        /// </summary>
        public IEnumerable<CalcResultInfo> GetAllCalcResultInfos()
        {
            lock (_locker)
            {
                return GetAllWithChildren<CalcResultInfo>();
            }
        }

        /// <summary>
        /// Rows are selected by their ProjectId foreign key. An id that matches nothing gives an
        /// empty result rather than an error.
        /// </summary>
        public IEnumerable<CalcResultInfo> GetAllCalcResultInfosForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<CalcResultInfo>(x => x.ProjectId == parentId);
            }
        }

        /// <summary>
        /// Checks the unit of work's in-memory entity map first, then the table. A tracked
        /// CalcResultInfo that isn't marked Deleted answers true at once, which covers objects
        /// created here and not yet saved.
        /// </summary>
        public bool IsCalcResultInfoExist(int id)
        {
            lock (_locker)
            {
                // The map is searched by id alone, which is why the type test on the next line is
                // needed.
                var o = FindObjectInEntityMap(id);
                if (o is CalcResultInfo && o.State != EntityState.Deleted)
                {
                    return true;
                }

                // This is reached when nothing is tracked under the id, when a different type is
                // tracked under it, or when the tracked object is marked Deleted. In each of these
                // cases the answer comes only from the named table.
                return IsObjectExistingInDb("DBT_CalcResultInfo", id);
            }
        }

        /// <summary>
        /// The entity is returned with its children loaded. The shown code does no null or range
        /// check on the id.
        /// </summary>
        public CalcResultInfo GetCalcResultInfoById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<CalcResultInfo>(id);
            }
        }

        public int GetCalcResultInfoCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<CalcResultInfo>();
                // The saved count is corrected for pending changes: new objects are added and
                // objects marked for deletion are subtracted. For example, 10 rows in the table, 2
                // new objects and 1 deleted one give 10 + 2 - 1 = 11. Modified objects leave the
                // count unchanged.
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<CalcResultInfo>();
            }
        }

        public IEnumerable<ChoiceList> GetAllChoiceLists()
        {
            lock (_locker)
            {
                return GetAllWithChildren<ChoiceList>();
            }
        }

        public IEnumerable<ChoiceList> GetAllChoiceListsForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<ChoiceList>(x => x.ProjectId == parentId);
            }
        }

        public bool IsChoiceListExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is ChoiceList && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_ChoiceList", id);
            }
        }

        public ChoiceList GetChoiceListById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<ChoiceList>(id);
            }
        }

        public int GetChoiceListCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<ChoiceList>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<ChoiceList>();
            }
        }

        public IEnumerable<ChoiceListEntry> GetAllChoiceListEntrys()
        {
            lock (_locker)
            {
                return GetAllWithChildren<ChoiceListEntry>();
            }
        }

        public IEnumerable<ChoiceListEntry> GetAllChoiceListEntrysForChoiceList(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<ChoiceListEntry>(x => x.ChoiceListId == parentId);
            }
        }

        public bool IsChoiceListEntryExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is ChoiceListEntry && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_ChoiceListEntry", id);
            }
        }

        public ChoiceListEntry GetChoiceListEntryById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<ChoiceListEntry>(id);
            }
        }

        public int GetChoiceListEntryCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<ChoiceListEntry>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<ChoiceListEntry>();
            }
        }

        /// <summary>
        /// The Error reads follow the same pattern as the others, but their parent filter is
        /// CalcResultInfoId rather than ProjectId.
        /// </summary>
        public IEnumerable<Error> GetAllErrors()
        {
            lock (_locker)
            {
                return GetAllWithChildren<Error>();
            }
        }

        public IEnumerable<Error> GetAllErrorsForCalcResultInfo(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<Error>(x => x.CalcResultInfoId == parentId);
            }
        }

        public bool IsErrorExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is Error && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_Error", id);
            }
        }

        public Error GetErrorById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<Error>(id);
            }
        }

        public int GetErrorCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<Error>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<Error>();
            }
        }

        /// <summary>
        /// ExpressionSimple has no parent-filtered read; it is only read in full, by id, tested or
        /// counted.
        /// </summary>
        public IEnumerable<ExpressionSimple> GetAllExpressionSimples()
        {
            lock (_locker)
            {
                return GetAllWithChildren<ExpressionSimple>();
            }
        }

        public bool IsExpressionSimpleExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is ExpressionSimple && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_ExpressionSimple", id);
            }
        }

        public ExpressionSimple GetExpressionSimpleById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<ExpressionSimple>(id);
            }
        }

        public int GetExpressionSimpleCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<ExpressionSimple>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<ExpressionSimple>();
            }
        }

        /// <summary>
        /// The doubled "s" in these names comes from appending a plural to GeneralSettings. Callers
        /// must use the names as they stand.
        /// </summary>
        public IEnumerable<GeneralSettings> GetAllGeneralSettingss()
        {
            lock (_locker)
            {
                return GetAllWithChildren<GeneralSettings>();
            }
        }

        public IEnumerable<GeneralSettings> GetAllGeneralSettingssForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<GeneralSettings>(x => x.ProjectId == parentId);
            }
        }

        public bool IsGeneralSettingsExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is GeneralSettings && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_GeneralSettings", id);
            }
        }

        public GeneralSettings GetGeneralSettingsById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<GeneralSettings>(id);
            }
        }

        public int GetGeneralSettingsCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<GeneralSettings>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<GeneralSettings>();
            }
        }

        public IEnumerable<Manifold> GetAllManifolds()
        {
            lock (_locker)
            {
                return GetAllWithChildren<Manifold>();
            }
        }

        /// <summary>
        /// Manifolds hang off a storey, not directly off a project, so this filter uses StoreyId.
        /// </summary>
        public IEnumerable<Manifold> GetAllManifoldsForStorey(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<Manifold>(x => x.StoreyId == parentId);
            }
        }

        public bool IsManifoldExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is Manifold && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_Manifold", id);
            }
        }

        public Manifold GetManifoldById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<Manifold>(id);
            }
        }

        public int GetManifoldCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<Manifold>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<Manifold>();
            }
        }

        public IEnumerable<PipeSpacing> GetAllPipeSpacings()
        {
            lock (_locker)
            {
                return GetAllWithChildren<PipeSpacing>();
            }
        }

        public IEnumerable<PipeSpacing> GetAllPipeSpacingsForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<PipeSpacing>(x => x.ProjectId == parentId);
            }
        }

        public bool IsPipeSpacingExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is PipeSpacing && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_PipeSpacing", id);
            }
        }

        public PipeSpacing GetPipeSpacingById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<PipeSpacing>(id);
            }
        }

        public int GetPipeSpacingCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<PipeSpacing>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<PipeSpacing>();
            }
        }

        /// <summary>
        /// Projects are top-level rows, so they have no parent-filtered read. GetTemplateProject
        /// below selects one by its flag instead.
        /// </summary>
        public IEnumerable<Project> GetAllProjects()
        {
            lock (_locker)
            {
                return GetAllWithChildren<Project>();
            }
        }

        public bool IsProjectExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is Project && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_Project", id);
            }
        }

        public Project GetProjectById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<Project>(id);
            }
        }

        public int GetProjectCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<Project>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<Project>();
            }
        }

        public IEnumerable<ProjectData> GetAllProjectDatas()
        {
            lock (_locker)
            {
                return GetAllWithChildren<ProjectData>();
            }
        }

        public IEnumerable<ProjectData> GetAllProjectDatasForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<ProjectData>(x => x.ProjectId == parentId);
            }
        }

        public bool IsProjectDataExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is ProjectData && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_ProjectData", id);
            }
        }

        public ProjectData GetProjectDataById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<ProjectData>(id);
            }
        }

        public int GetProjectDataCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<ProjectData>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<ProjectData>();
            }
        }

        public IEnumerable<ResultsFileInfo> GetAllResultsFileInfos()
        {
            lock (_locker)
            {
                return GetAllWithChildren<ResultsFileInfo>();
            }
        }

        public IEnumerable<ResultsFileInfo> GetAllResultsFileInfosForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<ResultsFileInfo>(x => x.ProjectId == parentId);
            }
        }

        public bool IsResultsFileInfoExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is ResultsFileInfo && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_ResultsFileInfo", id);
            }
        }

        public ResultsFileInfo GetResultsFileInfoById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<ResultsFileInfo>(id);
            }
        }

        public int GetResultsFileInfoCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<ResultsFileInfo>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<ResultsFileInfo>();
            }
        }

        public IEnumerable<Room> GetAllRooms()
        {
            lock (_locker)
            {
                return GetAllWithChildren<Room>();
            }
        }

        public IEnumerable<Room> GetAllRoomsForStorey(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<Room>(x => x.StoreyId == parentId);
            }
        }

        /// <summary>
        /// Room has three parent filters: storey, manifold and room type. Each one matches only
        /// that single foreign key.
        /// </summary>
        public IEnumerable<Room> GetAllRoomsForManifold(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<Room>(x => x.ManifoldId == parentId);
            }
        }

        public IEnumerable<Room> GetAllRoomsForRoomType(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<Room>(x => x.RoomTypeId == parentId);
            }
        }

        public bool IsRoomExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is Room && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_Room", id);
            }
        }

        public Room GetRoomById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<Room>(id);
            }
        }

        public int GetRoomCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<Room>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<Room>();
            }
        }

        public IEnumerable<RoomType> GetAllRoomTypes()
        {
            lock (_locker)
            {
                return GetAllWithChildren<RoomType>();
            }
        }

        public IEnumerable<RoomType> GetAllRoomTypesForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<RoomType>(x => x.ProjectId == parentId);
            }
        }

        public bool IsRoomTypeExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is RoomType && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_RoomType", id);
            }
        }

        public RoomType GetRoomTypeById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<RoomType>(id);
            }
        }

        public int GetRoomTypeCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<RoomType>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<RoomType>();
            }
        }

        /// <summary>
        /// StaticProjectData has no parent filter. GetStaticProjectData below expects at most one
        /// such row.
        /// </summary>
        public IEnumerable<StaticProjectData> GetAllStaticProjectDatas()
        {
            lock (_locker)
            {
                return GetAllWithChildren<StaticProjectData>();
            }
        }

        public bool IsStaticProjectDataExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is StaticProjectData && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_StaticProjectData", id);
            }
        }

        public StaticProjectData GetStaticProjectDataById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<StaticProjectData>(id);
            }
        }

        public int GetStaticProjectDataCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<StaticProjectData>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<StaticProjectData>();
            }
        }

        public IEnumerable<Storey> GetAllStoreys()
        {
            lock (_locker)
            {
                return GetAllWithChildren<Storey>();
            }
        }

        public IEnumerable<Storey> GetAllStoreysForProject(int parentId)
        {
            lock (_locker)
            {
                return GetAllWithChildren<Storey>(x => x.ProjectId == parentId);
            }
        }

        public bool IsStoreyExist(int id)
        {
            lock (_locker)
            {
                var o = FindObjectInEntityMap(id);
                if (o is Storey && o.State != EntityState.Deleted)
                {
                    return true;
                }

                return IsObjectExistingInDb("DBT_Storey", id);
            }
        }

        public Storey GetStoreyById(int id)
        {
            lock (_locker)
            {
                return GetWithChildren<Storey>(id);
            }
        }

        public int GetStoreyCount()
        {
            lock (_locker)
            {
                var objectsInEntityMap = GetObjectsInEntityMap().OfType<Storey>();
                return objectsInEntityMap.Count(e => e.State == EntityState.New) - objectsInEntityMap.Count(e => e.State == EntityState.Deleted) + GetObjectCountInDb<Storey>();
            }
        }

        /// <summary>
        /// The DBD lookup tables are read directly through DBD_DatabaseAccess, bypassing the entity
        /// map. Pending in-memory changes therefore play no part in these reads.
        /// </summary>
        public IEnumerable<DBD_ChoiceListKind> GetAllChoiceListKinds()
        {
            lock (_locker)
            {
                // ToList runs the query inside the lock, so the returned list is already filled
                // when the lock is released.
                return DBD_DatabaseAccess.Table<DBD_ChoiceListKind>().ToList();
            }
        }

        public DBD_ChoiceListKind GetChoiceListKindById(int id)
        {
            lock (_locker)
            {
                // This returns null when no row has the id, instead of throwing.
                return DBD_DatabaseAccess.Table<DBD_ChoiceListKind>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int GetChoiceListKindCount()
        {
            lock (_locker)
            {
                // The count is the table's row count alone; no entity-map correction applies here.
                return DBD_DatabaseAccess.Table<DBD_ChoiceListKind>().Count();
            }
        }

        public IEnumerable<DBD_ResultFileType> GetAllResultFileTypes()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_ResultFileType>().ToList();
            }
        }

        public DBD_ResultFileType GetResultFileTypeById(int id)
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_ResultFileType>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int GetResultFileTypeCount()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_ResultFileType>().Count();
            }
        }

        public IEnumerable<DBD_SurroundingAboveType> GetAllSurroundingAboveTypes()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_SurroundingAboveType>().ToList();
            }
        }

        public DBD_SurroundingAboveType GetSurroundingAboveTypeById(int id)
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_SurroundingAboveType>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int GetSurroundingAboveTypeCount()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_SurroundingAboveType>().Count();
            }
        }

        public IEnumerable<DBD_SurroundingUnderType> GetAllSurroundingUnderTypes()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_SurroundingUnderType>().ToList();
            }
        }

        public DBD_SurroundingUnderType GetSurroundingUnderTypeById(int id)
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_SurroundingUnderType>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int GetSurroundingUnderTypeCount()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_SurroundingUnderType>().Count();
            }
        }

        public IEnumerable<DBD_TypPG> GetAllTypPGs()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_TypPG>().ToList();
            }
        }

        public DBD_TypPG GetTypPGById(int id)
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_TypPG>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int GetTypPGCount()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_TypPG>().Count();
            }
        }

        public IEnumerable<DBD_UnitID> GetAllUnitIDs()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_UnitID>().ToList();
            }
        }

        public DBD_UnitID GetUnitIDById(int id)
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_UnitID>().FirstOrDefault(x => x.Id == id);
            }
        }

        public int GetUnitIDCount()
        {
            lock (_locker)
            {
                return DBD_DatabaseAccess.Table<DBD_UnitID>().Count();
            }
        }

        #endregion Public Methods

        #region

        /// <summary>
        /// A value of 0 means no project is bound. BeforeSave, RunNecessaryPropagation and
        /// RegisterFieldChange all test for it before touching the project.
        /// </summary>
        public int ProjectIdForDataPropagation { get; set; }

        /// <summary>
        /// When this is set, BeforeSave skips the timestamp but still runs the save-time
        /// propagation.
        /// </summary>
        public bool DisableSettingLastModificationDate { get; set; }

        /// <summary>
        /// When this is false, both the save-time propagation and the per-field propagation become
        /// no-ops, and field changes are not even passed to the engine.
        /// </summary>
        public bool DataPropagationsEnabled { get; set; } = true;

        /// <summary>
        /// The engine receives every recorded field change, and it is handed this unit of work
        /// whenever propagation runs.
        /// </summary>
        private readonly DataPropagationEngine _dataPropagationEngine;

        /// <summary>
        /// This constructor binds a project and builds its own engine from the caller's id
        /// provider.
        /// </summary>
        public UnitOfWorkForSmart(SQLiteHandler aSqliteHandler, IObjectIdProvider aObjectIdProvider, int aProjectIdForDataPropagation)
            : base(aSqliteHandler, aObjectIdProvider)
        {
            ProjectIdForDataPropagation = aProjectIdForDataPropagation;
            _dataPropagationEngine = new DataPropagationEngine();
        }

        /// <summary>
        /// This constructor takes an existing engine, builds an ObjectIdProvider over the same
        /// SQLite handler and leaves ProjectIdForDataPropagation at 0. Propagation and timestamps
        /// stay off until a project id is assigned.
        /// </summary>
        public UnitOfWorkForSmart(SQLiteHandler aSqliteHandler, DataPropagationEngine aDataPropagationEngine)
            : base(aSqliteHandler, new ObjectIdProvider(aSqliteHandler))
        {
            _dataPropagationEngine = aDataPropagationEngine;
        }

        public Project GetTemplateProject()
        {
            lock (_locker)
            {
                // Returns the first project flagged IsTemplate, or null if none is flagged. If
                // several are flagged, which one comes first depends on the order the base query
                // returns.
                return GetAllWithChildren<Project>(p => p.IsTemplate).FirstOrDefault();
            }
        }

        public ChoiceList GetChoiceListForProject(int parentId, ChoiceListKind aChoiceListKind)
        {
            lock (_locker)
            {
                // Only the list with ListId 0 is matched. Lists of the same kind under a non-zero
                // ListId are reached through the overload below.
                return GetAllWithChildren<ChoiceList>(x => x.ProjectId == parentId && x.ChoiceListKind == aChoiceListKind && x.ListId == 0).FirstOrDefault();
            }
        }

        public ChoiceList GetChoiceListForProject(int parentId, ChoiceListKind aChoiceListKind, int aListId)
        {
            lock (_locker)
            {
                // The project, kind and list id must all match. When nothing matches, the result
                // is null.
                return GetAllWithChildren<ChoiceList>(x => x.ProjectId == parentId && x.ChoiceListKind == aChoiceListKind && x.ListId == aListId).FirstOrDefault();
            }
        }

        /// <summary>
        /// Spacings made for this system take priority. If there are none, the project's
        /// system-independent spacings, where ForSystem is 0, are returned instead. The result
        /// may still be empty.
        /// </summary>
        public List<PipeSpacing> GetAllPipeSpacingsForProjectAndSystem(int parentId, int aSystem)
        {
            lock (_locker)
            {
                var result = GetAllWithChildren<PipeSpacing>(x => x.ProjectId == parentId && x.ForSystem == aSystem);
                // For example, with system 2 and no spacings for it, the query is repeated for
                // ForSystem 0. If system 2 has at least one spacing, the system-independent ones
                // are not added.
                if (result == null || result.Count == 0)
                {
                    result = GetAllWithChildren<PipeSpacing>(x => x.ProjectId == parentId && x.ForSystem == 0);
                }
                return result;
            }
        }

        /// <summary>
        /// Single throws when the project has no settings row or has more than one, so this method
        /// requires exactly one. The lock is taken only inside the called read.
        /// </summary>
        public GeneralSettings GetGeneralSettingsForProject(int aProjectId)
        {
            return GetAllGeneralSettingssForProject(aProjectId).Single();
        }

        /// <summary>
        /// As with the settings above, Single requires exactly one ProjectData row for the project
        /// and throws otherwise.
        /// </summary>
        public ProjectData GetProjectDataForProject(int aProjectId)
        {
            return GetAllProjectDatasForProject(aProjectId).Single();
        }

        /// <summary>
        /// Combines two separately locked reads. Because the class lock is not held between them,
        /// another thread can change the data in between.
        /// </summary>
        public CalculationResultState CalcResultState(int aProjectId)
        {
            // Project data is fetched before the results check, so a project without exactly one
            // ProjectData row throws even when it has never been calculated.
            var projectData = GetProjectDataForProject(aProjectId);
            var anyResultExists = GetAllResultsFileInfosForProject(aProjectId).Any();
            // With no result files at all, the state is NotCalculated, whatever the dates say.
            if (!anyResultExists)
            {
                return CalculationResultState.NotCalculated;
            }

            // DateTime.MinValue counts as never calculated. Equal dates count as up to date. For
            // example, a calculation at 10:00 followed by a change stamped 10:05 gives OutOfDate,
            // while a calculation at 10:05 after a change at 10:00 gives UpToDate.
            if ((projectData.LastCalculationDate > DateTime.MinValue) && (projectData.LastCalculationDate >= projectData.LastModificationDate))
            {
                return CalculationResultState.UpToDate;
            }

            return CalculationResultState.OutOfDate;
        }

        public StaticProjectData GetStaticProjectData()
        {
            // SingleOrDefault throws if more than one row exists. When there is none, a new object
            // is made with CreateObject instead of returning null.
            return GetAllStaticProjectDatas().SingleOrDefault() ?? CreateObject<StaticProjectData>();
        }

        public CalcResultInfo GetCalcResultInfoForProject(int aProjectId)
        {
            // Returns the project's only CalcResultInfo. When the project has none, a new one is
            // created and linked to the project; more than one row makes SingleOrDefault throw.
            return GetAllCalcResultInfosForProject(aProjectId).SingleOrDefault() ?? CreateCalcResultInfoForProject(aProjectId);
        }

        private CalcResultInfo CreateCalcResultInfoForProject(int aProjectId)
        {
            // ProjectId is set after creation, so the object starts out unlinked from any project.
            var item = CreateObject<CalcResultInfo>();
            item.ProjectId = aProjectId;
            return item;
        }

        public List<Storey> GetAllStoreysForProjectOrdered(int parentId)
        {
            lock (_locker)
            {
                // Storeys are sorted in ascending StoreyIndex order. OrderBy is stable, so storeys
                // that share an index keep the order the query returned them in.
                return GetAllWithChildren<Storey>(x => x.ProjectId == parentId).OrderBy(k => k.StoreyIndex).ToList();
            }
        }

        /// <summary>
        /// The caller supplies the whole filter expression. Despite the name, nothing here limits
        /// it to storey conditions.
        /// </summary>
        public List<Room> GetAllRoomsForStoreys(Expression<Func<Room, bool>> aFilter)
        {
            lock (_locker)
            {
                return GetAllWithChildren(aFilter);
            }
        }

        /// <summary>
        /// The caller's filter is passed through unchanged, in the same way as the room variant
        /// above.
        /// </summary>
        public List<Manifold> GetAllManifoldsForStoreys(Expression<Func<Manifold, bool>> aFilter)
        {
            lock (_locker)
            {
                return GetAllWithChildren(aFilter);
            }
        }

        /// <summary>
        /// The base class's pre-save step runs first. Then this method stamps the modification
        /// date, and the propagation runs last, after the stamp.
        /// </summary>
        protected override void BeforeSave()
        {
            base.BeforeSave();

            if (!DisableSettingLastModificationDate && (ProjectIdForDataPropagation != 0))
            {
                // Only a unit of work holding at least one entity that isn't in the Default state
                // counts as changed.
                var anyModified = GetObjectsInEntityMap().Any(e => e.State != EntityState.Default);
                if (anyModified)
                {
                    // This test covers every tracked entity, including unchanged ones. It is false
                    // only when all tracked entities are marked Deleted; for example, a map
                    // holding one deleted room gets no timestamp.
                    var anySaved = GetObjectsInEntityMap().Any(e => e.State != EntityState.Deleted);
                    if (anySaved)
                    {
                        // GetProjectDataForProject uses Single, so a bound project without exactly
                        // one ProjectData row makes the save throw here.
                        var pd = GetProjectDataForProject(ProjectIdForDataPropagation);
                        if (pd != null)
                        {
                            // The stamp is taken in UTC. CalcResultState compares it with
                            // LastCalculationDate, so saving changes makes an earlier calculation
                            // OutOfDate.
                            pd.LastModificationDate = DateTime.UtcNow;
                        }
                    }
                }
            }
            RunNecessaryPropagation();
        }

        /// <summary>
        /// This runs on every save that reaches it. The engine decides which of the recorded
        /// changes need work.
        /// </summary>
        private void RunNecessaryPropagation()
        {
            if (!DataPropagationsEnabled)
            {
                return;
            }
            if (ProjectIdForDataPropagation != 0)
            {
                // This uses the same test as the timestamp in BeforeSave: the engine is skipped
                // only when every tracked entity is marked Deleted.
                var anySaved = GetObjectsInEntityMap().Any(e => e.State != EntityState.Deleted);
                if (anySaved)
                {
                    _dataPropagationEngine.RunNecessaryPropagation(this, ProjectIdForDataPropagation);
                }
            }
        }

        /// <summary>
        /// Each field change is recorded for the later pass at save time, and the immediate
        /// propagations for that field run right away against the bound project; with no project
        /// bound, they don't run.
        /// </summary>
        internal void RegisterFieldChange(int aFieldId, EntityForSmart anEntity)
        {
            // Returning here also skips recording the change, so a later save does not pass this
            // field to the engine.
            if (!DataPropagationsEnabled)
            {
                return;
            }
            // The change is recorded even when no project is bound. Only the immediate propagation
            // below depends on the project id.
            _dataPropagationEngine.RegisterFieldChange(aFieldId);
            if (ProjectIdForDataPropagation != 0)
                _dataPropagationEngine.RunImmediatePropagationsOnDataChange(this, ProjectIdForDataPropagation, aFieldId, anEntity);
        }

        /// <summary>
        /// Reads the project's choice lists, then calls Delete on each list of the given kind.
        /// Their entries are not touched by this method.
        /// </summary>
        public void RemoveAllChoiceListsByListKindAndProjectId(int projectId, ChoiceListKind catalogChoiceListKind)
        {
            var choiceLists = GetAllChoiceListsForProject(projectId);

            foreach (var choiceList in choiceLists)
            {
                if (choiceList.ChoiceListKind == catalogChoiceListKind)
                {
                    choiceList.Delete();
                }
            }
        }

        /// <summary>
        /// Requires exactly one GeneralSettings row and one ProjectData row for both projects,
        /// because the called getters use Single. The method combines several separately locked
        /// reads and takes no lock of its own.
        /// </summary>
        public void CopyFromTemplate(int aDestProjectId, Project aTemplate)
        {
            var gs = GetGeneralSettingsForProject(aTemplate.Id);
            var destgs = GetGeneralSettingsForProject(aDestProjectId);
            if (gs != null)
            {
                // The copy goes from the template onto the destination's existing row, so no
                // second settings row is created.
                destgs?.CopyFrom(gs);
            }

            var pd = GetProjectDataForProject(aTemplate.Id);
            var destpd = GetProjectDataForProject(aDestProjectId);
            if (pd != null)
            {
                destpd?.CopyFrom(pd);
            }

            if (destpd != null)
            {
                // The name is cleared after the copy, so the destination never keeps the
                // template's project name.
                destpd.ProjectName = null;
            }

            // Room types come from MainModule.DataManager's buffered read for this unit of work,
            // not from the GetAllRoomTypesForProject method in this class.
            var roomTypesTemplates = MainModule.DataManager.GetBufferedRoomTypesForProject(this, aTemplate.Id);
            foreach (var roomType in roomTypesTemplates)
            {
                // Each clone is given the destination project id. The template's room type keeps
                // its own id and project.
                var dest = roomType.Clone();
                dest.ProjectId = aDestProjectId;
            }

            // Every pipe spacing of the template is copied, whatever its ForSystem value.
            var pipeSpacings = GetAllPipeSpacingsForProject(aTemplate.Id);
            foreach (var pipeSpacing in pipeSpacings)
            {
                var dest = pipeSpacing.Clone();
                dest.ProjectId = aDestProjectId;
            }

            var choiceLists = GetAllChoiceListsForProject(aTemplate.Id);
            foreach (var choiceList in choiceLists)
            {
                var dest = choiceList.Clone();
                dest.ProjectId = aDestProjectId;
                // Entries are looked up under the template list's id, and each cloned entry is
                // then linked to the cloned list's id.
                var choiceListEntries = GetAllChoiceListEntrysForChoiceList(choiceList.Id);
                foreach (var choiceListEntry in choiceListEntries)
                {
                    var cleDest = choiceListEntry.Clone();
                    // This uses dest.Id, so the cloned list must already have its id when Clone
                    // returns.
                    cleDest.ChoiceListId = dest.Id;
                }
            }
        }

        #endregion
    }
}
