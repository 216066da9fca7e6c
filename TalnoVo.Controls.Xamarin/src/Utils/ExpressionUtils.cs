/*
 * Builds a numeric "N" format string from the expression's significant digit count, using its
 * absolute value, so both 3 and -3 give "N3".
 */
using System;

namespace TalnoVo.Controls.Utils
{
    public static class ExpressionUtils
    {
        public static string GetValueFormat(this IExpressionSimple anExpression)
        {
            var lDigitCount = anExpression.SignificantDigitCount < 0
                ? Math.Abs(anExpression.SignificantDigitCount)
                : anExpression.SignificantDigitCount;

            return $"N{lDigitCount}";
        }
    }
}
