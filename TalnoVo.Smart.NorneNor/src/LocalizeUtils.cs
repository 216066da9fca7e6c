/*
 * Keeps two static cultures, one for the app and one for the device, and turns storey-surrounding
 * enum values into localized text. SetDefaultLocale fills both cultures from dependency services.
 * Setting the app culture also sets TextResources.Culture, so resource lookups made later,
 * including those in the enum-name methods, follow it.
 */
using System;
using System.Globalization;
using TalnoVo.Smart.Core.Data;
using TalnoVo.Smart.Lang.Resources;
using Xamarin.Forms;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

namespace TalnoVo.Smart.NorneNor
{
    class LocalizeUtils
    {
        static CultureInfo _currentCultureInfo = null;
        static CultureInfo _currentDeviceCultureInfo = null;

        public static CultureInfo CurrentCultureInfo
        {
            get
            {
                return _currentCultureInfo;
            }
            set
            {
                // The static object.Equals is null-safe, so setting the same culture again, or
                // null over null, does nothing and does not touch TextResources.
                if (Equals(_currentCultureInfo, value))
                    return;

                _currentCultureInfo = value;
                // This points the generated resource class at the new culture, so every later
                // TextResources property read returns text in this language.
                TextResources.Culture = value;
            }
        }

        public static CultureInfo CurrentDeviceCultureInfo
        {
            get
            {
                return _currentDeviceCultureInfo;
            }
            set
            {
                if (Equals(_currentDeviceCultureInfo, value))
                    return;

                _currentDeviceCultureInfo = value;
            }
        }

        public static void SetDefaultLocale()
        {
            // On other platforms nothing is set, and both cultures keep their earlier values,
            // which are null at start-up.
            if (Device.RuntimePlatform == Device.iOS || Device.RuntimePlatform == Device.Android)
            {
                // The app culture comes from the flavor's PacketLang code, not from the device,
                // while the device culture is stored separately and changes no resources.
                CurrentCultureInfo = new CultureInfo(DependencyService.Get<IFlavorResourceProvider>().PacketLang);
                CurrentDeviceCultureInfo = DependencyService.Get<ILocalize>().GetCurrentCultureInfo();
            }
        }

        /// <summary>
        /// Only the two listed values map to text; any other value throws
        /// ArgumentOutOfRangeException naming the argument.
        /// </summary>
        public static string GetSurroundingAboveTypeEnumName(SurroundingAboveType aValue)
        {
            switch (aValue)
            {
                case SurroundingAboveType.Other_storey:
                    return TextResources.StoreySurroundingOtherStorey;

                case SurroundingAboveType.Outside_air:
                    return TextResources.StoreySurroundingOutsideAir;

                default:
                    throw new ArgumentOutOfRangeException("aValue", aValue, null);
            }
        }

        public static string GetSurroundingUnderTypeEnumName(SurroundingUnderType aValue)
        {
            switch (aValue)
            {
                case SurroundingUnderType.Other_storey:
                    return TextResources.StoreySurroundingOtherStorey;

                case SurroundingUnderType.Outside_air:
                    return TextResources.StoreySurroundingOutsideAir;

                // Ground exists only for the surroundings below a storey, which is why this method
                // has one more case than the one above.
                case SurroundingUnderType.Ground:
                    return TextResources.StoreySurroundingGround;

                default:
                    throw new ArgumentOutOfRangeException("aValue", aValue, null);
            }
        }
    }
}
