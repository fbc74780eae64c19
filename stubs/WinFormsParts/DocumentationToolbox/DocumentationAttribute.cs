// Stand-in for DocumentationToolbox's attributes: the help texts a command class carries for the
// generated documentation.
using System;

namespace DocumentationToolbox.Attributes
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, Inherited = false)]
    public class DocumentationAttribute : Attribute
    {
        public string NameText { get; set; }
        public string DescriptionText { get; set; }
        public string AdditionalText { get; set; }
        public string AddParamsText { get; set; }
        public string ExampleText { get; set; }
        public string RemarkText { get; set; }
        public string CommandNameSynonyms { get; set; }
    }
}
