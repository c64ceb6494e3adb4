// Stand-in for the AMS.Profile library, which no package registry serves: only the members that
// the export/import library calls.
namespace AMS.Profile {
    /// <summary>
    /// A profile in an XML file: the root holds an element per section, and each section an element
    /// per entry whose text is the value.
    /// </summary>
    public class Xml : Profile {

        public override string GetValue(string section, string entry, string defaultValue) {

            if (!System.IO.File.Exists(Name)) {
                return defaultValue;
            }

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
            doc.Load(Name);

            System.Xml.XmlElement entryNode = doc.DocumentElement[section]?[entry];
            return entryNode == null ? defaultValue : entryNode.InnerText;

        }

        public override void SetValue(string section, string entry, object value) {

            System.Xml.XmlDocument doc = new System.Xml.XmlDocument();

            if (System.IO.File.Exists(Name)) {
                doc.Load(Name);
            }
            else {
                doc.AppendChild(doc.CreateElement("profile"));
            }

            System.Xml.XmlElement sectionNode = doc.DocumentElement[section] ?? (System.Xml.XmlElement)doc.DocumentElement.AppendChild(doc.CreateElement(section));
            System.Xml.XmlElement entryNode = sectionNode[entry] ?? (System.Xml.XmlElement)sectionNode.AppendChild(doc.CreateElement(entry));
            entryNode.InnerText = System.Convert.ToString(value);

            doc.Save(Name);

        }

    } //Xml

} //AMS.Profile
