// Stand-in for the syntax-editor component's language parser and scheme (namespace
// QWhale.Syntax.Schemes), written for this project with the members Ixnovel calls: the parser keeps
// its language and its scheme, an XML document read from a string or a file. It colours nothing.
using System.IO;
using System.Xml;

namespace QWhale.Syntax.Schemes
{
    public enum Languages
    {
        Cobol
    }

    public class Scheme
    {
        internal XmlDocument Document { get; private set; }

        public void LoadFile(string fileName)
        {
            Load(File.ReadAllText(fileName));
        }

        internal void Load(string xml)
        {
            var document = new XmlDocument();
            document.LoadXml(xml);
            Document = document;
        }
    }

    public class LanguageParser
    {
        public int DefaultState { get; set; }

        public Languages Language { get; set; }

        public Scheme Scheme { get; } = new Scheme();

        public string XmlScheme
        {
            get { return Scheme.Document?.OuterXml; }
            set { Scheme.Load(value); }
        }
    }
}
