using System.Text;

namespace TalnoVo.Formula
{
    /// <summary>
    /// Turns a unit formula script into display text: "^" raises the digits and signs after it,
    /// "_" lowers them, e.g. "m^2" gives "m²" and "W/(m^2K)" gives "W/(m²K)".
    /// </summary>
    public static class FormulaToUnicode
    {
        private const string Plain = "0123456789+-";
        private const string Superscripts = "⁰¹²³⁴⁵⁶⁷⁸⁹⁺⁻";
        private const string Subscripts = "₀₁₂₃₄₅₆₇₈₉₊₋";

        public static string FormulaScriptToUnicode(string aFormulaScript)
        {
            if (string.IsNullOrEmpty(aFormulaScript))
            {
                return aFormulaScript;
            }

            var result = new StringBuilder(aFormulaScript.Length);
            string script = null;
            foreach (var character in aFormulaScript)
            {
                if (character == '^' || character == '_')
                {
                    script = character == '^' ? Superscripts : Subscripts;
                    continue;
                }

                var index = Plain.IndexOf(character);
                if (script != null && index >= 0)
                {
                    result.Append(script[index]);
                    continue;
                }

                script = null;
                result.Append(character);
            }

            return result.ToString();
        }
    }
}
