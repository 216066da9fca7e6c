/*
 * Lookup rows made of an Id and a Name, shared by six subclasses that add nothing. None of them
 * carries a Table attribute, so sqlite-net gives each subclass its own table named after the
 * class. The raw seeding SQL in SQLiteHandler refers to those exact names.
 */
using SQLite;
using SQLiteNetExtensions;
using SQLiteNetExtensions.Attributes;

namespace TalnoVo.Smart.Core.Data
{
    public class DBD_EnumBase
    {
        /// <summary>
        /// PrimaryKey without AutoIncrement, so every row's Id must be supplied, as the seeding
        /// inserts do.
        /// </summary>
        [PrimaryKey]
        public int Id { get; set; }

        public string Name { get; set; }

        public DBD_EnumBase()
        {
        }

        public override string ToString()
        {
            // Returns null when Name was never set.
            return Name;
        }
    }

    public class DBD_ChoiceListKind : DBD_EnumBase
    {
        public DBD_ChoiceListKind() : base()
        {
        }
    }

    public class DBD_ResultFileType : DBD_EnumBase
    {
        public DBD_ResultFileType() : base()
        {
        }
    }

    public class DBD_SurroundingAboveType : DBD_EnumBase
    {
        public DBD_SurroundingAboveType() : base()
        {
        }
    }

    public class DBD_SurroundingUnderType : DBD_EnumBase
    {
        public DBD_SurroundingUnderType() : base()
        {
        }
    }

    public class DBD_TypPG : DBD_EnumBase
    {
        public DBD_TypPG() : base()
        {
        }
    }

    public class DBD_UnitID : DBD_EnumBase
    {
        public DBD_UnitID() : base()
        {
        }
    }
}
