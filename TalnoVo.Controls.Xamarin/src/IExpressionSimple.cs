namespace TalnoVo.Controls
{
    public interface IExpressionSimple
    {
        int Id { get; set; }
        double Value { get; set; }
        /// <summary>
        /// Value used when IsAuto is true, kept apart from the manually entered Value.
        /// </summary>
        double ValueAuto { get; set; }
        bool IsAuto { get; set; }
        int UnitId { get; set; }
        /// <summary>
        /// Bounds the allowed range together with ValueRangeTo.
        /// </summary>
        double ValueRangeFrom { get; set; }
        double ValueRangeTo { get; set; }
        //
        // Represents the number of significant decimals, which is number
        // of non-zero digits defined in the specific unit's .xcu file.
        //
        int SignificantDigitCount { get; set; }
    }
}
