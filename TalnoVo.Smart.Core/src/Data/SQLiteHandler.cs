/*
 * Opens a SQLite database file in the given folder and builds its schema. Create first makes the
 * six lookup tables, seeds each with fixed Id/Name rows through raw SQL, and then makes the entity
 * tables. Every seed insert is guarded by NOT EXISTS on its Id, and sqlite-net's CreateTable
 * leaves an existing table in place. So Create can run on an already initialised database without
 * duplicating rows or failing on the primary key. The lookup tables must exist before their Insert
 * methods run, since the SQL targets them directly.
 */
using System.IO;
using SQLiteNetExtensions.Extensions;
using SQLite;
using SQLiteNetExtensions;

namespace TalnoVo.Smart.Core.Data
{
    public class SQLiteHandler : SQLiteConnection
    {
        public const int DATABASE_VERSION = 1;

        public const string DATABASE_NAME = "NorneNor";

        /// <summary>
        /// databasePath is treated as a folder, and the file name is the constant joined to it by
        /// Path.Combine, with no extension added. The true argument is sqlite-net's
        /// storeDateTimeAsTicks flag, so DateTime columns are saved as tick counts.
        /// </summary>
        public SQLiteHandler(string databasePath) : base(System.IO.Path.Combine(databasePath, DATABASE_NAME), true)
        {
        }

        public void Create()
        {
            #region Tables
         	CreateTable<KeyTable>();
            // sqlite-net names each lookup table after its class, and the Insert methods below use
            // those names in literal SQL, so renaming a DBD class breaks seeding.
            CreateTable<DBD_ChoiceListKind>();
            CreateTable<DBD_ResultFileType>();
            CreateTable<DBD_SurroundingAboveType>();
            CreateTable<DBD_SurroundingUnderType>();
            CreateTable<DBD_TypPG>();
            CreateTable<DBD_UnitID>();

            // Seeding must follow table creation. Each method only adds rows whose Id is absent,
            // so a row that already holds that Id keeps its current Name even if the text here
            // changes.
            InsertChoiceListKindValues();
            InsertResultFileTypeValues();
            InsertSurroundingAboveTypeValues();
            InsertSurroundingUnderTypeValues();
            InsertTypPGValues();
            InsertUnitIDValues();
            // CreateTable builds each entity table from its class attributes. For example, Storey
            // goes into DBT_Storey through its Table attribute, and its Temperature object is not
            // made a column because of Ignore.
            CreateTable<CalcResultInfo>();
            CreateTable<ChoiceList>();
            CreateTable<ChoiceListEntry>();
            CreateTable<Error>();
            CreateTable<ExpressionSimple>();
            CreateTable<GeneralSettings>();
            CreateTable<Manifold>();
            CreateTable<PipeSpacing>();
            CreateTable<Project>();
            CreateTable<ProjectData>();
            CreateTable<ResultsFileInfo>();
            CreateTable<Room>();
            CreateTable<RoomType>();
            CreateTable<StaticProjectData>();
            CreateTable<Storey>();
            #endregion
        }

        /// <summary>
        /// Seeds twelve kinds with Ids 1 to 12 and no row for 0. The INSERT ... SELECT ... WHERE
        /// NOT EXISTS form inserts one row when the Id is missing and none otherwise. Execute's
        /// returned row count is not checked, so both outcomes pass silently.
        /// </summary>
        private void InsertChoiceListKindValues()
        {
            string commandText;
            // On a fresh table the subquery finds nothing, so Id 1 'System' is inserted. On a
            // second run it finds that row, and the SELECT yields nothing to insert.
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 1, 'System' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 1)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 2, 'Pipe' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 2)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 3, 'ManifoldType' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 3)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 4, 'ControlSystem' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 4)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 5, 'RoomThermostat' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 5)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 6, 'Covering' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 6)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 7, 'ManifoldCabinet' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 7)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 8, 'Screed' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 8)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 9, 'ManifoldSet' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 9)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 10, 'ManifoldControlSystem' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 10)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 11, 'ManifoldRoomThermostat' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 11)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ChoiceListKind] ([Id], [Name]) SELECT 12, 'SystemPlate' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ChoiceListKind] WHERE [Id] = 12)";
            Execute(commandText);
        }

        /// <summary>
        /// Unlike the kind list, these Ids start at 0: 'Materials' is 0 and 'Parameters' is 1.
        /// </summary>
        private void InsertResultFileTypeValues()
        {
            string commandText;
            commandText = "INSERT INTO [DBD_ResultFileType] ([Id], [Name]) SELECT 0, 'Materials' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ResultFileType] WHERE [Id] = 0)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_ResultFileType] ([Id], [Name]) SELECT 1, 'Parameters' WHERE NOT EXISTS(SELECT 1 FROM [DBD_ResultFileType] WHERE [Id] = 1)";
            Execute(commandText);
        }

        /// <summary>
        /// Uses Ids 1 and 2. The under-type table reuses the same names with different Ids, e.g.
        /// 'outside air' is 2 here but 3 below, so rows must be matched by table and Id, not by
        /// Name.
        /// </summary>
        private void InsertSurroundingAboveTypeValues()
        {
            string commandText;
            commandText = "INSERT INTO [DBD_SurroundingAboveType] ([Id], [Name]) SELECT 1, 'other storey' WHERE NOT EXISTS(SELECT 1 FROM [DBD_SurroundingAboveType] WHERE [Id] = 1)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_SurroundingAboveType] ([Id], [Name]) SELECT 2, 'outside air' WHERE NOT EXISTS(SELECT 1 FROM [DBD_SurroundingAboveType] WHERE [Id] = 2)";
            Execute(commandText);
        }

        private void InsertSurroundingUnderTypeValues()
        {
            string commandText;
            commandText = "INSERT INTO [DBD_SurroundingUnderType] ([Id], [Name]) SELECT 1, 'ground' WHERE NOT EXISTS(SELECT 1 FROM [DBD_SurroundingUnderType] WHERE [Id] = 1)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_SurroundingUnderType] ([Id], [Name]) SELECT 2, 'other storey' WHERE NOT EXISTS(SELECT 1 FROM [DBD_SurroundingUnderType] WHERE [Id] = 2)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_SurroundingUnderType] ([Id], [Name]) SELECT 3, 'outside air' WHERE NOT EXISTS(SELECT 1 FROM [DBD_SurroundingUnderType] WHERE [Id] = 3)";
            Execute(commandText);
        }

        /// <summary>
        /// Five rows with Ids 0 to 4, their Names stored verbatim.
        /// </summary>
        private void InsertTypPGValues()
        {
            string commandText;
            commandText = "INSERT INTO [DBD_TypPG] ([Id], [Name]) SELECT 0, 'Standardowa' WHERE NOT EXISTS(SELECT 1 FROM [DBD_TypPG] WHERE [Id] = 0)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_TypPG] ([Id], [Name]) SELECT 1, 'OgrzewanePrzylaczami' WHERE NOT EXISTS(SELECT 1 FROM [DBD_TypPG] WHERE [Id] = 1)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_TypPG] ([Id], [Name]) SELECT 2, 'ZOgrTempPowr' WHERE NOT EXISTS(SELECT 1 FROM [DBD_TypPG] WHERE [Id] = 2)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_TypPG] ([Id], [Name]) SELECT 3, 'Wieloobwodowa' WHERE NOT EXISTS(SELECT 1 FROM [DBD_TypPG] WHERE [Id] = 3)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_TypPG] ([Id], [Name]) SELECT 4, 'SlepaBezRur' WHERE NOT EXISTS(SELECT 1 FROM [DBD_TypPG] WHERE [Id] = 4)";
            Execute(commandText);
        }

        /// <summary>
        /// Ids here are sparse and unordered, e.g. 0, 10300, 1301, 11100. Each statement checks
        /// only its own Id, so statement order does not matter, and a new unit needs only its own
        /// guarded insert.
        /// </summary>
        private void InsertUnitIDValues()
        {
            string commandText;
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 0, 'Undefined' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 0)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 10300, 'MetrDo2' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 10300)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 1301, 'StopienCelsjusza' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 1301)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 11100, 'WatNaMetrDo2' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 11100)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 101, 'Procent' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 101)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 10100, 'Wat' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 10100)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 11250, 'OporCieplnyPowierzchniowyInSI' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 11250)";
            Execute(commandText);
            commandText = "INSERT INTO [DBD_UnitID] ([Id], [Name]) SELECT 13507, 'KiloNewtonNaMetrKwadrat' WHERE NOT EXISTS(SELECT 1 FROM [DBD_UnitID] WHERE [Id] = 13507)";
            Execute(commandText);
        }
    }
}
