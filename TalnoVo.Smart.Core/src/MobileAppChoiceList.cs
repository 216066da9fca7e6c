/*
 * Data contract for an identified list of choices, where each entry pairs an integer Metka with
 * the text shown for it.
 */
using System.Diagnostics;
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
	[DataContract]
	public class MobileAppChoiceList
	{
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "listId")]
        public int ListId;

        [DataMember(Name = "entries")]
        public MobileAppChoiceListEntry[] Entries { get; set; }
	}

    [DataContract]
    [DebuggerDisplay("Metka= {Metka}, DisplayText= {DisplayText}")]
	public class MobileAppChoiceListEntry
	{
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "metka")]
        public int Metka;

        [DataMember(Name = "displayText")]
        public string DisplayText;
	}
}
