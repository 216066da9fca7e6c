using System.Globalization;
using System.Threading;
using TalnoVo.Smart.NorneNorBase.DependencyServices;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.Localize))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class Localize: ILocalize
    {
        public void SetLocale(CultureInfo ci)
        {
            Thread.CurrentThread.CurrentCulture = ci;
            Thread.CurrentThread.CurrentUICulture = ci;
        }

        /// <summary>
        /// The English fallback happens only after both the full locale and its language part fail.
        /// </summary>
        public CultureInfo GetCurrentCultureInfo()
        {
            // Java locales use underscores (en_GB) while .NET expects hyphens (en-GB).
            var netLanguage = AndroidToDotnetLanguage(Java.Util.Locale.Default.ToString().Replace("_", "-"));
            CultureInfo ci = null;
            try
            {

                ci = new CultureInfo(netLanguage);
            }
            catch (CultureNotFoundException)
            {
                // Android locale not valid .NET culture (eg. "en-ES" : English in Spain)
                // fallback to first characters, in this case "en"
                try
                {
                    ci = new CultureInfo(ToDotnetFallbackLanguage(new PlatformCulture(netLanguage)));
                }
                catch (CultureNotFoundException)
                {
                    // Android language not valid .NET culture, falling back to English
                    ci = new CultureInfo("en");
                }
            }

            return ci;
        }

        /// <summary>
        /// Maps Android locale tags that .NET rejects or names differently; "in" is the older Java
        /// code for Indonesian.
        /// </summary>
        static string AndroidToDotnetLanguage(string androidLanguage)
        {
            var netLanguage = androidLanguage;
            switch (androidLanguage)
            {
                case "ms-BN":
                case "ms-MY":
                case "ms-SG":
                    netLanguage = "ms";
                    break;
                case "in-ID":
                    netLanguage = "id-ID";
                    break;
                case "gsw-CH":
                    netLanguage = "de-CH";                      // "should" be "gsw-CH", but will fail .NET culture
                    break;                                      //  http://msdn.microsoft.com/en-us/library/ee825488(v=cs.20).aspx

                // add more application-specific cases here (if required)
                // ONLY use cultures that have been tested and known to work
            }
            return netLanguage;
        }

        /// <summary>
        /// Receives only the language part, so "gsw" must map to a full culture here too.
        /// </summary>
        static string ToDotnetFallbackLanguage(PlatformCulture platCulture)
        {
            var netLanguage = platCulture.LanguageCode; // use the first part of the identifier (two chars, usually);
            switch (platCulture.LanguageCode)
            {
                case "gsw":
                    netLanguage = "de-CH"; // equivalent to German (Switzerland) for this app
                    break;
                // add more application-specific cases here (if required)
                // ONLY use cultures that have been tested and known to work
            }
            return netLanguage;
        }
    }
}
