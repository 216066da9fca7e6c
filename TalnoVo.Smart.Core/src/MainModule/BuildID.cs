/*
 * Holds build identification read from an XML document whose root element is PROGRAM_VERSION, with
 * each property bound to a child element by XmlSerializer. ToString prints every property on its
 * own line for display.
 */
using System.Linq;
using System.Reflection;
using System.Xml.Serialization;
using System;

namespace TalnoVo.Smart.Core.MainModule
{
    [XmlRoot("PROGRAM_VERSION")]
    public class BuildID
    {
        [XmlElement("RELEASE")]
        public string Release { get; set; }

        [XmlElement("BUILD")]
        public string Build { get; set; }

        [XmlElement("DATE")]
        public string Date { get; set; }

        [XmlElement("SVN_REV")]
        public string SvnRev { get; set; }

        [XmlElement("TAG")]
        public string Tag { get; set; }

        [XmlElement("BUILD_COMMENT")]
        public string BuildComment { get; set; }

        public override string ToString()
        {
            var ti = GetType().GetTypeInfo();
            return String.Join(Environment.NewLine, ti.DeclaredProperties.Select(PropertyInfoToString));
        }

        private string PropertyInfoToString(PropertyInfo pi)
        {
            // The label is the property's XmlElement name when it has one and the property name
            // otherwise, e.g. "SVN_REV: value"; a null value leaves nothing after the colon.
            return $"{pi.GetCustomAttributes(true).OfType<XmlElementAttribute>().Select(a => a.ElementName).FirstOrDefault() ?? pi.Name}: {pi.GetValue(this)}";
        }
    }
}
