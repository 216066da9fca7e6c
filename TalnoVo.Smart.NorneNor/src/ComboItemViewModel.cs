/*
 * Pairs an enum record's Id with a display name, so that a picker that shows items through
 * ToString displays the name.
 */
using TalnoVo.Smart.Core.Data;

namespace TalnoVo.Smart.NorneNor
{
    class ComboItemViewModel
    {
        /// <summary>
        /// With this constructor, Id stays 0 and Name stays null, so ToString returns null.
        /// </summary>
        public ComboItemViewModel()
        {
        }

        public ComboItemViewModel(DBD_EnumBase anEnumBase, string aName)
        {
            Id = anEnumBase.Id;
            Name = aName;
        }

        public int Id { get; }

        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }
}
