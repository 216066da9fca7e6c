/*
 * Defines the room record stored in table DBT_Room, with its heating inputs, position and links to
 * a storey, a room type and, optionally, a manifold. Six quantities are held in separate
 * ExpressionSimple objects: Area, Temperature, TemperatureBelow, ReqHeatOutput,
 * CoveringResistanceFloor and Tppmax. The room creates them, links each to itself under a field
 * id, copies them and deletes them with itself. The other plain values, apart from the expression
 * id columns, sit in backing fields whose setters report a change through MarkStateModified with
 * that member's field id. A room comes either from the unit-of-work constructor, which assigns an
 * id and defaults, or from the ORM constructor followed by OnLoaded, which restores the expression
 * links.
 */
namespace TalnoVo.Smart.Core.Data {

	[SQLite.Table("DBT_Room")]
	public  class Room : EntityForSmart, IWithPipeSpacing{

		#region Constructor
/// <summary>
/// Field ids name each member when it is passed to MarkStateModified or LinkWithOwner. Room uses
/// 1113 to 1136, RoomType continues at 1137 and StaticProjectData at 1147, so across these classes
/// no two members share a number. A new member needs a number that is not yet taken.
/// </summary>
public const int FieldIdArea = 1113;
public const int FieldIdDescription = 1114;
public const int FieldIdTemperature = 1115;
public const int FieldIdTemperatureBelow = 1116;
public const int FieldIdPipeSpacing = 1117;
public const int FieldIdIsPipeSpacingAuto = 1118;
public const int FieldIdReqHeatOutput = 1119;
public const int FieldIdHasUnderFloorSystem = 1120;
public const int FieldIdIsCoveringAuto = 1121;
public const int FieldIdCovering = 1122;
public const int FieldIdCoveringResistanceFloor = 1123;
public const int FieldIdTppmax = 1124;
public const int FieldIdRoomTypeDefinitionKey = 1125;
public const int FieldIdTypPG = 1126;
public const int FieldIdManifoldNotAuto = 1127;
public const int FieldIdSelectedManifoldForPGId = 1128;
public const int FieldIdOdstepUkladaniaPG = 1129;
public const int FieldIdIloscPG = 1130;
public const int FieldIdName = 1131;
public const int FieldIdX = 1132;
public const int FieldIdY = 1133;
public const int FieldIdStorey = 1134;
public const int FieldIdManifold = 1135;
public const int FieldIdRoomType = 1136;


        /// <summary>
        /// Builds a new room in memory. The id comes from the unit of work's ObjectIdProvider, so
        /// two rooms created this way get whatever distinct values that provider hands out.
        /// </summary>
        public Room(IUnitOfWork aUnitOfWork) : base(aUnitOfWork) {
			 Id = aUnitOfWork.ObjectIdProvider.GetNextId();

        // Each expression is created through the unit of work and then linked under its own field
        // id. Linking with the wrong id would make changes to that expression be reported against
        // another member.
        Area = aUnitOfWork.CreateObject<ExpressionSimple>();
        Area.LinkWithOwner(this, FieldIdArea);
        Temperature = aUnitOfWork.CreateObject<ExpressionSimple>();
        Temperature.LinkWithOwner(this, FieldIdTemperature);
        TemperatureBelow = aUnitOfWork.CreateObject<ExpressionSimple>();
        TemperatureBelow.LinkWithOwner(this, FieldIdTemperatureBelow);
        ReqHeatOutput = aUnitOfWork.CreateObject<ExpressionSimple>();
        ReqHeatOutput.LinkWithOwner(this, FieldIdReqHeatOutput);
        CoveringResistanceFloor = aUnitOfWork.CreateObject<ExpressionSimple>();
        CoveringResistanceFloor.LinkWithOwner(this, FieldIdCoveringResistanceFloor);
        Tppmax = aUnitOfWork.CreateObject<ExpressionSimple>();
        Tppmax.LinkWithOwner(this, FieldIdTppmax);
            // These defaults go through the property setters, so each of them calls
            // MarkStateModified before the object is marked new. TypPG always does so, because its
            // setter has no equality check. The three bools change from false to true, so their
            // checks pass as well.
            TypPG = TypPG.Standardowa;
				IsPipeSpacingAuto = true;
				HasUnderFloorSystem = true;
				IsCoveringAuto = true;

			// MarkStateNew comes last, after every default assignment, so it is the final state
			// call made on a freshly built room.
			MarkStateNew();
		}

		/// <summary>
		/// Konstruktor używany przez warstwę ORM przy odczycie z bazy.
		/// </summary>
		public Room() : base(null) {
        }

        /// <summary>
        /// Checks that the three foreign keys point at existing rows, in a fixed order: storey,
        /// then manifold, then room type. It throws ArgumentException naming the first bad column.
        /// StoreyId and RoomTypeId are always checked, so a value of 0 fails unless a row with id 0
        /// exists.
        /// </summary>
        public override void ValidateFKs() {
            if(!UnitOfWork.IsStoreyExist(StoreyId)) {
                throw new System.ArgumentException($"Wrong foreign key. Table: DBT_Room. Column: StoreyId. Value: {StoreyId}");
            }
            // A ManifoldId of 0 means no manifold and skips the lookup. For example, StoreyId 5,
            // ManifoldId 0 and RoomTypeId 3 pass if storey 5 and room type 3 exist.
            if(ManifoldId != 0 && !UnitOfWork.IsManifoldExist(ManifoldId)) {
                throw new System.ArgumentException($"Wrong foreign key. Table: DBT_Room. Column: ManifoldId. Value: {ManifoldId}");
            }
            if(!UnitOfWork.IsRoomTypeExist(RoomTypeId)) {
                throw new System.ArgumentException($"Wrong foreign key. Table: DBT_Room. Column: RoomTypeId. Value: {RoomTypeId}");
            }
        }
        /// <summary>
        /// Runs after the ORM has read the row. For each of the six expressions, a loaded object is
        /// passed the unit of work through EntityLoaded, and a missing one (null) is replaced by a
        /// new empty expression. The link call sits outside the if/else, so the expression is
        /// linked to this room under its field id in both cases.
        /// </summary>
        protected override void OnLoaded() {
        if(Area != null) {
            Area.EntityLoaded(UnitOfWork);
        } else {
            Area = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        Area.LinkWithOwner(this, FieldIdArea);
        if(Temperature != null) {
            Temperature.EntityLoaded(UnitOfWork);
        } else {
            Temperature = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        Temperature.LinkWithOwner(this, FieldIdTemperature);
        if(TemperatureBelow != null) {
            TemperatureBelow.EntityLoaded(UnitOfWork);
        } else {
            TemperatureBelow = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        TemperatureBelow.LinkWithOwner(this, FieldIdTemperatureBelow);
        if(ReqHeatOutput != null) {
            ReqHeatOutput.EntityLoaded(UnitOfWork);
        } else {
            ReqHeatOutput = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        ReqHeatOutput.LinkWithOwner(this, FieldIdReqHeatOutput);
        if(CoveringResistanceFloor != null) {
            CoveringResistanceFloor.EntityLoaded(UnitOfWork);
        } else {
            CoveringResistanceFloor = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        CoveringResistanceFloor.LinkWithOwner(this, FieldIdCoveringResistanceFloor);
        if(Tppmax != null) {
            Tppmax.EntityLoaded(UnitOfWork);
        } else {
            Tppmax = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        Tppmax.LinkWithOwner(this, FieldIdTppmax);
    }

		/// <summary>
		/// Gets a fresh room from the unit of work and fills it through CopyFrom. Name, X, Y,
		/// StoreyId, ManifoldId and RoomTypeId are not copied, so the clone keeps whatever values
		/// the new object starts with.
		/// </summary>
		public Room Clone() {
            var clone = UnitOfWork.CreateObject<Room>();
            clone.CopyFrom(this);
			return clone;
		}

        
        /// <summary>
        /// Copies the heating-related values from aSource. Plain members are assigned through their
        /// setters, so only members whose value actually differs are marked modified, except TypPG,
        /// which is marked every time.
        /// </summary>
        public void CopyFrom(Room aSource) {
            // Expressions are copied with ExpressionSimple.CopyFrom into this room's own objects
            // instead of reassigning the references. Each room therefore keeps its own linked
            // expression instances.
            Area.CopyFrom(aSource.Area);
            Description = aSource.Description;
            Temperature.CopyFrom(aSource.Temperature);
            TemperatureBelow.CopyFrom(aSource.TemperatureBelow);
            PipeSpacing = aSource.PipeSpacing;
            IsPipeSpacingAuto = aSource.IsPipeSpacingAuto;
            ReqHeatOutput.CopyFrom(aSource.ReqHeatOutput);
            HasUnderFloorSystem = aSource.HasUnderFloorSystem;
            IsCoveringAuto = aSource.IsCoveringAuto;
            Covering = aSource.Covering;
            CoveringResistanceFloor.CopyFrom(aSource.CoveringResistanceFloor);
            Tppmax.CopyFrom(aSource.Tppmax);
            RoomTypeDefinitionKey = aSource.RoomTypeDefinitionKey;
            TypPG = aSource.TypPG;
            ManifoldNotAuto = aSource.ManifoldNotAuto;
            OdstepUkladaniaPG = aSource.OdstepUkladaniaPG;
            IloscPG = aSource.IloscPG;
		}

        

		/// <summary>
		/// Deletes the six owned expressions before the room itself. Stored rooms that point to
		/// this room are not touched here.
		/// </summary>
		public override void Delete() {
            Area.Delete();
            Temperature.Delete();
            TemperatureBelow.Delete();
            ReqHeatOutput.Delete();
            CoveringResistanceFloor.Delete();
            Tppmax.Delete();
			base.Delete();
		}

		#endregion

		#region Referencje

		/// <summary>
		/// Powierzchnia pokoju
		/// </summary>
		[SQLiteNetExtensions.Attributes.ForeignKey(typeof(ExpressionSimple))]
		public int AreaId {
			get; set;
		}
		/// <summary>
		/// The navigation object for AreaId. [SQLite.Ignore] keeps it out of the table's columns,
		/// and only AreaId is stored. The OneToOne attribute with CascadeOperation.All lets
		/// SQLite-Net Extensions resolve and cascade the related ExpressionSimple row through the
		/// key.
		/// </summary>
		[SQLiteNetExtensions.Attributes.OneToOne(nameof(AreaId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
		[SQLite.Ignore]
		public ExpressionSimple Area {
			get; set;
		}
		
		#endregion

		#region Getters/Setters

			/// <summary>
			/// Backing-field pattern shared by the setters below: an unchanged value returns early,
			/// so MarkStateModified is only called on a real change. For strings, == compares
			/// contents, so assigning an equal string does nothing, while null and an empty string
			/// count as different.
			/// </summary>
			private string _description;

            public string Description {
                get {
                    return _description;
                }
                set {
                    if (_description == value) {
                        return;
                    }
                    _description = value;
                    MarkStateModified(FieldIdDescription);
                }
            }

			/// <summary>
			/// Obliczona temperatura w pomieszczeniu.
			/// </summary>
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(ExpressionSimple))]
			public int TemperatureId {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.OneToOne(nameof(TemperatureId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
			[SQLite.Ignore]
			public ExpressionSimple Temperature {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(ExpressionSimple))]
			public int TemperatureBelowId {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.OneToOne(nameof(TemperatureBelowId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
			[SQLite.Ignore]
			public ExpressionSimple TemperatureBelow {
				get; set;
			}
			/// <summary>
			/// Stored as long. The setter follows the same guarded pattern, so setting 150 twice
			/// marks FieldIdPipeSpacing modified only once.
			/// </summary>
			private long _pipeSpacing;

            public long PipeSpacing {
                get {
                    return _pipeSpacing;
                }
                set {
                    if (_pipeSpacing == value) {
                        return;
                    }
                    _pipeSpacing = value;
                    MarkStateModified(FieldIdPipeSpacing);
                }
            }

			private bool _isPipeSpacingAuto;

            public bool IsPipeSpacingAuto {
                get {
                    return _isPipeSpacingAuto;
                }
                set {
                    if (_isPipeSpacingAuto == value) {
                        return;
                    }
                    _isPipeSpacingAuto = value;
                    MarkStateModified(FieldIdIsPipeSpacingAuto);
                }
            }

			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(ExpressionSimple))]
			public int ReqHeatOutputId {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.OneToOne(nameof(ReqHeatOutputId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
			[SQLite.Ignore]
			public ExpressionSimple ReqHeatOutput {
				get; set;
			}
			private bool _hasUnderFloorSystem;

            public bool HasUnderFloorSystem {
                get {
                    return _hasUnderFloorSystem;
                }
                set {
                    if (_hasUnderFloorSystem == value) {
                        return;
                    }
                    _hasUnderFloorSystem = value;
                    MarkStateModified(FieldIdHasUnderFloorSystem);
                }
            }

			private bool _isCoveringAuto;

            public bool IsCoveringAuto {
                get {
                    return _isCoveringAuto;
                }
                set {
                    if (_isCoveringAuto == value) {
                        return;
                    }
                    _isCoveringAuto = value;
                    MarkStateModified(FieldIdIsCoveringAuto);
                }
            }

			private int _covering;

            public int Covering {
                get {
                    return _covering;
                }
                set {
                    if (_covering == value) {
                        return;
                    }
                    _covering = value;
                    MarkStateModified(FieldIdCovering);
                }
            }

			/// <summary>
			/// Opór cieplny posadzki
			/// </summary>
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(ExpressionSimple))]
			public int CoveringResistanceFloorId {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.OneToOne(nameof(CoveringResistanceFloorId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
			[SQLite.Ignore]
			public ExpressionSimple CoveringResistanceFloor {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(ExpressionSimple))]
			public int TppmaxId {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.OneToOne(nameof(TppmaxId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
			[SQLite.Ignore]
			public ExpressionSimple Tppmax {
				get; set;
			}
			private string _roomTypeDefinitionKey;
			/// <summary>
			/// W starszych wersjach aplikacji podczas dodawania pokoju podawano rodzaj z listy i asortyment z listy. Wybrany asortyment definiowal to wszystko.
			/// W nowych wersjach RoomTypeDefinitionKey to klucz wybranego asortymentu z listy
			/// </summary>

            public string RoomTypeDefinitionKey {
                get {
                    return _roomTypeDefinitionKey;
                }
                set {
                    if (_roomTypeDefinitionKey == value) {
                        return;
                    }
                    _roomTypeDefinitionKey = value;
                    MarkStateModified(FieldIdRoomTypeDefinitionKey);
                }
            }

      
			/// <summary>
			/// TypPG has no storage of its own. It casts to and from TypPGInt, so the int in
			/// _typPGInt is the persisted value. Any int casts to the enum without a range check.
			/// </summary>
			private int _typPGInt;
			
            public TypPG TypPG {
                get {
                    return (TypPG) TypPGInt;
                }
                set {
                    TypPGInt = (int) value;
                }
            }

            /// <summary>
            /// Unlike the other setters, this one has no equality check. Every assignment,
            /// including an identical value or one made through TypPG, calls
            /// MarkStateModified(FieldIdTypPG).
            /// </summary>
            public int TypPGInt {
                get {
                    return _typPGInt;
                }
                set {
                    _typPGInt = value;
                    MarkStateModified(FieldIdTypPG);
                }
            }

			private bool _manifoldNotAuto;

            public bool ManifoldNotAuto {
                get {
                    return _manifoldNotAuto;
                }
                set {
                    if (_manifoldNotAuto == value) {
                        return;
                    }
                    _manifoldNotAuto = value;
                    MarkStateModified(FieldIdManifoldNotAuto);
                }
            }


			private string _odstepUkladaniaPG;

            public string OdstepUkladaniaPG {
                get {
                    return _odstepUkladaniaPG;
                }
                set {
                    if (_odstepUkladaniaPG == value) {
                        return;
                    }
                    _odstepUkladaniaPG = value;
                    MarkStateModified(FieldIdOdstepUkladaniaPG);
                }
            }

			private int _iloscPG;

            public int IloscPG {
                get {
                    return _iloscPG;
                }
                set {
                    if (_iloscPG == value) {
                        return;
                    }
                    _iloscPG = value;
                    MarkStateModified(FieldIdIloscPG);
                }
            }

			private string _name;

            public string Name {
                get {
                    return _name;
                }
                set {
                    if (_name == value) {
                        return;
                    }
                    _name = value;
                    MarkStateModified(FieldIdName);
                }
            }

			/// <summary>
			/// Compared with ==, so a change from 1.0 to 1.0 is ignored. A NaN never equals itself,
			/// so assigning NaN again still marks FieldIdX modified. Y behaves the same way.
			/// </summary>
			private double _x;

            public double X {
                get {
                    return _x;
                }
                set {
                    if (_x == value) {
                        return;
                    }
                    _x = value;
                    MarkStateModified(FieldIdX);
                }
            }

			private double _y;

            public double Y {
                get {
                    return _y;
                }
                set {
                    if (_y == value) {
                        return;
                    }
                    _y = value;
                    MarkStateModified(FieldIdY);
                }
            }

			private int _storeyId;
			/// <summary>
			/// Foreign key to Storey. ValidateFKs requires the storey to exist for every value,
			/// including 0. Changes are reported under FieldIdStorey.
			/// </summary>
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(Storey))]
            
            public int StoreyId {
                get {
                    return _storeyId;
                }
                set {
                    if (_storeyId == value) {
                        return;
                    }
                    _storeyId = value;
                    MarkStateModified(FieldIdStorey);
                }
            }

			/// <summary>
			/// Foreign key to Manifold, where 0 stands for no manifold; ValidateFKs only looks the
			/// value up when it is nonzero.
			/// </summary>
			private int _manifoldId;
			
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(Manifold))]
			
            public int ManifoldId {
                get {
                    return _manifoldId;
                }
                set {
                    if (_manifoldId == value) {
                        return;
                    }
                    _manifoldId = value;
                    MarkStateModified(FieldIdManifold);
                }
            }
            
			private int _roomTypeId;
			
			/// <summary>
			/// Foreign key to RoomType. RoomType.Delete finds its rooms by this value and deletes
			/// them, and ValidateFKs requires the type to exist.
			/// </summary>
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(RoomType))]
			
            public int RoomTypeId {
                get {
                    return _roomTypeId;
                }
                set {
                    if (_roomTypeId == value) {
                        return;
                    }
                    _roomTypeId = value;
                    MarkStateModified(FieldIdRoomType);
                }
            }


		#endregion
		
		#region Metody specyficzne dla klasy Room

		      
        /// <summary>
        /// True only when Area is present and its value is positive. For example, an Area value of
        /// 0 or less gives false, and so does a null Area.
        /// </summary>
        public bool IsDataFilled {
            get {
                return Area != null && Area.Value > 0;
            }
        }

        /// <summary>
        /// Explicit interface mapping onto IsPipeSpacingAuto. A write through IWithPipeSpacing goes
        /// through the same guarded setter and is reported as FieldIdIsPipeSpacingAuto.
        /// </summary>
        bool IWithPipeSpacing.PipeSpacingIsAuto {
            get {
                return IsPipeSpacingAuto;
            }

            set {
                IsPipeSpacingAuto = value;
            }
        }
  
		#endregion

	}
}
