namespace Common
{
    using System;

    /// <summary>
    /// Applies only to properties, and AllowMultiple defaults to false, so each property carries at
    /// most one formula.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class ExcelColumnFormulaAttribute : Attribute
    {
        public ExcelColumnFormulaAttribute(string formula)
        {
            // The formula is kept as given, because null or empty text is not rejected here.
            this.Formula = formula;
        }

        public string Formula { get; }
    }
}
