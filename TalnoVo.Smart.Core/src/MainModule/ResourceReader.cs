/*
 * Loads files embedded as manifest resources, finding each by the end of its resource name so
 * callers can pass just a file name. GetEmbeddedResourceStream does the lookup, and the byte and
 * string readers build on it. GetBuildID and GetVersionID use the string reader to deserialize
 * BuildID.xml and VersionID.xml from the assembly that contains this class.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;

namespace TalnoVo.Smart.Core.MainModule
{
    public static class ResourceReader
    {
        public static Stream GetEmbeddedResourceStream(string resourceFileName, Assembly assembly = null)
        {
            if (assembly == null)
            {
                // With no assembly given, the assembly containing ResourceReader is searched.
                assembly = typeof(ResourceReader).GetTypeInfo().Assembly;
            }

            // The suffix test ignores case under the current culture, so a short suffix such as
            // "ID.xml" would match both BuildID.xml and VersionID.xml and raise the multiple-match
            // exception below.
            var matchingResourceNames = assembly.GetManifestResourceNames()
                .Where(x => x.EndsWith(resourceFileName, StringComparison.CurrentCultureIgnoreCase))
                .ToArray();

            if (!matchingResourceNames.Any())
            {
                throw new Exception($"Resource ending with {resourceFileName} not found.");
            }

            if (matchingResourceNames.Count() > 1)
            {
                throw new Exception($"Multiple resources ending with {resourceFileName} found: {Environment.NewLine}{string.Join(Environment.NewLine, matchingResourceNames)}");
            }
            
            // Exactly one name remains at this point; the caller owns the returned stream and must
            // dispose it.
            return assembly.GetManifestResourceStream(matchingResourceNames.Single());
        }

        public static byte[] GetEmbeddedResourceBytes(string resourceFileName, Assembly assembly = null)
        {
            using (var stream = GetEmbeddedResourceStream(resourceFileName, assembly))
            using (MemoryStream ms = new MemoryStream())
            {
                stream.CopyTo(ms);
                return ms.ToArray();
            }
        }

        public static string GetEmbeddedResourceString(string resourceFileName, Assembly assembly = null)
        {
            // Disposing the StreamReader at the end of the using block also closes the resource
            // stream.
            var stream = GetEmbeddedResourceStream(resourceFileName, assembly);

            using (var sr = new StreamReader(stream))
            {
                return sr.ReadToEnd();
            }
        }

        public static BuildID GetBuildID()
        {
            var serializer = new XmlSerializer(typeof(BuildID));
            using (TextReader reader = new StringReader(GetEmbeddedResourceString("BuildID.xml")))
            {
                return (BuildID)serializer.Deserialize(reader);
            }
        }

        public static VersionID GetVersionID()
        {
            var serializer = new XmlSerializer(typeof(VersionID));
            using (TextReader reader = new StringReader(GetEmbeddedResourceString("VersionID.xml")))
            {
                return (VersionID)serializer.Deserialize(reader);
            }
        }
    }
}
