/*
 * A persisted storey row in DBT_Storey that tracks field changes. Each property setter stores its
 * value and reports the field's numeric id to MarkStateModified, inherited from EntityForSmart.
 * The storey owns one ExpressionSimple as Temperature, linked through TemperatureId and
 * LinkWithOwner, and holds a ProjectId that ValidateFKs checks. The IUnitOfWork constructor builds
 * a new storey with an Id, a Temperature and defaults; the parameterless one serves sqlite-net
 * when loading, after which OnLoaded restores or creates Temperature. Delete removes the rooms and
 * manifolds on this storey before removing the storey itself.
 */
using System;
using System.Linq;
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Attributes;

namespace TalnoVo.Smart.Core.Data
{
    [Table("DBT_Storey")]
    public class Storey : EntityForSmart
    {

        /// <summary>
        /// Writes should go through the properties, since only the setters record the change.
        /// </summary>
        private string _name;

        private bool _nameIsAuto;

        private string _description;

        private string _filePath;

        private byte[] _fileBytes;

        private double _fileImageAspectRatio;

        private byte[] _originalFileBytes;

        private double _underlayWidthWorld;

        private double _underlayHeightWorld;

        private double _underlayCenterXWorld;

        private double _underlayCenterYWorld;

        private int _storeyIndex;

        private int _surroundingAboveTypeInt;

        private bool _isSurroundingAboveTypeAuto;

        private int _surroundingUnderTypeInt;

        private bool _isSurroundingUnderTypeAuto;

        private bool _isHeated;

        private bool _isBelowGround;

        private bool _isLastStoreyInBuilding;

        private int _lastRoomId;

        private int _projectId;

        /// <summary>
        /// Ids passed to MarkStateModified so the change tracker knows which value changed. They
        /// run consecutively from 1162 to 1184, and each property reports its own.
        /// </summary>
        public const int FieldIdName = 1162;

        public const int FieldIdNameIsAuto = 1163;

        public const int FieldIdDescription = 1164;

        public const int FieldIdFilePath = 1165;

        public const int FieldIdFileBytes = 1166;

        public const int FieldIdFileImageAspectRatio = 1167;

        public const int FieldIdOriginalFileBytes = 1168;

        public const int FieldIdUnderlayWidthWorld = 1169;

        public const int FieldIdUnderlayHeightWorld = 1170;

        public const int FieldIdUnderlayCenterXWorld = 1171;

        public const int FieldIdUnderlayCenterYWorld = 1172;

        public const int FieldIdStoreyIndex = 1173;

        public const int FieldIdSurroundingAboveType = 1174;

        public const int FieldIdIsSurroundingAboveTypeAuto = 1175;

        public const int FieldIdSurroundingUnderType = 1176;

        public const int FieldIdIsSurroundingUnderTypeAuto = 1177;

        public const int FieldIdIsHeated = 1178;

        public const int FieldIdIsBelowGround = 1179;

        /// <summary>
        /// This id is not passed to MarkStateModified here; it goes to LinkWithOwner, tying the
        /// owned expression to this field.
        /// </summary>
        public const int FieldIdTemperature = 1180;

        public const int FieldIdIsLastStoreyInBuilding = 1181;

        public const int FieldIdLastRoomId = 1182;

        public const int FieldIdProject = 1183;

        public const int FieldIdCalculationRequest = 1184;

        public string Name
        {
            get
            {
                return _name;
            }
            set
            {
                // Equality guard: assigning the current value returns early and records no change;
                // string == compares content.
                if (_name == value) return;
                _name = value;
                MarkStateModified(FieldIdName);
            }
        }

        public bool NameIsAuto
        {
            get
            {
                return _nameIsAuto;
            }
            set
            {
                if (_nameIsAuto == value) return;
                _nameIsAuto = value;
                MarkStateModified(FieldIdNameIsAuto);
            }
        }

        public string Description
        {
            get
            {
                return _description;
            }
            set
            {
                if (_description == value) return;
                _description = value;
                MarkStateModified(FieldIdDescription);
            }
        }

        public string FilePath
        {
            get
            {
                return _filePath;
            }
            set
            {
                if (_filePath == value) return;
                _filePath = value;
                MarkStateModified(FieldIdFilePath);
            }
        }

        public byte[] FileBytes
        {
            get
            {
                return _fileBytes;
            }
            set
            {
                // Arrays compare by reference. A new array with the same bytes still counts as a
                // change, while editing the current array in place never reaches
                // MarkStateModified.
                if (_fileBytes == value) return;
                _fileBytes = value;
                MarkStateModified(FieldIdFileBytes);
            }
        }

        public double FileImageAspectRatio
        {
            get
            {
                return _fileImageAspectRatio;
            }
            set
            {
                // Doubles compare exactly, so setting 0.5 over 0.5 records nothing, but any tiny
                // difference does. NaN never equals itself, so setting NaN again marks the field
                // each time.
                if (_fileImageAspectRatio == value) return;
                _fileImageAspectRatio = value;
                MarkStateModified(FieldIdFileImageAspectRatio);
            }
        }

        public byte[] OriginalFileBytes
        {
            get
            {
                return _originalFileBytes;
            }
            set
            {
                if (_originalFileBytes == value) return;
                _originalFileBytes = value;
                MarkStateModified(FieldIdOriginalFileBytes);
            }
        }

        public double UnderlayWidthWorld
        {
            get
            {
                return _underlayWidthWorld;
            }
            set
            {
                if (_underlayWidthWorld == value) return;
                _underlayWidthWorld = value;
                MarkStateModified(FieldIdUnderlayWidthWorld);
            }
        }

        public double UnderlayHeightWorld
        {
            get
            {
                return _underlayHeightWorld;
            }
            set
            {
                if (_underlayHeightWorld == value) return;
                _underlayHeightWorld = value;
                MarkStateModified(FieldIdUnderlayHeightWorld);
            }
        }

        public double UnderlayCenterXWorld
        {
            get
            {
                return _underlayCenterXWorld;
            }
            set
            {
                if (_underlayCenterXWorld == value) return;
                _underlayCenterXWorld = value;
                MarkStateModified(FieldIdUnderlayCenterXWorld);
            }
        }

        public double UnderlayCenterYWorld
        {
            get
            {
                return _underlayCenterYWorld;
            }
            set
            {
                if (_underlayCenterYWorld == value) return;
                _underlayCenterYWorld = value;
                MarkStateModified(FieldIdUnderlayCenterYWorld);
            }
        }

        public int StoreyIndex
        {
            get
            {
                return _storeyIndex;
            }
            set
            {
                if (_storeyIndex == value) return;
                _storeyIndex = value;
                MarkStateModified(FieldIdStoreyIndex);
            }
        }

        /// <summary>
        /// Enum view over SurroundingAboveTypeInt. The getter casts whatever int is stored, so a
        /// value with no named enum member still comes back as that number.
        /// </summary>
        public SurroundingAboveType SurroundingAboveType
        {
            get
            {
                return (SurroundingAboveType)SurroundingAboveTypeInt;
            }

            set
            {
                SurroundingAboveTypeInt = (int)value;
            }
        }

        /// <summary>
        /// The int is what gets stored and change-tracked. Unlike most setters here it has no
        /// equality guard, so every assignment, including through the enum property and CopyFrom,
        /// calls MarkStateModified.
        /// </summary>
        public int SurroundingAboveTypeInt
        {
            get
            {
                return _surroundingAboveTypeInt;
            }
            set
            {
                _surroundingAboveTypeInt = value;
                MarkStateModified(FieldIdSurroundingAboveType);
            }
        }

        public bool IsSurroundingAboveTypeAuto
        {
            get
            {
                return _isSurroundingAboveTypeAuto;
            }
            set
            {
                if (_isSurroundingAboveTypeAuto == value) return;
                _isSurroundingAboveTypeAuto = value;
                MarkStateModified(FieldIdIsSurroundingAboveTypeAuto);
            }
        }

        public SurroundingUnderType SurroundingUnderType
        {
            get
            {
                return (SurroundingUnderType)SurroundingUnderTypeInt;
            }

            set
            {
                SurroundingUnderTypeInt = (int)value;
            }
        }

        /// <summary>
        /// Same unguarded pattern as SurroundingAboveTypeInt, reporting
        /// FieldIdSurroundingUnderType.
        /// </summary>
        public int SurroundingUnderTypeInt
        {
            get
            {
                return _surroundingUnderTypeInt;
            }
            set
            {
                _surroundingUnderTypeInt = value;
                MarkStateModified(FieldIdSurroundingUnderType);
            }
        }

        public bool IsSurroundingUnderTypeAuto
        {
            get
            {
                return _isSurroundingUnderTypeAuto;
            }
            set
            {
                if (_isSurroundingUnderTypeAuto == value) return;
                _isSurroundingUnderTypeAuto = value;
                MarkStateModified(FieldIdIsSurroundingUnderTypeAuto);
            }
        }

        public bool IsHeated
        {
            get
            {
                return _isHeated;
            }
            set
            {
                if (_isHeated == value) return;
                _isHeated = value;
                MarkStateModified(FieldIdIsHeated);
            }
        }

        public bool IsBelowGround
        {
            get
            {
                return _isBelowGround;
            }
            set
            {
                if (_isBelowGround == value) return;
                _isBelowGround = value;
                MarkStateModified(FieldIdIsBelowGround);
            }
        }

        /// <summary>
        /// Foreign key to the owned ExpressionSimple. As a plain auto-property it is not
        /// change-tracked.
        /// </summary>
        [ForeignKey(typeof(ExpressionSimple))]
        public int TemperatureId { get; set; }

        /// <summary>
        /// Ignore stops sqlite-net from mapping the object as a column. SQLiteNetExtensions'
        /// OneToOne uses TemperatureId to load it, and with CascadeOperation.All its WithChildren
        /// methods also save and delete it together with the storey.
        /// </summary>
        [OneToOne(nameof(TemperatureId), CascadeOperations = CascadeOperation.All)]
        [Ignore]
        public ExpressionSimple Temperature { get; set; }

        public bool IsLastStoreyInBuilding
        {
            get
            {
                return _isLastStoreyInBuilding;
            }
            set
            {
                if (_isLastStoreyInBuilding == value) return;
                _isLastStoreyInBuilding = value;
                MarkStateModified(FieldIdIsLastStoreyInBuilding);
            }
        }

        public int LastRoomId
        {
            get
            {
                return _lastRoomId;
            }
            set
            {
                if (_lastRoomId == value) return;
                _lastRoomId = value;
                MarkStateModified(FieldIdLastRoomId);
            }
        }

        /// <summary>
        /// The setter reports FieldIdProject, and ValidateFKs checks this value against existing
        /// projects.
        /// </summary>
        [ForeignKey(typeof(Project))]
        public int ProjectId
        {
            get
            {
                return _projectId;
            }
            set
            {
                if (_projectId == value) return;
                _projectId = value;
                MarkStateModified(FieldIdProject);
            }
        }

        /// <summary>
        /// Id and Temperature are set first, then the defaults go through the setters.
        /// IsBelowGround and IsLastStoreyInBuilding are already false, so their guards skip
        /// MarkStateModified; the other defaults mark their fields before MarkStateNew is called
        /// last.
        /// </summary>
        public Storey(IUnitOfWork aUnitOfWork) : base(aUnitOfWork)
        {
            Id = aUnitOfWork.ObjectIdProvider.GetNextId();
            Temperature = aUnitOfWork.CreateObject<ExpressionSimple>();
            Temperature.LinkWithOwner(this, FieldIdTemperature);
            SurroundingAboveType = SurroundingAboveType.Other_storey;
            SurroundingUnderType = SurroundingUnderType.Ground;
            NameIsAuto = true;
            IsSurroundingAboveTypeAuto = true;
            IsSurroundingUnderTypeAuto = true;
            IsHeated = true;
            IsBelowGround = false;
            IsLastStoreyInBuilding = false;
            MarkStateNew();
        }

        /// <summary>
        /// Used when sqlite-net materialises rows. It sets no Id, Temperature or defaults, so a
        /// Temperature only exists after OnLoaded.
        /// </summary>
        public Storey() : base(null)
        {
        }

        public override void ValidateFKs()
        {
            // Throws ArgumentException naming the table, column and value. For example, ProjectId
            // 42 with no such project gives "... Column: ProjectId. Value: 42".
            if (!UnitOfWork.IsProjectExist(ProjectId)) throw new ArgumentException($"Wrong foreign key. Table: DBT_Storey. Column: ProjectId. Value: {ProjectId}");
        }

        /// <summary>
        /// After loading, Temperature is never null. A loaded expression gets EntityLoaded with
        /// this unit of work, and a missing one is replaced by a new ExpressionSimple; either way
        /// it is relinked under FieldIdTemperature. CopyFrom and Delete dereference Temperature
        /// without a null check, so they rely on this.
        /// </summary>
        protected override void OnLoaded()
        {
            if (Temperature != null)
            {
                Temperature.EntityLoaded(UnitOfWork);
            }
            else
            {
                Temperature = UnitOfWork.CreateObject<ExpressionSimple>();
            }
            Temperature.LinkWithOwner(this, FieldIdTemperature);
        }

        /// <summary>
        /// The copy is a new unit-of-work object with its own Id and Temperature, and CopyFrom then
        /// fills in its values.
        /// </summary>
        public Storey Clone()
        {
            Storey result = UnitOfWork.CreateObject<Storey>();

            result.CopyFrom(this);
            return result;
        }

        /// <summary>
        /// Copies values, not identity: Id, ProjectId and TemperatureId stay the target's own. Byte
        /// arrays are assigned by reference, so both storeys share the same array objects. Every
        /// assignment runs through the setters, so only differing values are marked, except the two
        /// surrounding-type ints, which always mark.
        /// </summary>
        public void CopyFrom(Storey aSource)
        {
            Name = aSource.Name;
            NameIsAuto = aSource.NameIsAuto;
            Description = aSource.Description;
            FilePath = aSource.FilePath;
            FileBytes = aSource.FileBytes;
            FileImageAspectRatio = aSource.FileImageAspectRatio;
            OriginalFileBytes = aSource.OriginalFileBytes;
            UnderlayWidthWorld = aSource.UnderlayWidthWorld;
            UnderlayHeightWorld = aSource.UnderlayHeightWorld;
            UnderlayCenterXWorld = aSource.UnderlayCenterXWorld;
            UnderlayCenterYWorld = aSource.UnderlayCenterYWorld;
            StoreyIndex = aSource.StoreyIndex;
            SurroundingAboveType = aSource.SurroundingAboveType;
            IsSurroundingAboveTypeAuto = aSource.IsSurroundingAboveTypeAuto;
            SurroundingUnderType = aSource.SurroundingUnderType;
            IsSurroundingUnderTypeAuto = aSource.IsSurroundingUnderTypeAuto;
            IsHeated = aSource.IsHeated;
            IsBelowGround = aSource.IsBelowGround;

            // Copies into this storey's own ExpressionSimple instead of sharing the source's
            // object.
            Temperature.CopyFrom(aSource.Temperature);
            IsLastStoreyInBuilding = aSource.IsLastStoreyInBuilding;
            LastRoomId = aSource.LastRoomId;
        }

        /// <summary>
        /// Children go first: each Room and Manifold whose StoreyId matches is deleted, then the
        /// owned Temperature, then this row through the base. ToArray snapshots each query before
        /// any item is deleted.
        /// </summary>
        public override void Delete()
        {
            foreach (Room item in UnitOfWork.GetAllWithChildren<Room>(x => x.StoreyId == Id).ToArray())
            {
                item.Delete();
            }

            foreach (Manifold item in UnitOfWork.GetAllWithChildren<Manifold>(x => x.StoreyId == Id).ToArray())
            {
                item.Delete();
            }

            Temperature.Delete();
            base.Delete();
        }
    }
}
