// Stand-in for the native MDF4 library (MDF4Lib): comments, plain or XML (&lt;TX&gt; text,
// &lt;common_properties&gt; with fields &lt;e&gt; and nodes &lt;tree&gt;), their fields and nodes.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security;
using System.Xml.Linq;

namespace MDF4Lib
{
    [Serializable]
    public class CommentModel
    {
        private static readonly string[] RootNames = { "MDcomment", "HDcomment", "CGcomment", "CNcomment", "EVcomment", "ATcomment", "SIcomment", "CCcomment", "DGcomment", "FHcomment" };

        public string Text;
        public bool IsXml;
        public int ParentType;
        public string PlainTextGiven;
        public List<Field> Fields = new List<Field>();

        internal static CommentModel Create<E>(string text, bool isXml, ref E errorCode) where E : struct =>
            Create(text, isXml, ref errorCode, 0, null, null, 0);

        /// <summary>
        /// The fields of an XML comment are read from it; given fields are merged in.
        /// </summary>
        internal static CommentModel Create<E>(string text, bool isXml, ref E errorCode, int parentType, Field[] fields, string plainText, int mergeFlags) where E : struct
        {
            var comment = new CommentModel { Text = text, IsXml = isXml, ParentType = parentType, PlainTextGiven = plainText };
            XElement root = comment.Parse();
            if (root != null)
            {
                comment.Fields = ReadFields(root.Element("common_properties"), null);
            }
            comment.Merge(fields ?? new Field[0], mergeFlags != 0);
            return comment;
        }

        /// <summary>
        /// The XML root, or null for plain text or malformed XML.
        /// </summary>
        internal XElement Parse()
        {
            try
            {
                return IsXml && Text != null ? XElement.Parse(Text) : null;
            }
            catch (System.Xml.XmlException)
            {
                return null;
            }
        }

        internal bool IsMalformed => IsXml && Text != null && Parse() == null;

        private static List<Field> ReadFields(XElement properties, NodeModel parent)
        {
            var fields = new List<Field>();
            if (properties == null)
            {
                return fields;
            }
            foreach (XElement e in properties.Elements())
            {
                if (e.Name == "e")
                {
                    fields.Add(new Field { Name = (string)e.Attribute("name"), Values = new[] { e.Value }, Unit = (string)e.Attribute("unit"), Description = (string)e.Attribute("desc"), Language = (string)e.Attribute("lang"), ReadOnly = (string)e.Attribute("ro") == "true", Parent = parent });
                }
                else if (e.Name == "list")
                {
                    fields.Add(new Field { Name = (string)e.Attribute("name"), Values = e.Elements("li").Select(li => li.Value).ToArray(), FieldType = 1, Parent = parent });
                }
                else if (e.Name == "tree")
                {
                    var node = new NodeModel { Name = (string)e.Attribute("name"), Description = (string)e.Attribute("desc"), Language = (string)e.Attribute("lang"), Parent = parent };
                    node.Fields = ReadFields(e, node);
                    fields.AddRange(node.Fields);
                }
            }
            return fields;
        }

        internal void Merge(IEnumerable<Field> given, bool replace)
        {
            foreach (Field field in given)
            {
                int index = Fields.FindIndex(f => f.Name == field.Name);
                if (index < 0)
                {
                    Fields.Add(field);
                }
                else if (replace)
                {
                    Fields[index] = field;
                }
            }
        }

        internal string PlainText => PlainTextGiven ?? (IsXml ? (string)Parse()?.Element("TX") ?? PlainOf(Text) : Text);

        internal string Xml
        {
            get
            {
                if (IsXml)
                {
                    return Text;
                }
                var root = new XElement(RootNames[Math.Max(0, Math.Min(ParentType, RootNames.Length - 1))], new XElement("TX", Text ?? ""));
                if (Fields.Count > 0)
                {
                    root.Add(new XElement("common_properties", Fields.Select(f => f.FieldType == 1
                        ? new XElement("list", new XAttribute("name", f.Name), (f.Values ?? new string[0]).Select(v => new XElement("li", v)))
                        : new XElement("e", new XAttribute("name", f.Name), f.Value ?? ""))));
                }
                return root.ToString(SaveOptions.DisableFormatting);
            }
        }

        internal static string PlainOf(string xml)
        {
            try
            {
                return XElement.Parse(xml).Value;
            }
            catch (System.Xml.XmlException)
            {
                return xml;
            }
        }
    }

    /// <summary>
    /// A comment field: a name with one value or a list of values.
    /// </summary>
    [Serializable]
    public class Field
    {
        public string Name;
        public string[] Values;
        public string Unit, Description, Language;
        public int DataType, FieldType;
        public bool ReadOnly;
        internal CreatorInfoModel Creator;
        internal NodeModel Parent;

        internal string Value => Values != null && Values.Length > 0 ? Values[0] : null;
    }

    [Serializable]
    public class FieldSetModel
    {
        public List<Field> Fields;

        public FieldSetModel(List<Field> fields)
        {
            Fields = fields;
        }
    }

    /// <summary>
    /// A &lt;tree&gt; of an XML comment: a named group of fields, inside its parent node.
    /// </summary>
    [Serializable]
    public class NodeModel
    {
        public string Name, Description, Language;
        public NodeModel Parent;
        public List<Field> Fields = new List<Field>();
        internal CreatorInfoModel Creator;
    }
}
