/*
 * Defines the SQLite-mapped entities and the change tracking they share. Every property setter
 * reports to `MarkStateModified`, which moves an entity from `Default` to `Modified`. In
 * `EntityForSmart` it also registers the field's numeric id with the owning `UnitOfWorkForSmart`.
 * Each concrete entity has two constructors: one takes a unit of work, assigns the next id and
 * marks the object `New`; the other is parameterless, leaves the unit of work null and waits for
 * `EntityLoaded` to attach it and set `Default`. `Delete` removes child rows before the entity
 * itself, and `ValidateFKs` asks the unit of work whether the referenced parent row exists.
 */
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Core;
using SQLite;
using SQLiteNetExtensions.Attributes;
using System;
using System.Linq;
using System.Xml.Serialization;

namespace TalnoVo.Smart.Core.Data
{
    /// <summary>
    /// Base of every persisted entity. It holds the primary key, the in-memory `State` and the unit
    /// of work the entity belongs to; only the methods below change `State`, because its setter is
    /// private.
    /// </summary>
    public abstract class Entity
    {
        private int _id;
        /// <summary>
        /// Implementations ask the unit of work whether the parent row named by their foreign key
        /// exists, and throw `ArgumentException` naming the table, column and value when it does
        /// not.
        /// </summary>
        public abstract void ValidateFKs();
        /// <summary>
        /// The unit of work may be null here, because the parameterless constructors of derived
        /// classes pass null; it is set later by `EntityLoaded`.
        /// </summary>
        protected Entity(IUnitOfWork aUnitOfWork)
        {
            UnitOfWork = aUnitOfWork;
        }

        /// <summary>
        /// Unlike the other setters, this one has no equality check and always calls
        /// `MarkStateModified` with field id 0. Constructors assign `Id` before calling
        /// `MarkStateNew`, so the final state is still `New`.
        /// </summary>
        [PrimaryKey]
        public int Id
        {
            get { return _id; }
            set
            {
                _id = value;
                this.MarkStateModified(0);
            }
        }

        /// <summary>
        /// Not stored in the table. It tracks New, Default, Modified and Deleted so the unit of
        /// work can tell what each object needs at save time.
        /// </summary>
        [Ignore]
        public EntityState State { get; private set; }

        /// <summary>
        /// UnitOfWork tworzacy ten obiekt.
        /// </summary>
        [Ignore]
        internal IUnitOfWork UnitOfWork { get; set; }

        /// <summary>
        /// TriggerBeforeSave
        /// </summary>
        public virtual void BeforeSave() { }

        /// <summary>
        /// A `New` entity has never been saved, so it is taken out of the unit of work's entity map
        /// and detached. In every case the state ends as `Deleted`. Once detached, later setter
        /// calls on an `EntityForSmart` no longer register field changes, because `UnitOfWork` is
        /// null.
        /// </summary>
        public virtual void Delete()
        {
            if (State == EntityState.New)
            {
                this.UnitOfWork?.RemoveEntityFromEntityMap(this);
                this.UnitOfWork = null;
            }

            State = EntityState.Deleted;
        }

        /// <summary>
        /// Triggered when object is loaded from db.
        /// </summary>
        protected virtual void OnLoaded() { }

        /// <summary>
        /// Runs after a row has been read. The unit of work must be set before `OnLoaded` runs,
        /// because overrides such as the one in `GeneralSettings` call `UnitOfWork.CreateObject`
        /// and hand the unit of work to their children.
        /// </summary>
        internal void EntityLoaded(UnitOfWork aUnitOfWork)
        {
            UnitOfWork = aUnitOfWork;
            UnitOfWork.AddEntityToEntityMap(this);
            State = EntityState.Default;

            OnLoaded();
        }

        /// <summary>
        /// Returns the entity to `Default` after a save, so the next changed value marks it
        /// `Modified` again.
        /// </summary>
        internal void EntitySaved()
        {
            this.State = EntityState.Default;
        }

        /// <summary>
        /// Only `Default` becomes `Modified`. A `New` entity stays `New` and a `Deleted` one stays
        /// `Deleted`. The field id is not used here; it exists for overrides.
        /// </summary>
        protected virtual void MarkStateModified(int aFieldId)
        {
            if (State == EntityState.Default)
            {
                State = EntityState.Modified;
            }
        }

        /// <summary>
        /// Constructors call this last, so no setter call made earlier in the constructor can leave
        /// the state as anything other than `New`.
        /// </summary>
        protected void MarkStateNew()
        {
            this.State = EntityState.New;
        }
    }

    /// <summary>
    /// Adds per-field change registration on top of the state tracking in `Entity`.
    /// </summary>
    public abstract class EntityForSmart : Entity
    {
        /// <summary>
        /// UnitOfWork tworzacy ten obiekt.
        /// </summary>
        new public UnitOfWorkForSmart UnitOfWork
        {
            get
            {
                // The `as` cast yields null when the base unit of work is null or of another type;
                // in that case `MarkStateModified` skips registration.
                return base.UnitOfWork as UnitOfWorkForSmart;
            }
        }

        protected EntityForSmart(IUnitOfWork aUnitOfWork) : base(aUnitOfWork) { }

        /// <summary>
        /// Updates the state first, then registers the field id whenever a unit of work is
        /// attached, whatever the state is. For example, setting `FloorPipe` on a loaded
        /// `GeneralSettings` makes it `Modified` and registers 1030 for that object.
        /// </summary>
        protected override void MarkStateModified(int aFieldId)
        {
            base.MarkStateModified(aFieldId);

            UnitOfWork?.RegisterFieldChange(aFieldId, this);
        }
    }


    /// <summary>
    /// Project-level settings stored in `DBT_GeneralSettings`. Scalar values are held in
    /// change-tracked fields. Seven numeric or expression values are separate `ExpressionSimple`
    /// rows, linked through `...Id` foreign key columns with cascade read, insert and delete.
    /// </summary>
    [Table("DBT_GeneralSettings")]
    public class GeneralSettings : EntityForSmart, IWithPipeSpacing
    {
        /// <summary>
        /// Each constant identifies one field when reported to `MarkStateModified` or passed to
        /// `LinkWithOwner`. They must stay distinct from the ids of the other entities in this
        /// file, which use 1000 to 1020.
        /// </summary>
        public const int FieldIdFloorSystem = 1029;
        public const int FieldIdFloorPipe = 1030;
        public const int FieldIdFloorSystemPlate = 1031;
        public const int FieldIdFloorSystemPlateIsAuto = 1032;
        public const int FieldIdManifold = 1033;
        public const int FieldIdControlSystem = 1034;
        public const int FieldIdRoomThermostat = 1035;
        public const int FieldIdCovering = 1036;
        public const int FieldIdCoveringResistanceFloor = 1037;
        public const int FieldIdSupplyTemperature = 1038;
        public const int FieldIdPipeSpacing = 1039;
        public const int FieldIdPipeSpacingUnit = 1040;
        public const int FieldIdPipeSpacingIsAuto = 1041;
        public const int FieldIdHeatLossCoef = 1042;
        public const int FieldIdHeatLossCorrectionForPeripheralLevels = 1043;
        public const int FieldIdTExternal = 1044;
        public const int FieldIdTGround = 1045;
        public const int FieldIdManifoldCabinet = 1046;
        public const int FieldIdScreed = 1047;
        public const int FieldIdManifoldSet = 1048;
        public const int FieldIdMaxWorkingLoad = 1049;
        public const int FieldIdFooterTextProject = 1050;
        public const int FieldIdNiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz = 1051;
        public const int FieldIdProject = 1052;
        public const int FieldIdCalculationRequest = 1053;
        public const int FieldIdStartupDataResult = 1054;

        /// <summary>
        /// The backing fields are what the setters compare against, so they hold the last value
        /// that was assigned.
        /// </summary>
        int _floorSystem;
        /// <summary>
        /// Uklad przewodow.
        /// </summary>
        public int FloorSystem
        {
            get { return _floorSystem; }
            // Assigning the value already held returns early and registers nothing. For example,
            // with `FloorSystem` at 3, assigning 3 does nothing, while assigning 5 stores it and
            // reports field 1029.
            set
            {
                if (_floorSystem == value)
                {
                    return;
                }
                _floorSystem = value;
                MarkStateModified(FieldIdFloorSystem);
            }
        }
        int _floorPipe;
        /// <summary>
        /// Typ przewodów.
        /// </summary>
        public int FloorPipe
        {
            get { return _floorPipe; }
            set
            {
                if (_floorPipe == value)
                {
                    return;
                }
                _floorPipe = value;
                MarkStateModified(FieldIdFloorPipe);
            }
        }
        int _floorSystemPlate;
        /// <summary>
        /// Typ płyty.
        /// </summary>
        public int FloorSystemPlate
        {
            get { return _floorSystemPlate; }
            set
            {
                if (_floorSystemPlate == value)
                {
                    return;
                }
                _floorSystemPlate = value;
                MarkStateModified(FieldIdFloorSystemPlate);
            }
        }
        bool _floorSystemPlateIsAuto;
        /// <summary>
        /// Czy płyta jest automatyczna.
        /// </summary>
        public bool FloorSystemPlateIsAuto
        {
            get { return _floorSystemPlateIsAuto; }
            set
            {
                if (_floorSystemPlateIsAuto == value)
                {
                    return;
                }
                _floorSystemPlateIsAuto = value;
                MarkStateModified(FieldIdFloorSystemPlateIsAuto);
            }
        }
        int _manifold;
        /// <summary>
        /// Rozdzielacz.
        /// </summary>
        public int Manifold
        {
            get { return _manifold; }
            set
            {
                if (_manifold == value)
                {
                    return;
                }
                _manifold = value;
                MarkStateModified(FieldIdManifold);
            }
        }
        int _controlSystem;
        /// <summary>
        /// System sterowania.
        /// </summary>
        public int ControlSystem
        {
            get { return _controlSystem; }
            set
            {
                if (_controlSystem == value)
                {
                    return;
                }
                _controlSystem = value;
                MarkStateModified(FieldIdControlSystem);
            }
        }
        int _roomThermostat;
        /// <summary>
        /// Termostat pomieszczenia.
        /// </summary>
        public int RoomThermostat
        {
            get { return _roomThermostat; }
            set
            {
                if (_roomThermostat == value)
                {
                    return;
                }
                _roomThermostat = value;
                MarkStateModified(FieldIdRoomThermostat);
            }
        }
        int _covering;
        /// <summary>
        /// Podłoga.
        /// </summary>
        public int Covering
        {
            get { return _covering; }
            set
            {
                if (_covering == value)
                {
                    return;
                }
                _covering = value;
                MarkStateModified(FieldIdCovering);
            }
        }
        /// <summary>
        /// A plain auto-property, so changing the key column directly neither marks the entity
        /// modified nor registers a field change.
        /// </summary>
        [ForeignKey(typeof(ExpressionSimple))]
        public int CoveringResistanceFloorId {get; set;}

        /// <summary>
        /// Opór podłogi. Wpisywany przez użytkownika (w przypadku wyliczenia jest odczytywany z koncowki obciazenie / zasilanie - Floor covering resistance / Dane wyliczone - Floor covering resistance).
        /// </summary>
        [OneToOne("CoveringResistanceFloorId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple CoveringResistanceFloor { get; set; }
        [ForeignKey(typeof(ExpressionSimple))]
        public int SupplyTemperatureId {get; set;}

        /// <summary>
        /// Temperatura zasilania. Wpisywana przez użytkownika (w przypadku wyliczenia jest odczytywana z koncowki obciazenie / zasilanie - Supply temperature).
        /// </summary>
        [OneToOne("SupplyTemperatureId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple SupplyTemperature { get; set; }

        /// <summary>
        /// Stored as a `long`; the unit it is measured in is kept separately in `PipeSpacingUnit`.
        /// </summary>
        long _pipeSpacing;
        /// <summary>
        /// Rozstaw przewodów.
        /// </summary>
        public long PipeSpacing
        {
            get { return _pipeSpacing;   }
            set
            {
                if (_pipeSpacing == value)
                {
                    return;
                }
                _pipeSpacing = value;
                MarkStateModified(FieldIdPipeSpacing);
            }
        }
        string _pipeSpacingUnit;
        /// <summary>
        /// Jednostka rozstawu przewodów.
        /// </summary>
        public string PipeSpacingUnit
        {
            get { return _pipeSpacingUnit; }
            set
            {
                // String `==` compares by value, so assigning an equal string, or null over null,
                // counts as no change.
                if (_pipeSpacingUnit == value)
                {
                    return;
                }
                _pipeSpacingUnit = value;
                MarkStateModified(FieldIdPipeSpacingUnit);
            }
        }
        bool _pipeSpacingIsAuto;
        /// <summary>
        /// Czy rozstaw przewodów jest automatyczny.
        /// </summary>
        public bool PipeSpacingIsAuto
        {
            get { return _pipeSpacingIsAuto; }
            set
            {
                if (_pipeSpacingIsAuto == value)
                {
                    return;
                }
                _pipeSpacingIsAuto = value;
                MarkStateModified(FieldIdPipeSpacingIsAuto);
            }
        }
        [ForeignKey(typeof(ExpressionSimple))]
        public int HeatLossCoefId {get; set;}

        /// <summary>
        /// Współczynnik strat cieplnych. Wpisywany przez użytkownika (w przypadku wyliczenia jest odczytywany z koncowki obciazenie / zasilanie).
        /// </summary>
        [OneToOne("HeatLossCoefId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple HeatLossCoef { get; set; }
        [ForeignKey(typeof(ExpressionSimple))]
        public int HeatLossCorrectionForPeripheralLevelsId {get; set;}

        /// <summary>
        /// Korekta górnowymiękowa. Wpisywany przez użytkownika (w przypadku wyliczenia jest odczytywany z koncowki obciazenie / zasilanie - Heat loss correction for peripheral levels).
        /// </summary>
        [OneToOne("HeatLossCorrectionForPeripheralLevelsId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple HeatLossCorrectionForPeripheralLevels { get; set; }
        [ForeignKey(typeof(ExpressionSimple))]
        public int TExternalId {get; set;}

        /// <summary>
        /// Temperatura zewnętrzna. Wpisywana przez użytkownika (w przypadku wyliczenia jest odczytywana z koncowki obciazenie).
        /// </summary>
        [OneToOne("TExternalId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple TExternal { get; set; }
        [ForeignKey(typeof(ExpressionSimple))]
        public int TGroundId {get; set;}

        /// <summary>
        /// Temperatura gruntu. Wpisywana przez użytkownika (w przypadku wyliczenia jest odczytywana z koncowki obciazenie).
        /// </summary>
        [OneToOne("TGroundId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple TGround { get; set; }

        int _manifoldCabinet;
        /// <summary>
        /// Szafka rozdzielacza.
        /// </summary>
        public int ManifoldCabinet
        {
            get { return _manifoldCabinet; }
            set
            {
                if (_manifoldCabinet == value)
                {
                    return;
                }
                _manifoldCabinet = value;
                MarkStateModified(FieldIdManifoldCabinet);
            }
        }
        int _screed;
        /// <summary>
        /// Podkład.
        /// </summary>
        public int Screed
        {
            get { return _screed; }
            set
            {
                if (_screed == value)
                {
                    return;
                }
                _screed = value;
                MarkStateModified(FieldIdScreed);
            }
        }
        int _manifoldSet;
        /// <summary>
        /// Nazwa kompletu automatyki rozdzielacza.
        /// </summary>
        public int ManifoldSet
        {
            get { return _manifoldSet; }
            set
            {
                if (_manifoldSet == value)
                {
                    return;
                }
                _manifoldSet = value;
                MarkStateModified(FieldIdManifoldSet);
            }
        }
        [ForeignKey(typeof(ExpressionSimple))]
        public int MaxWorkingLoadId {get; set;}

        /// <summary>
        /// Maksymalne obciążenie robocze. Wpisywany przez użytkownika (w przypadku wyliczenia jest odczytywany z wyliczonych danych - Maksymalne obiazenie robocze).
        /// </summary>
        [OneToOne("MaxWorkingLoadId", CascadeOperations = CascadeOperation.CascadeRead | CascadeOperation.CascadeInsert | CascadeOperation.CascadeDelete)]
        [Ignore]
        public ExpressionSimple MaxWorkingLoad { get; set; }
        string _footerTextProject;
        /// <summary>
        /// Tekst stopki projektu.
        /// </summary>
        public string FooterTextProject
        {
            get { return _footerTextProject; }
            set
            {
                if (_footerTextProject == value)
                {
                    return;
                }
                _footerTextProject = value;
                MarkStateModified(FieldIdFooterTextProject);
            }
        }
        bool _niePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz;
        /// <summary>
        /// Czy nie pokazywać systemów automatyki z katalogu innego niż rozdzielacz.
        /// </summary>
        public bool NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz
        {
            get { return _niePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz; }
            set
            {
                if (_niePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz == value)
                {
                    return;
                }
                _niePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz = value;
                MarkStateModified(FieldIdNiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz);
            }
        }
        /// <summary>
        /// References `DBT_Project`-side rows through the `Project` type; `ValidateFKs` checks this
        /// value.
        /// </summary>
        int _projectId;
        [ForeignKey(typeof(Project))]
        public int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId == value)
                {
                    return;
                }
                _projectId = value;
                MarkStateModified(FieldIdProject);
            }
        }

        #region Constructors
        /// <summary>
        /// Builds a new settings object: it takes an id, creates and links all seven expression
        /// children, and marks the object `New` last.
        /// </summary>
        public GeneralSettings(IUnitOfWork aUnitOfWork)
            : base(aUnitOfWork)
        {
            // Ids come from the unit of work's provider rather than from the database, so the
            // object has its key before it is inserted.
            Id = aUnitOfWork.ObjectIdProvider.GetNextId();

            // Each child is created through the same unit of work and linked with the owner and
            // the constant naming which of its fields the child represents.
            CoveringResistanceFloor = aUnitOfWork.CreateObject<ExpressionSimple>();
            CoveringResistanceFloor.LinkWithOwner(this, FieldIdCoveringResistanceFloor);
            SupplyTemperature = aUnitOfWork.CreateObject<ExpressionSimple>();
            SupplyTemperature.LinkWithOwner(this, FieldIdSupplyTemperature);
            HeatLossCoef = aUnitOfWork.CreateObject<ExpressionSimple>();
            HeatLossCoef.LinkWithOwner(this, FieldIdHeatLossCoef);
            HeatLossCorrectionForPeripheralLevels = aUnitOfWork.CreateObject<ExpressionSimple>();
            HeatLossCorrectionForPeripheralLevels.LinkWithOwner(this, FieldIdHeatLossCorrectionForPeripheralLevels);
            TExternal = aUnitOfWork.CreateObject<ExpressionSimple>();
            TExternal.LinkWithOwner(this, FieldIdTExternal);
            TGround = aUnitOfWork.CreateObject<ExpressionSimple>();
            TGround.LinkWithOwner(this, FieldIdTGround);
            MaxWorkingLoad = aUnitOfWork.CreateObject<ExpressionSimple>();
            MaxWorkingLoad.LinkWithOwner(this, FieldIdMaxWorkingLoad);

            // Called after all setters and child creation, so the object ends in the `New` state.
            MarkStateNew();
        }

        /// <summary>
        /// Used when a row is materialized. Children stay null until cascade read fills them or
        /// `OnLoaded` creates them.
        /// </summary>
        public GeneralSettings() : base(null) { }
        #endregion

        /// <summary>
        /// For example, with `ProjectId` 42 and no such project, it throws with the message ending
        /// in "Value: 42".
        /// </summary>
        public override void ValidateFKs()
        {
            if (!(UnitOfWork.IsProjectExist(ProjectId)))
            {
                throw new System.ArgumentException(String.Format("Wrong foreign key. Table: DBT_GeneralSettings. Column: ProjectId. Value: {0}", ProjectId));
            }
        }

        /// <summary>
        /// For each of the seven children: a child loaded by cascade read is attached to this unit
        /// of work. A missing child is replaced by a newly created one, so no child property is
        /// null afterwards. In both cases the child is linked back to its owner field.
        /// </summary>
        protected override void OnLoaded()
        {
            //CoveringResistanceFloor
            if (CoveringResistanceFloor != null)
            {
                // `EntityLoaded` takes the concrete `UnitOfWork` type, so the `UnitOfWorkForSmart`
                // property is cast before being passed.
                CoveringResistanceFloor.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                CoveringResistanceFloor = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            CoveringResistanceFloor.LinkWithOwner(this, FieldIdCoveringResistanceFloor);
            //SupplyTemperature
            if (SupplyTemperature != null)
            {
                SupplyTemperature.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                SupplyTemperature = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            SupplyTemperature.LinkWithOwner(this, FieldIdSupplyTemperature);
            //HeatLossCoef
            if (HeatLossCoef != null)
            {
                HeatLossCoef.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                HeatLossCoef = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            HeatLossCoef.LinkWithOwner(this, FieldIdHeatLossCoef);
            //HeatLossCorrectionForPeripheralLevels
            if (HeatLossCorrectionForPeripheralLevels != null)
            {
                HeatLossCorrectionForPeripheralLevels.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                HeatLossCorrectionForPeripheralLevels = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            HeatLossCorrectionForPeripheralLevels.LinkWithOwner(this, FieldIdHeatLossCorrectionForPeripheralLevels);
            //TExternal
            if (TExternal != null)
            {
                TExternal.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                TExternal = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            TExternal.LinkWithOwner(this, FieldIdTExternal);
            //TGround
            if (TGround != null)
            {
                TGround.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                TGround = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            TGround.LinkWithOwner(this, FieldIdTGround);
            //MaxWorkingLoad
            if (MaxWorkingLoad != null)
            {
                MaxWorkingLoad.EntityLoaded(UnitOfWork as UnitOfWork);
            }
            else
            {
                MaxWorkingLoad = UnitOfWork.CreateObject<ExpressionSimple>();
            }

            MaxWorkingLoad.LinkWithOwner(this, FieldIdMaxWorkingLoad);
        }

        /// <summary>
        /// Creates a new object through the unit of work and copies values into it. `Id`,
        /// `ProjectId` and the child key columns are not copied, so the caller sets `ProjectId`
        /// before `ValidateFKs` can pass.
        /// </summary>
        public GeneralSettings Clone()
        {
            var lCopy = UnitOfWork.CreateObject<GeneralSettings>();
            lCopy.CopyFrom(this);
            return lCopy;
        }

        /// <summary>
        /// Scalars go through the setters, so only values that differ are registered as changes.
        /// Expression children are copied into this object's own child instances rather than
        /// shared, which requires both objects to have non-null children.
        /// </summary>
        public void CopyFrom(GeneralSettings aSource)
        {
            FloorSystem = aSource.FloorSystem;
            FloorPipe = aSource.FloorPipe;
            FloorSystemPlate = aSource.FloorSystemPlate;
            FloorSystemPlateIsAuto = aSource.FloorSystemPlateIsAuto;
            Manifold = aSource.Manifold;
            ControlSystem = aSource.ControlSystem;
            RoomThermostat = aSource.RoomThermostat;
            Covering = aSource.Covering;
            CoveringResistanceFloor.CopyFrom(aSource.CoveringResistanceFloor);
            SupplyTemperature.CopyFrom(aSource.SupplyTemperature);
            PipeSpacing = aSource.PipeSpacing;
            PipeSpacingUnit = aSource.PipeSpacingUnit;
            PipeSpacingIsAuto = aSource.PipeSpacingIsAuto;
            HeatLossCoef.CopyFrom(aSource.HeatLossCoef);
            HeatLossCorrectionForPeripheralLevels.CopyFrom(aSource.HeatLossCorrectionForPeripheralLevels);
            TExternal.CopyFrom(aSource.TExternal);
            TGround.CopyFrom(aSource.TGround);
            ManifoldCabinet = aSource.ManifoldCabinet;
            Screed = aSource.Screed;
            ManifoldSet = aSource.ManifoldSet;
            MaxWorkingLoad.CopyFrom(aSource.MaxWorkingLoad);
            FooterTextProject = aSource.FooterTextProject;
            NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz = aSource.NiePokazujSystemowAutomatykiZKataloguInnegoNizRozdzielacz;
        }

        /// <summary>
        /// The seven children are deleted before the settings object itself, so each child's own
        /// `New` or `Deleted` handling runs first.
        /// </summary>
        public override void Delete()
        {
            CoveringResistanceFloor.Delete();
            SupplyTemperature.Delete();
            HeatLossCoef.Delete();
            HeatLossCorrectionForPeripheralLevels.Delete();
            TExternal.Delete();
            TGround.Delete();
            MaxWorkingLoad.Delete();

            base.Delete();
        }
    }

    /// <summary>
    /// A calculation record stored in `DBT_CalcResultInfo`, tied to a project and owning `Error`
    /// rows through `Error.CalcResultInfoId`.
    /// </summary>
    [Table("DBT_CalcResultInfo")]
    public class CalcResultInfo : EntityForSmart
    {
        /// <summary>
        /// The `ProjectId` setter reports `FieldIdProject` (1007); the other setters report their
        /// own constants.
        /// </summary>
        public const int FieldIdProjectId = 1000;
        public const int FieldIdDeploymentId = 1001;
        public const int FieldIdSystemInfo = 1002;
        public const int FieldIdExceptionMessage = 1003;
        public const int FieldIdErrors = 1004;
        public const int FieldIdPublicationRelease = 1005;
        public const int FieldIdPathToNonBin = 1006;
        public const int FieldIdProject = 1007;
        public const int FieldIdStartupDataResult = 1008;
        public const int FieldIdCalculationResult = 1009;

        string _deploymentId;
        public string DeploymentId
        {
            get { return _deploymentId; }
            set
            {
                if (_deploymentId == value)
                {
                    return;
                }
                _deploymentId = value;
                MarkStateModified(FieldIdDeploymentId);
            }
        }
        string _systemInfo;
        public string SystemInfo
        {
            get { return _systemInfo; }
            set
            {
                if (_systemInfo == value)
                {
                    return;
                }
                _systemInfo = value;
                MarkStateModified(FieldIdSystemInfo);
            }
        }
        string _exceptionMessage;
        public string ExceptionMessage
        {
            get { return _exceptionMessage; }
            set
            {
                if (_exceptionMessage == value)
                {
                    return;
                }
                _exceptionMessage = value;
                MarkStateModified(FieldIdExceptionMessage);
            }
        }
        int _projectId;
        [ForeignKey(typeof(Project))]
        public int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId == value)
                {
                    return;
                }
                _projectId = value;
                MarkStateModified(FieldIdProject);
            }
        }

        #region Constructors
        /// <summary>
        /// Takes the next id, then marks the object `New`; its string fields start as null.
        /// </summary>
        public CalcResultInfo(IUnitOfWork aUnitOfWork)
            : base(aUnitOfWork)
        {
            Id = aUnitOfWork.ObjectIdProvider.GetNextId();
            MarkStateNew();
        }

        public CalcResultInfo() : base(null) { }
        #endregion

        /// <summary>
        /// Throws `ArgumentException` naming `DBT_CalcResultInfo` and the value when no project
        /// with `ProjectId` exists.
        /// </summary>
        public override void ValidateFKs()
        {
            if (!(UnitOfWork.IsProjectExist(ProjectId)))
            {
                throw new System.ArgumentException(String.Format("Wrong foreign key. Table: DBT_CalcResultInfo. Column: ProjectId. Value: {0}", ProjectId));
            }
        }

        /// <summary>
        /// There are no child objects to attach here, so nothing needs to run after loading.
        /// </summary>
        protected override void OnLoaded()
        {
        }

        public CalcResultInfo Clone()
        {
            var lCopy = UnitOfWork.CreateObject<CalcResultInfo>();
            lCopy.CopyFrom(this);
            return lCopy;
        }

        /// <summary>
        /// Copies the three text fields only; `ProjectId` and the `Error` children are not copied.
        /// </summary>
        public void CopyFrom(CalcResultInfo aSource)
        {
            DeploymentId = aSource.DeploymentId;
            SystemInfo = aSource.SystemInfo;
            ExceptionMessage = aSource.ExceptionMessage;
        }

        /// <summary>
        /// Finds every `Error` whose `CalcResultInfoId` equals this `Id`. `ToArray` fixes the list
        /// before any of them is deleted, then each is deleted before this record.
        /// </summary>
        public override void Delete()
        {
            foreach (var lItem in UnitOfWork.GetAllWithChildren<Error>(x => x.CalcResultInfoId == Id).ToArray())
            {
                lItem.Delete();
            }

            base.Delete();
        }
    }

    /// <summary>
    /// A selection list stored in `DBT_ChoiceList`, owned by a project and holding
    /// `ChoiceListEntry` rows.
    /// </summary>
    [Table("DBT_ChoiceList")]
    public class ChoiceList : EntityForSmart
    {
        public const int FieldIdChoiceListKind = 1010;
        public const int FieldIdListId = 1011;
        public const int FieldIdProject = 1012;

        int _choiceListKindInt;
        /// <summary>
        /// An enum view over `ChoiceListKindInt`, so both always agree. An int with no matching
        /// enum member still casts without error.
        /// </summary>
        public ChoiceListKind ChoiceListKind
        {
            get { return (ChoiceListKind)ChoiceListKindInt; }
            set { ChoiceListKindInt = (int)value; }
        }
        public int ChoiceListKindInt
        {
            get { return _choiceListKindInt; }
            // This setter has no equality check, so every assignment, even of the same value,
            // marks the object modified and registers field 1010.
            set
            {
                _choiceListKindInt = value;
                MarkStateModified(FieldIdChoiceListKind);
            }
        }
        int _listId;
        public int ListId
        {
            get { return _listId; }
            set
            {
                if (_listId == value)
                {
                    return;
                }
                _listId = value;
                MarkStateModified(FieldIdListId);
            }
        }
        int _projectId;
        [ForeignKey(typeof(Project))]
        public int ProjectId
        {
            get { return _projectId; }
            set
            {
                if (_projectId == value)
                {
                    return;
                }
                _projectId = value;
                MarkStateModified(FieldIdProject);
            }
        }

        #region Constructors
        public ChoiceList(IUnitOfWork aUnitOfWork)
            : base(aUnitOfWork)
        {
            Id = aUnitOfWork.ObjectIdProvider.GetNextId();
            // New lists default to `System`. This is set before `MarkStateNew` so the final state
            // is still `New`.
            ChoiceListKind = TalnoVo.Smart.Core.Data.ChoiceListKind.System;
            MarkStateNew();
        }

        public ChoiceList() : base(null) { }
        #endregion

        public override void ValidateFKs()
        {
            if (!(UnitOfWork.IsProjectExist(ProjectId)))
            {
                throw new System.ArgumentException(String.Format("Wrong foreign key. Table: DBT_ChoiceList. Column: ProjectId. Value: {0}", ProjectId));
            }
        }

        protected override void OnLoaded()
        {
        }

        public ChoiceList Clone()
        {
            var lCopy = UnitOfWork.CreateObject<ChoiceList>();
            lCopy.CopyFrom(this);
            return lCopy;
        }

        /// <summary>
        /// Copies the kind and `ListId`; `ProjectId` and the entries are left as they are.
        /// </summary>
        public void CopyFrom(ChoiceList aSource)
        {
            ChoiceListKind = aSource.ChoiceListKind;
            ListId = aSource.ListId;
        }

        /// <summary>
        /// Deletes each entry whose `ChoiceListId` equals this `Id`, over an array built first, and
        /// then deletes the list itself.
        /// </summary>
        public override void Delete()
        {
            foreach (var lItem in UnitOfWork.GetAllWithChildren<ChoiceListEntry>(x => x.ChoiceListId == Id).ToArray())
            {
                lItem.Delete();
            }

            base.Delete();
        }
    }

    /// <summary>
    /// One option of a `ChoiceList`, stored in `DBT_ChoiceListEntry` and linked through
    /// `ChoiceListId`.
    /// </summary>
    [Table("DBT_ChoiceListEntry")]
    public class ChoiceListEntry : EntityForSmart
    {
        public const int FieldIdMetka = 1013;
        public const int FieldIdDisplayText = 1014;
        public const int FieldIdChoiceList = 1015;

        int _metka;
        public int Metka
        {
            get { return _metka; }
            set
            {
                if (_metka == value)
                {
                    return;
                }
                _metka = value;
                MarkStateModified(FieldIdMetka);
            }
        }
        string _displayText;
        public string DisplayText
        {
            get { return _displayText; }
            set
            {
                if (_displayText == value)
                {
                    return;
                }
                _displayText = value;
                MarkStateModified(FieldIdDisplayText);
            }
        }
        int _choiceListId;
        [ForeignKey(typeof(ChoiceList))]
        public int ChoiceListId
        {
            get { return _choiceListId; }
            set
            {
                if (_choiceListId == value)
                {
                    return;
                }
                _choiceListId = value;
                MarkStateModified(FieldIdChoiceList);
            }
        }

        #region Constructors
        public ChoiceListEntry(IUnitOfWork aUnitOfWork)
            : base(aUnitOfWork)
        {
            Id = aUnitOfWork.ObjectIdProvider.GetNextId();
            MarkStateNew();
        }

        public ChoiceListEntry() : base(null) { }
        #endregion

        /// <summary>
        /// Checks the parent list rather than a project. For example, a `ChoiceListId` of 7 with no
        /// such list throws, with "Value: 7" in the message.
        /// </summary>
        public override void ValidateFKs()
        {
            if (!(UnitOfWork.IsChoiceListExist(ChoiceListId)))
            {
                throw new System.ArgumentException(String.Format("Wrong foreign key. Table: DBT_ChoiceListEntry. Column: ChoiceListId. Value: {0}", ChoiceListId));
            }
        }

        protected override void OnLoaded()
        {
        }

        public ChoiceListEntry Clone()
        {
            var lCopy = UnitOfWork.CreateObject<ChoiceListEntry>();
            lCopy.CopyFrom(this);
            return lCopy;
        }

        /// <summary>
        /// Copies `Metka` and `DisplayText` only, so a clone has no parent list until
        /// `ChoiceListId` is set.
        /// </summary>
        public void CopyFrom(ChoiceListEntry aSource)
        {
            Metka = aSource.Metka;
            DisplayText = aSource.DisplayText;
        }

        public override void Delete()
        {
            base.Delete();
        }

        #region Overrides
        /// <summary>
        /// Shows the entry by its `DisplayText`, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return this.DisplayText;
        }
        #endregion
    }

    /// <summary>
    /// A message row stored in `DBT_Error`, belonging to a `CalcResultInfo` through
    /// `CalcResultInfoId`. `ItemIds` is kept as a single string.
    /// </summary>
    [Table("DBT_Error")]
    public class Error : EntityForSmart
    {
        public const int FieldIdLevel = 1016;
        public const int FieldIdCode = 1017;
        public const int FieldIdMessage = 1018;
        public const int FieldIdItemIds = 1019;
        public const int FieldIdCalcResultInfo = 1020;

        int _level;
        public int Level
        {
            get { return _level; }
            set
            {
                if (_level == value)
                {
                    return;
                }
                _level = value;
                MarkStateModified(FieldIdLevel);
            }
        }
        int _code;
        public int Code
        {
            get { return _code; }
            set
            {
                if (_code == value)
                {
                    return;
                }
                _code = value;
                MarkStateModified(FieldIdCode);
            }
        }
        string _message;
        public string Message
        {
            get { return _message; }
            set
            {
                if (_message == value)
                {
                    return;
                }
                _message = value;
                MarkStateModified(FieldIdMessage);
            }
        }
        string _itemIds;
        public string ItemIds
        {
            get { return _itemIds; }
            set
            {
                if (_itemIds == value)
                {
                    return;
                }
                _itemIds = value;
                MarkStateModified(FieldIdItemIds);
            }
        }
        int _calcResultInfoId;
        [ForeignKey(typeof(CalcResultInfo))]
        public int CalcResultInfoId
        {
            get { return _calcResultInfoId; }
            set
            {
                if (_calcResultInfoId == value)
                {
                    return;
                }
                _calcResultInfoId = value;
                MarkStateModified(FieldIdCalcResultInfo);
            }
        }

        #region Constructors
        public Error(IUnitOfWork aUnitOfWork)
            : base(aUnitOfWork)
        {
            Id = aUnitOfWork.ObjectIdProvider.GetNextId();
            MarkStateNew();
        }

        public Error() : base(null) { }
        #endregion

        /// <summary>
        /// Throws `ArgumentException` naming `DBT_Error` when the `CalcResultInfo` referenced by
        /// `CalcResultInfoId` does not exist.
        /// </summary>
        public override void ValidateFKs()
        {
            if (!(UnitOfWork.IsCalcResultInfoExist(CalcResultInfoId)))
            {
                throw new System.ArgumentException(String.Format("Wrong foreign key. Table: DBT_Error. Column: CalcResultInfoId. Value: {0}", CalcResultInfoId));
            }
        }

        protected override void OnLoaded()
        {
        }

        public Error Clone()
        {
            var lCopy = UnitOfWork.CreateObject<Error>();
            lCopy.CopyFrom(this);
            return lCopy;
        }

        /// <summary>
        /// Copies `Level`, `Code`, `Message` and `ItemIds`; the owning `CalcResultInfoId` is not
        /// copied.
        /// </summary>
        public void CopyFrom(Error aSource)
        {
            Level = aSource.Level;
            Code = aSource.Code;
            Message = aSource.Message;
            ItemIds = aSource.ItemIds;
        }

        /// <summary>
        /// An error has no children of its own, so only the base state change runs.
        /// </summary>
        public override void Delete()
        {
            base.Delete();
        }

        #region Overrides
        /// <summary>
        /// Shows the error by its `Message` text, which is null if it was never set.
        /// </summary>
        public override string ToString()
        {
            return this.Message;
        }
        #endregion
    }
}
