/*
 * Defines the room-type record stored in DBT_RoomType. It belongs to a project through ProjectId
 * and owns two ExpressionSimple values, CoveringResistanceFloor and WskPowMocyOgrz. The
 * unit-of-work constructor assigns an id and creates and links both expressions, while the ORM
 * path relinks them in OnLoaded. Rooms refer to a type through Room.RoomTypeId, so Delete removes
 * every matching room before the type's own expressions and record.
 */
namespace TalnoVo.Smart.Core.Data {
	using System.Linq;

	[SQLite.Table("DBT_RoomType")]
	public  class RoomType : EntityForSmart{

		#region Constructor
public const int FieldIdName = 1137;
public const int FieldIdDefaultTemperature = 1138;
public const int FieldIdIsOther = 1139;
public const int FieldIdCovering = 1140;
public const int FieldIdCoveringResistanceFloor = 1141;
public const int FieldIdWskPowMocyOgrz = 1142;
public const int FieldIdRoomTypeDefinitionKey = 1143;
public const int FieldIdNumerPorzadkowy = 1144;
public const int FieldIdProject = 1145;
public const int FieldIdStartupDataResult = 1146;


        /// <summary>
        /// The id comes from the unit of work's ObjectIdProvider. Both expressions are linked under
        /// their field ids before MarkStateNew is called last.
        /// </summary>
        public RoomType(IUnitOfWork aUnitOfWork) : base(aUnitOfWork) {
			 Id = aUnitOfWork.ObjectIdProvider.GetNextId();

        CoveringResistanceFloor = aUnitOfWork.CreateObject<ExpressionSimple>();
        CoveringResistanceFloor.LinkWithOwner(this, FieldIdCoveringResistanceFloor);
        WskPowMocyOgrz = aUnitOfWork.CreateObject<ExpressionSimple>();
        WskPowMocyOgrz.LinkWithOwner(this, FieldIdWskPowMocyOgrz);

			MarkStateNew();
		}

		/// <summary>
		/// Konstruktor używany przez warstwę ORM przy odczycie z bazy.
		/// </summary>
		public RoomType() : base(null) {
        }

        /// <summary>
        /// The only foreign key is ProjectId, and it must name an existing project. An unknown
        /// value throws ArgumentException with the table, column and value.
        /// </summary>
        public override void ValidateFKs() {
            if(!UnitOfWork.IsProjectExist(ProjectId)) {
                throw new System.ArgumentException($"Wrong foreign key. Table: DBT_RoomType. Column: ProjectId. Value: {ProjectId}");
            }
        }
        /// <summary>
        /// A loaded expression receives the unit of work, and a null one is replaced by a new empty
        /// expression. Linking happens after the if/else, so both objects end up linked to this
        /// type under their field ids.
        /// </summary>
        protected override void OnLoaded() {
        if(CoveringResistanceFloor != null) {
            CoveringResistanceFloor.EntityLoaded(UnitOfWork);
        } else {
            CoveringResistanceFloor = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        CoveringResistanceFloor.LinkWithOwner(this, FieldIdCoveringResistanceFloor);
        if(WskPowMocyOgrz != null) {
            WskPowMocyOgrz.EntityLoaded(UnitOfWork);
        } else {
            WskPowMocyOgrz = UnitOfWork.CreateObject<ExpressionSimple>();
        }
        WskPowMocyOgrz.LinkWithOwner(this, FieldIdWskPowMocyOgrz);
    }

		/// <summary>
		/// A fresh type from the unit of work is filled through CopyFrom. ProjectId is not copied,
		/// so the clone keeps the value the new object starts with.
		/// </summary>
		public RoomType Clone() {
            var clone = UnitOfWork.CreateObject<RoomType>();
            clone.CopyFrom(this);
			return clone;
		}

        
        /// <summary>
        /// Copies every member except ProjectId. The two expressions are copied into this type's
        /// own objects, so no expression instance is shared between the two types.
        /// </summary>
        public void CopyFrom(RoomType aSource) {
            Name = aSource.Name;
            DefaultTemperature = aSource.DefaultTemperature;
            IsOther = aSource.IsOther;
            Covering = aSource.Covering;
            CoveringResistanceFloor.CopyFrom(aSource.CoveringResistanceFloor);
            WskPowMocyOgrz.CopyFrom(aSource.WskPowMocyOgrz);
            RoomTypeDefinitionKey = aSource.RoomTypeDefinitionKey;
            NumerPorzadkowy = aSource.NumerPorzadkowy;
		}

        

		public override void Delete() {
            // Collects the rooms whose RoomTypeId equals this Id into an array first, so the loop
            // runs over a fixed snapshot while each room's Delete removes that room and its six
            // expressions.
            foreach(var itemToDelete in UnitOfWork.GetAllWithChildren<Room>(x => x.RoomTypeId == Id).ToArray()) {
                itemToDelete.Delete();
            }
            // The type's own expressions are deleted after its rooms and before base.Delete
            // removes the record itself.
            CoveringResistanceFloor.Delete();
            WskPowMocyOgrz.Delete();
			base.Delete();
		}

		#endregion

		#region Getters/Setters

			/// <summary>
			/// Same guarded setter pattern as Room: an equal value returns early and does not call
			/// MarkStateModified.
			/// </summary>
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

			private double _defaultTemperature;

            /// <summary>
            /// A double compared with ==. Setting 20.0 over 20.0 is ignored, while NaN always
            /// counts as a change.
            /// </summary>
            public double DefaultTemperature {
                get {
                    return _defaultTemperature;
                }
                set {
                    if (_defaultTemperature == value) {
                        return;
                    }
                    _defaultTemperature = value;
                    MarkStateModified(FieldIdDefaultTemperature);
                }
            }

			private bool _isOther;

            public bool IsOther {
                get {
                    return _isOther;
                }
                set {
                    if (_isOther == value) {
                        return;
                    }
                    _isOther = value;
                    MarkStateModified(FieldIdIsOther);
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
			public int WskPowMocyOgrzId {
				get; set;
			}
			[SQLiteNetExtensions.Attributes.OneToOne(nameof(WskPowMocyOgrzId), CascadeOperations = SQLiteNetExtensions.Attributes.CascadeOperation.All)]
			[SQLite.Ignore]
			public ExpressionSimple WskPowMocyOgrz {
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

			private int _numerPorzadkowy;

            public int NumerPorzadkowy {
                get {
                    return _numerPorzadkowy;
                }
                set {
                    if (_numerPorzadkowy == value) {
                        return;
                    }
                    _numerPorzadkowy = value;
                    MarkStateModified(FieldIdNumerPorzadkowy);
                }
            }

			private int _projectId;
			
			[SQLiteNetExtensions.Attributes.ForeignKey(typeof(Project))]
			
            public int ProjectId {
                get {
                    return _projectId;
                }
                set {
                    if (_projectId == value) {
                        return;
                    }
                    _projectId = value;
                    MarkStateModified(FieldIdProject);
                }
            }


		#endregion
		
		#region Metody specyficzne dla klasy RoomType

		/// <summary>
		/// Zwraca obiekt typu string reprezentujący ten obiekt.
		/// </summary>
		/// <returns>a string that represents the current object.</returns>
		public override string ToString() {
			// Returns Name as is, so a type whose Name was never set returns null here.
			return Name;
		}
  
		#endregion

	}
}
