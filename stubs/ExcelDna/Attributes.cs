// Stand-in for Excel-DNA's export attributes (ExcelFunction, ExcelArgument, ExcelCommand).
using System;

namespace ExcelDna.Integration
{
    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelFunctionAttribute : Attribute
    {
        public string Name;
        public string Description;
        public string Category;
        public string HelpTopic;
        public bool IsVolatile;
        public bool IsHidden;
        public bool IsExceptionSafe;
        public bool IsMacroType;
        public bool IsThreadSafe;
        public bool IsClusterSafe;
        public bool ExplicitRegistration;

        public ExcelFunctionAttribute() { }
        public ExcelFunctionAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Parameter | AttributeTargets.ReturnValue)]
    public class ExcelArgumentAttribute : Attribute
    {
        public string Name;
        public string Description;
        public bool AllowReference;

        public ExcelArgumentAttribute() { }
        public ExcelArgumentAttribute(string description) { Description = description; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ExcelCommandAttribute : Attribute
    {
        public string Name;
        public string Description;
        public string HelpTopic;
        public string MenuName;
        public string MenuText;
        public string ShortCut;
        public bool IsHidden;
        public bool IsExceptionSafe;
        public bool ExplicitRegistration;

        public ExcelCommandAttribute() { }
        public ExcelCommandAttribute(string description) { Description = description; }
    }
}
