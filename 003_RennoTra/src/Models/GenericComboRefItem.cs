/*
 * A text/value pair for a combo list.
 */
using System;

namespace RennoTra.Models
{
    public class GenericComboRefItem : IComboRefItem
    {
        public string Text { get; set; }

        public string Value { get; set; }

        public override string ToString()
        {
            // The display falls back to Value when Text is not set, as judged by the Is()
            // extension.
            return Text.Is() ? Text : Value;
        }
    }
}
