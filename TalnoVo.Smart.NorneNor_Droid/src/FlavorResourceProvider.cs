/*
 * Looks up Android string and string-array resources by name in the current package, supplying the
 * flavor resource access for the shared code.
 */
using System.Collections.Generic;
using TalnoVo.Smart.NorneNor.Flavoring;

[assembly: Xamarin.Forms.Dependency(typeof(TalnoVo.Smart.NorneNor_Droid.FlavorResourceProvider))]

namespace TalnoVo.Smart.NorneNor_Droid
{
    public class FlavorResourceProvider : AbstractFlavorResourceProvider
    {
        public override string GetString(string aResourceName)
        {
            var androidContext = ContextProvider.CurrentContext;
            // Passing the "string" type limits the lookup to string resources, so a name that only
            // exists as an array or another kind of resource gives 0.
            var resourceId = androidContext.Resources.GetIdentifier(aResourceName, "string", androidContext.PackageName);

            // GetIdentifier returns 0 for an unknown name, and that becomes an
            // ArgumentOutOfRangeException that carries the name.
            return resourceId == 0
                ? throw new System.ArgumentOutOfRangeException("Resource with name " + aResourceName + " not found")
                : androidContext.GetString(resourceId);
        }

        protected override IReadOnlyCollection<string> GetStringArray(string aResourceName)
        {
            var androidContext = ContextProvider.CurrentContext;
            var resourceId = androidContext.Resources.GetIdentifier(aResourceName, "array", androidContext.PackageName);
            return androidContext.Resources.GetStringArray(resourceId);
        }
    }
}
