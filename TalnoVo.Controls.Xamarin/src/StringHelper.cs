/*
 * String extensions for typed decimal numbers. ReplaceDecimalSeparatorWithDifferentCulture swaps
 * the last "." or "," for the culture's separator when that character is the opposite one.
 * ReplaceAt performs the splice.
 */
using System;
using System.Globalization;

namespace TalnoVo.Controls
{
    public static class StringHelper
    {
        public static string ReplaceDecimalSeparatorWithDifferentCulture(this string aValueString, CultureInfo aCurrentCulture)
        {
            if (!string.IsNullOrEmpty(aValueString))
            {
                var lOppositeSeparator = aCurrentCulture.NumberFormat.CurrencyDecimalSeparator == "." ? "," : ".";

                var oppositeSeparatorIndex = aValueString.LastIndexOf(lOppositeSeparator);

                // Replaces only when the opposite separator comes after every current one. With a
                // "," culture, "1.5" becomes "1,5", and "1,000.5" becomes "1,000,5". The culture's
                // CurrencyDecimalSeparator is used, not NumberDecimalSeparator.
                if (aValueString.LastIndexOf(aCurrentCulture.NumberFormat.CurrencyDecimalSeparator) < oppositeSeparatorIndex)
                {
                    aValueString = aValueString.ReplaceAt(oppositeSeparatorIndex, 1, aCurrentCulture.NumberFormat.CurrencyDecimalSeparator);
                }
            }

            return aValueString;
        }

        public static string ReplaceAt(this string aValue, int anIndex, int aLength, string aReplacementValue)
        {
            // Math.Min stops the removal at the end of the string; the replacement is then
            // inserted at the same index.
            return aValue.Remove(anIndex, Math.Min(aLength, aValue.Length - anIndex))
                            .Insert(anIndex, aReplacementValue);
        }
    }
}
