namespace TalnoVo.Smart.NorneNor.ProjectPage
{
    /// <summary>
    /// Interface for objects, that can be compared with and copied to each other.
    /// </summary>
    internal interface ISyncable
    {
        /// <summary>
        /// Used to detect changes before copying; implementations compare with another ISyncable.
        /// </summary>
        bool IsEqualTo(ISyncable aOther);
        
        void CopyTo(ISyncable aOther);
    }
}
