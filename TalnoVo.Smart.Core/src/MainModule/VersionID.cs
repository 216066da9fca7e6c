/*
 * Holds version and publication data read from an XML document whose root element is
 * PROGRAM_VERSION, the same root name BuildID uses, with each property bound to a child element by
 * XmlSerializer. ToString prints every property as "ELEMENT: value", one per line.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System;

namespace TalnoVo.Smart.Core.MainModule
{
    [XmlRoot("PROGRAM_VERSION")]
    public class VersionID
    {
        [XmlElement("VERSION")]
        public string Version{ get; set; }

        [XmlElement("SUBVERSION")]
        public string Subversion { get; set; }

        [XmlElement("COPYRIGHT_YEAR_START")]
        public string CopyrightYearStart { get; set; }

        [XmlElement("COPYRIGHT_YEAR_END")]
        public string CopyrightYearEnd { get; set; }

        [XmlElement("PUBLICATION_RELEASE")]
        public string PublicationRelease { get; set; }

        [XmlElement("PUBLICATION_BUILD_ID")]
        public string PublicationBuildID { get; set; }

        public override string ToString()
        {
            // DeclaredProperties lists only properties declared on this class, not inherited ones.
            var ti = GetType().GetTypeInfo();
            return String.Join(Environment.NewLine, ti.DeclaredProperties.Select(PropertyInfoToString));
        }

        private string PropertyInfoToString(PropertyInfo pi)
        {
            // The XmlElement name is used as the label, and the property name when there is none;
            // a null value leaves nothing after the colon.
            return $"{pi.GetCustomAttributes(true).OfType<XmlElementAttribute>().Select(a => a.ElementName).FirstOrDefault() ?? pi.Name}: {pi.GetValue(this)}";
        }
    }
}
