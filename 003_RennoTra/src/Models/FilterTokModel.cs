/*
 * Defines the token kinds and an immutable token that pairs a kind with optional text; ToString
 * prints the kind alone, or kind(text) when text is set.
 */
namespace RennoTra.Models;


public class FilterTokModel
{
    public enum FilterTokType
    {
        Leaf,
        And,
        Or,
        LParen,
        RParen,

        /// <summary>
        /// These aliases share the values of LParen and RParen, so either name compares equal to
        /// the other.
        /// </summary>
        LeftParen = LParen,
        RightParen = RParen,
    }


    public readonly struct FilterTok
    {
        public FilterTokType Type { get; }
        public string Text { get; }
        public FilterTok(FilterTokType type, string text = null) { Type = type; Text = text; }
        public override string ToString() =>
            Text is null ? Type.ToString() : $"{Type}({Text})";
    }
}
