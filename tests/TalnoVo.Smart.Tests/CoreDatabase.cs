/*
 * Opens a new SQLite database in a temporary folder for each instance and hands out units of work
 * on it; the folder is deleted on Dispose. The assembly attribute makes the tests run one at a
 * time, so tests sharing the static storey names, the room-type buffers and the app singleton
 * never overlap.
 */
using System;
using System.IO;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core.MainModule;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace TalnoVo.Smart.Tests
{
    /// <summary>A fresh database in a temporary folder, opened as the app opens it.</summary>
    public sealed class CoreDatabase : IDisposable
    {
        public string Folder { get; } = Directory.CreateTempSubdirectory("talnovo").FullName;

        public SQLiteHandler Handler { get; }

        public ObjectIdProvider Ids { get; }

        public CoreDatabase()
        {
            Handler = new SQLiteHandler(Folder);
            Handler.Create();
            Ids = new ObjectIdProvider(Handler);
            // The third argument is a comma-separated list of the middle storey names that
            // CoreTests expects as storeys are added.
            StoreyManager.SetStoreyNames("Basement", "Attic", "Ground Floor,First Floor,Second Floor", "Cellar", "RS");
        }

        public UnitOfWorkForSmart Open(int projectId = 0)
        {
            // Project 0 is left alone; any other project has its buffered room types dropped, so
            // the new unit of work reads them from the database.
            if (projectId != 0)
            {
                DataManager.ClearBufferedRoomTypesForProject(projectId);
            }

            return new UnitOfWorkForSmart(Handler, Ids, projectId);
        }

        /// <summary>A project as the General page creates it, with one room type (index 50 W/m²).</summary>
        public Project CreateProject(UnitOfWorkForSmart uow)
        {
            var project = DataManager.CreateProject(uow, 7, new[] { false, true, false }, new double?[] { 10, null, 10 }, new[] { true, false, false });
            // Reopened on the new project's id, so the settings and the room type are read and
            // saved under that project.
            uow = Open(project.Id);
            var settings = uow.GetGeneralSettingsForProject(project.Id);
            settings.TExternal.Value = -20;
            settings.HeatLossCoef.Value = 50;
            var roomType = uow.CreateObject<RoomType>();
            roomType.ProjectId = project.Id;
            roomType.Name = "Living room";
            roomType.DefaultTemperature = 20;
            uow.Save();
            // Cleared after saving, so the next unit of work sees the new room type.
            DataManager.ClearBufferedRoomTypesForProject(project.Id);
            return project;
        }

        public void Dispose()
        {
            Handler.Close();
            Directory.Delete(Folder, true);
        }
    }
}
