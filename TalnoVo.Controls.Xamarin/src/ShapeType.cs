namespace TalnoVo.Controls
{
    /// <summary>
    /// Dictates the type of unit input selector.
    /// </summary>
    public enum ShapeType
    {
        /// <summary>
        /// Each member selects a different drawn shape for the unit input selector.
        /// </summary>
        Box,
        Circle,
        CircleIndicator,
        VerticalTrapeze
    }
}
