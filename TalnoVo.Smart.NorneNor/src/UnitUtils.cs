/*
 * Turns a UnitID into a display caption from the localized resources. The static constructor
 * registers GetUnitCaption as the caption callback for ExpressionViewModel.
 */
using System;
using TalnoVo.Controls;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Lang.Resources;
using TalnoVo.Formula;

namespace TalnoVo.Smart.NorneNor
{
    public static class UnitUtils
    {
        /// <summary>
        /// This runs only the first time UnitUtils is touched, so the callback is not in place
        /// until some code uses this class.
        /// </summary>
        static UnitUtils()
        {
            ExpressionViewModel.GetUnitCaption = GetUnitCaption;
        }

        public static string GetUnitCaption(UnitID aUnitID)
        {
            // The resource key is "_rss" followed by the enum member name; for an int with no
            // named member, ToString gives the digits. A missing key gives an empty string, not an
            // exception.
            string result = TextResources.ResourceManager.GetString("_rss" + aUnitID.ToString());
            if (result == null)
            {
                return String.Empty;
            }
            return FormulaToUnicode.FormulaScriptToUnicode(result);
        }

        public static string GetUnitCaption(int aUnitID)
        {
            return GetUnitCaption((UnitID)aUnitID);
        }
    }
}
