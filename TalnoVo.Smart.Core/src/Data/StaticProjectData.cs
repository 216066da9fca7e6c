/*
 * Defines a flat record in DBT_StaticProjectData for designer and contact details, application
 * identification, a first-run flag and a visual scale. It has no foreign keys and no owned child
 * objects, so ValidateFKs and OnLoaded have nothing to do and Delete only calls the base. Each of
 * the fifteen values has a field id and a guarded setter that reports real changes through
 * MarkStateModified. CopyFrom copies all fifteen of them.
 */
namespace TalnoVo.Smart.Core.Data {

	[SQLite.Table("DBT_StaticProjectData")]
	public  class StaticProjectData : EntityForSmart{

		#region Constructor
/// <summary>
/// Field ids 1147 to 1161 follow on from RoomType's range. Each one is used by exactly one setter
/// below.
/// </summary>
public const int FieldIdDesignerData = 1147;
public const int FieldIdDesignerEmailAddresses = 1148;
public const int FieldIdUserID = 1149;
public const int FieldIdCompany = 1150;
public const int FieldIdStreet = 1151;
public const int FieldIdPostalCode = 1152;
public const int FieldIdCity = 1153;
public const int FieldIdPhone = 1154;
public const int FieldIdFirstName = 1155;
public const int FieldIdPacketCode = 1156;
public const int FieldIdApplicationName = 1157;
public const int FieldIdApplicationVersion = 1158;
public const int FieldIdApplicationPublicationID = 1159;
public const int FieldIdIsFirstRun = 1160;
public const int FieldIdVisualItemsScale = 1161;


        /// <summary>
        /// The id comes from the unit of work's ObjectIdProvider. IsFirstRun starts true and
        /// VisualItemsScale starts at 1.0. Both changes go through the setters and so mark those
        /// fields modified before MarkStateNew is called last.
        /// </summary>
        public StaticProjectData(IUnitOfWork aUnitOfWork) : base(aUnitOfWork) {
			 Id = aUnitOfWork.ObjectIdProvider.GetNextId();

				IsFirstRun = true;
				VisualItemsScale = 1.0;

			MarkStateNew();
		}

		/// <summary>
		/// Konstruktor używany przez warstwę ORM przy odczycie z bazy.
		/// </summary>
		public StaticProjectData() : base(null) {
        }

        /// <summary>
        /// Left empty because this record holds no foreign-key columns that could point at a
        /// missing row.
        /// </summary>
        public override void ValidateFKs() {
        }
        /// <summary>
        /// Nothing to restore after loading: unlike Room and RoomType, this record owns no
        /// ExpressionSimple objects that would need relinking.
        /// </summary>
        protected override void OnLoaded() {
    }

		/// <summary>
		/// A fresh record from the unit of work is filled through CopyFrom, and the clone's id is
		/// the one that new object received.
		/// </summary>
		public StaticProjectData Clone() {
            var clone = UnitOfWork.CreateObject<StaticProjectData>();
            clone.CopyFrom(this);
			return clone;
		}

        
        /// <summary>
        /// Copies all fifteen values through their setters. Only members that differ from the
        /// target's current values are marked modified.
        /// </summary>
        public void CopyFrom(StaticProjectData aSource) {
            DesignerData = aSource.DesignerData;
            DesignerEmailAddresses = aSource.DesignerEmailAddresses;
            UserID = aSource.UserID;
            Company = aSource.Company;
            Street = aSource.Street;
            PostalCode = aSource.PostalCode;
            City = aSource.City;
            Phone = aSource.Phone;
            FirstName = aSource.FirstName;
            PacketCode = aSource.PacketCode;
            ApplicationName = aSource.ApplicationName;
            ApplicationVersion = aSource.ApplicationVersion;
            ApplicationPublicationID = aSource.ApplicationPublicationID;
            IsFirstRun = aSource.IsFirstRun;
            VisualItemsScale = aSource.VisualItemsScale;
		}

        

		/// <summary>
		/// With no owned expressions or dependent rows, deletion is left entirely to the base
		/// class.
		/// </summary>
		public override void Delete() {
			base.Delete();
		}

		#endregion

		#region Getters/Setters

			/// <summary>
			/// Same guarded pattern as the entity classes above: assigning an equal string returns
			/// early, while a change between null and an empty string still counts.
			/// </summary>
			private string _designerData;

            public string DesignerData {
                get {
                    return _designerData;
                }
                set {
                    if (_designerData == value) {
                        return;
                    }
                    _designerData = value;
                    MarkStateModified(FieldIdDesignerData);
                }
            }

			private string _designerEmailAddresses;

            public string DesignerEmailAddresses {
                get {
                    return _designerEmailAddresses;
                }
                set {
                    if (_designerEmailAddresses == value) {
                        return;
                    }
                    _designerEmailAddresses = value;
                    MarkStateModified(FieldIdDesignerEmailAddresses);
                }
            }

			private string _userID;

            public string UserID {
                get {
                    return _userID;
                }
                set {
                    if (_userID == value) {
                        return;
                    }
                    _userID = value;
                    MarkStateModified(FieldIdUserID);
                }
            }

			private string _company;

            public string Company {
                get {
                    return _company;
                }
                set {
                    if (_company == value) {
                        return;
                    }
                    _company = value;
                    MarkStateModified(FieldIdCompany);
                }
            }

			private string _street;

            public string Street {
                get {
                    return _street;
                }
                set {
                    if (_street == value) {
                        return;
                    }
                    _street = value;
                    MarkStateModified(FieldIdStreet);
                }
            }

			private string _postalCode;

            public string PostalCode {
                get {
                    return _postalCode;
                }
                set {
                    if (_postalCode == value) {
                        return;
                    }
                    _postalCode = value;
                    MarkStateModified(FieldIdPostalCode);
                }
            }

			private string _city;

            public string City {
                get {
                    return _city;
                }
                set {
                    if (_city == value) {
                        return;
                    }
                    _city = value;
                    MarkStateModified(FieldIdCity);
                }
            }

			private string _phone;

            public string Phone {
                get {
                    return _phone;
                }
                set {
                    if (_phone == value) {
                        return;
                    }
                    _phone = value;
                    MarkStateModified(FieldIdPhone);
                }
            }

			private string _firstName;

            public string FirstName {
                get {
                    return _firstName;
                }
                set {
                    if (_firstName == value) {
                        return;
                    }
                    _firstName = value;
                    MarkStateModified(FieldIdFirstName);
                }
            }

			/// <summary>
			/// PacketCode is an int, unlike the text members around it. It is copied and compared
			/// by value.
			/// </summary>
			private int _packetCode;

            public int PacketCode {
                get {
                    return _packetCode;
                }
                set {
                    if (_packetCode == value) {
                        return;
                    }
                    _packetCode = value;
                    MarkStateModified(FieldIdPacketCode);
                }
            }

			private string _applicationName;

            public string ApplicationName {
                get {
                    return _applicationName;
                }
                set {
                    if (_applicationName == value) {
                        return;
                    }
                    _applicationName = value;
                    MarkStateModified(FieldIdApplicationName);
                }
            }

			private string _applicationVersion;

            public string ApplicationVersion {
                get {
                    return _applicationVersion;
                }
                set {
                    if (_applicationVersion == value) {
                        return;
                    }
                    _applicationVersion = value;
                    MarkStateModified(FieldIdApplicationVersion);
                }
            }

			private string _applicationPublicationID;

            public string ApplicationPublicationID {
                get {
                    return _applicationPublicationID;
                }
                set {
                    if (_applicationPublicationID == value) {
                        return;
                    }
                    _applicationPublicationID = value;
                    MarkStateModified(FieldIdApplicationPublicationID);
                }
            }

			private bool _isFirstRun;

            /// <summary>
            /// Starts true for a record built through the unit-of-work constructor. The ORM
            /// constructor leaves it at whatever the stored row holds.
            /// </summary>
            public bool IsFirstRun {
                get {
                    return _isFirstRun;
                }
                set {
                    if (_isFirstRun == value) {
                        return;
                    }
                    _isFirstRun = value;
                    MarkStateModified(FieldIdIsFirstRun);
                }
            }

			private double _visualItemsScale;

            /// <summary>
            /// Starts at 1.0 for new records. It is compared with ==, so reassigning NaN still
            /// marks FieldIdVisualItemsScale modified each time.
            /// </summary>
            public double VisualItemsScale {
                get {
                    return _visualItemsScale;
                }
                set {
                    if (_visualItemsScale == value) {
                        return;
                    }
                    _visualItemsScale = value;
                    MarkStateModified(FieldIdVisualItemsScale);
                }
            }


		#endregion

	}
}
