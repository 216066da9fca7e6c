/*
 * Data contract naming one result file and giving its length as a long.
 */
using System.Runtime.Serialization;

namespace TalnoVo.Smart.Core
{
    [DataContract]
    public class MobileAppResultsFileInfo
    {
        [DataMember(Name = "id")]
        public int Id;

        [DataMember(Name = "resultFileLength")]
        public long ResultFileLength;

        [DataMember(Name = "resultFileName")]
        public string ResultFileName;
    }
}
