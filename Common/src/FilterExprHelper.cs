/*
 * Parses filter text such as "a Equal 1 or (b Greater 5 and c IsNull)" into a tree of FilterLeaf,
 * FilterAnd and FilterOr nodes. TokenizeFilter cuts the text into leaf, and/or and parenthesis
 * tokens. ParseFilterExpression reorders them into postfix with a shunting-yard pass and folds the
 * postfix into a tree, flattening chains of the same operator into one node. Each leaf is checked
 * and turned into a FilterItem by ParseLeafToFilterItem. Backslash escapes let a leaf hold
 * parentheses or a literal and/or, and GetFieldNames walks a finished tree.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using RennoTra.Models;
using FilterTok = RennoTra.Models.FilterTokModel.FilterTok;
using FilterTokType = RennoTra.Models.FilterTokModel.FilterTokType;

namespace Common
{
    public static class FilterExprHelper
    {
        /// <summary>
        /// Names of every FilterConditions member, used to spot a second condition word inside one
        /// leaf's value.
        /// </summary>
        private static readonly HashSet<string> ConditionKeywords = System.Enum
            .GetNames(typeof(FilterConditions))
            .ToHashSetInvariant();


        /// <summary>
        /// Токенизация строки фильтра: ключевые слова and/or, скобки и блоки условий.
        /// Экранирование пробелов и and/or в leaf-блоках — \ (обратный слэш), например "name Equal Name\ is\ 1 and name Equal Name\ is\ 2".
        /// </summary>
        public static List<FilterTok> TokenizeFilter(string input)
        {
            var tokens = new List<FilterTok>();
            var sb = new StringBuilder();

            // Splits the pending text on spaces and tabs, so runs of whitespace collapse to one
            // space. Each unescaped and/or word closes the current leaf and emits an operator
            // token. For example, "a Equal 1 and b Equal 2" yields Leaf "a Equal 1", And, Leaf "b
            // Equal 2".
            void FlushLeafWords()
            {
                var part = sb.ToString().Trim();
                sb.Clear();
                if (part.Length == 0)
                    return;

                var words = part.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                var leafSb = new StringBuilder();
                foreach (var w in words)
                {
                    // A word keeps its leading backslash only when TryConsumeEscapedLogicalWord
                    // put it there, as in "\and". Dropping it here makes the word literal leaf
                    // text. A lone "\" is left as is because of the length check.
                    bool wasEscaped = w.Length > 1 && w[0] == '\\';
                    string tokenWord = wasEscaped ? w.Substring(1) : w;
                    if (!wasEscaped && tokenWord.EqualsInvariant("and"))
                    {
                        FlushLeafToken(leafSb);
                        tokens.Add(new FilterTok(FilterTokType.And, null));
                    }
                    else if (!wasEscaped && tokenWord.EqualsInvariant("or"))
                    {
                        FlushLeafToken(leafSb);
                        tokens.Add(new FilterTok(FilterTokType.Or, null));
                    }
                    else
                    {
                        if (leafSb.Length > 0)
                            leafSb.Append(' ');
                        leafSb.Append(tokenWord);
                    }
                }

                FlushLeafToken(leafSb);
            }

            // Whitespace-only leaves are dropped, so back-to-back operators add no empty leaf.
            void FlushLeafToken(StringBuilder leafSb)
            {
                var t = leafSb.ToString().Trim();
                leafSb.Clear();
                if (t.Length > 0)
                    tokens.Add(new FilterTok(FilterTokType.Leaf, t));
            }

            for (int i = 0; i < input.Length; i++)
            {
                char c = input[i];
                if (c == '\\')
                {
                    // An escaped and/or is kept with its backslash so FlushLeafWords can tell it
                    // from the operator. Any other escaped character is copied without the
                    // backslash, so "\(" stays text rather than opening a group.
                    if (TryConsumeEscapedLogicalWord(input, ref i, sb))
                        continue;
                    if (i + 1 < input.Length)
                    {
                        sb.Append(input[i + 1]);
                        i++;
                    }
                    else
                        sb.Append('\\');
                    continue;
                }

                // A line break ends the current leaf without adding an operator. Two leaves on
                // separate lines with no and/or between them later fail the single-result check in
                // ParseFilterExpression.
                if (c == '\r' || c == '\n')
                {
                    FlushLeafWords();
                    continue;
                }

                if (c == '(')
                {
                    // Pending text is flushed first, so anything before the parenthesis becomes
                    // its own tokens.
                    FlushLeafWords();
                    tokens.Add(new FilterTok(FilterTokType.LeftParen, null));
                    continue;
                }

                if (c == ')')
                {
                    FlushLeafWords();
                    tokens.Add(new FilterTok(FilterTokType.RightParen, null));
                    continue;
                }

                sb.Append(c);
            }

            FlushLeafWords();
            return tokens;
        }


        /// <summary>
        /// "and" binds tighter than "or". Parentheses rank 0, so they never pop an operator off the
        /// stack.
        /// </summary>
        private static int Prec(FilterTokType t)
        {
            switch (t)
            {
                case FilterTokType.And: return 2;
                case FilterTokType.Or: return 1;
                default: return 0;
            }
        }

        private static bool IsOp(FilterTokType t) => t == FilterTokType.And || t == FilterTokType.Or;

        /// <summary>
        /// Returns true whenever ParseFilterExpression returns; malformed input surfaces as its
        /// ArgumentException, not as false.
        /// </summary>
        public static bool TryParseFilterExpr(string val, out object result)
        {
            result = ParseFilterExpression(val);
            return true;
        }

        public static FilterExpr ParseFilterExpression(string input)
        {
            // Example: "a Equal 1 or b Equal 2 and c Equal 3" gives postfix L1 L2 L3 And Or, which
            // folds to Or(L1, And(L2, L3)).
            var tokens = TokenizeFilter(input);
            var outputQueue = new List<FilterTok>();
            var opStack = new Stack<FilterTok>();

            foreach (var tok in tokens)
            {
                if (tok.Type == FilterTokType.Leaf)
                    outputQueue.Add(tok);
                else if (tok.Type == FilterTokType.LeftParen)
                    opStack.Push(tok);
                else if (tok.Type == FilterTokType.RightParen)
                {
                    while (opStack.Count > 0 && opStack.Peek().Type != FilterTokType.LeftParen)
                        outputQueue.Add(opStack.Pop());
                    // A right parenthesis with no open one before it empties the stack and lands
                    // here.
                    if (opStack.Count == 0 || opStack.Peek().Type != FilterTokType.LeftParen)
                        throw new ArgumentException("Некорректные скобки в фильтре.");
                    opStack.Pop();
                }
                else if (IsOp(tok.Type))
                {
                    // Using >= pops operators of equal rank, so chains are left-associative: "x or
                    // y or z" becomes (x or y) or z before flattening.
                    while (opStack.Count > 0 && IsOp(opStack.Peek().Type) && Prec(opStack.Peek().Type) >= Prec(tok.Type))
                        outputQueue.Add(opStack.Pop());
                    opStack.Push(tok);
                }
                else
                    throw new ArgumentException($"Неизвестный токен: {tok.Type}");
            }

            while (opStack.Count > 0)
            {
                var op = opStack.Pop();
                // A left parenthesis still on the stack means it was never closed.
                if (op.Type == FilterTokType.LeftParen || op.Type == FilterTokType.RightParen)
                    throw new ArgumentException("Некорректные скобки в фильтре.");
                outputQueue.Add(op);
            }

            var evalStack = new Stack<FilterExpr>();
            foreach (var tok in outputQueue)
            {
                if (tok.Type == FilterTokType.Leaf)
                {
                    var leaf = ParseLeafToFilterItem(tok.Text);
                    evalStack.Push(new FilterLeaf(leaf));
                }
                else if (IsOp(tok.Type))
                {
                    if (evalStack.Count < 2)
                        throw new ArgumentException("Некорректное выражение фильтра (не хватает операндов).");
                    // The right operand is popped first, so left and right keep their order from
                    // the text.
                    var right = evalStack.Pop();
                    var left = evalStack.Pop();
                    evalStack.Push(tok.Type == FilterTokType.And ? MergeAnd(left, right) : MergeOr(left, right));
                }
            }

            // Empty input (no tokens) or leaves with no operator between them leave a count other
            // than one.
            if (evalStack.Count != 1)
                throw new ArgumentException("Некорректное выражение фильтра.");
            return evalStack.Pop();
        }

        /// <summary>
        /// Operands that are already AND nodes are spliced in, so "a and (b and c)" becomes one
        /// FilterAnd with three terms. Parentheses create no node of their own. An OR operand stays
        /// as a single term.
        /// </summary>
        private static FilterExpr MergeAnd(FilterExpr a, FilterExpr b)
        {
            var terms = new List<FilterExpr>();
            if (a is FilterAnd aa)
                terms.AddRange(aa.Terms);
            else
                terms.Add(a);
            if (b is FilterAnd ab)
                terms.AddRange(ab.Terms);
            else
                terms.Add(b);
            return new FilterAnd(terms);
        }

        private static FilterExpr MergeOr(FilterExpr a, FilterExpr b)
        {
            var terms = new List<FilterExpr>();
            if (a is FilterOr oa)
                terms.AddRange(oa.Terms);
            else
                terms.Add(a);
            if (b is FilterOr ob)
                terms.AddRange(ob.Terms);
            else
                terms.Add(b);
            return new FilterOr(terms);
        }

        private static FilterItem ParseLeafToFilterItem(string item)
        {
            // The first word is the field name, the second the condition, and the rest rejoined by
            // single spaces is the value. "price Less 10" gives field "price", condition Less and
            // value "10".
            var itemTrim = item.Trim().Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            var errorHeader = $"Блок фильтра \"{item.Trim()}\" некорректный.";
            if (itemTrim.Length < 2)
                throw new ArgumentException(
                    $"{errorHeader} Блок должен состоять как минимум из наименования поля и условия, разделенных пробелом");

            var fieldName = itemTrim[0];
            var condition = BaseParamsParser.Parse(itemTrim[1], FilterConditions.Equal);
            var val = itemTrim.Skip(2).Join(" ");

            if (condition == FilterConditions.NotNull || condition == FilterConditions.IsNull)
            {
                // Any non-null remainder after the condition is rejected for IsNull/NotNull.
                if (val != null)
                    throw new ArgumentException(
                        $"{errorHeader} Блок с условием IsNull или NotNull должен состоять из 2х частей");
            }

            if (condition == FilterConditions.Less || condition == FilterConditions.Greater ||
                condition == FilterConditions.LessEqual || condition == FilterConditions.GreaterEqual)
            {
                // Comparison values must read either as a decimal or as a date parsed with
                // DateTimeStyles.RoundtripKind.
                if (!BaseTypesParser.TryParseDecimal(val, out _) &&
                    !BaseTypesParser.TryParseDate(val, out _, DateTimeStyles.RoundtripKind, null))
                    throw new ArgumentException(
                        $"{errorHeader} В блоке с условием Less/Greater/LessEqual/GreaterEqual в третьей части должно быть число или дата");
            }

            if (val != null)
            {
                // Catches two conditions run together without an operator. In "a Equal 1 b Equal
                // 2" the value "1 b Equal 2" contains the word "Equal".
                var containsConditionPattern = val.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries)
                    .Any(word => ConditionKeywords.Contains(word));
                if (containsConditionPattern)
                    throw new ArgumentException(
                        $"{errorHeader} Похоже, что вы объединили два условия в одном блоке. Между блоками используйте 'and'/'or' и/или скобки.");
            }

            return new FilterItem { FieldName = fieldName, Condition = condition, Value = val };
        }

        /// <summary>Уникальные имена полей из всех листьев дерева фильтра.</summary>
        public static HashSet<string> GetFieldNames(this FilterExpr expr)
        {
            // Recurses through AND and OR terms into the leaves. Any other node type throws
            // NotSupportedException carrying its type name.
            void Collect(FilterExpr e, HashSet<string> acc)
            {
                switch (e)
                {
                    case FilterLeaf l:
                        acc.Add(l.Item.FieldName);
                        break;
                    case FilterAnd a:
                        foreach (var t in a.Terms)
                            Collect(t, acc);
                        break;
                    case FilterOr o:
                        foreach (var t in o.Terms)
                            Collect(t, acc);
                        break;
                    default:
                        throw new NotSupportedException(e.GetType().Name);
                }
            }

            // The set compares names ignoring case, so "Name" and "name" count once.
            var result = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            Collect(expr, result);
            return result;
        }

        /// <summary>
        /// Characters that may follow an escaped and/or for it to count as a whole word. They are
        /// the same characters that end a word in the tokenizer.
        /// </summary>
        private static HashSet<char> DevideSymbols = new char[] { ' ', '\t', '\n', '\r', '(', ')' }.ToHashSet();
        /// <summary>
        /// On entry idx points at the backslash. It is advanced to the last letter of the word so
        /// that the caller's i++ lands just past it. For "\or x" at idx 0, idx becomes 2 and the
        /// loop continues at 3. The word is always written lowercase, so "\AND" becomes "\and".
        /// </summary>
        internal static bool TryConsumeEscapedLogicalWord(string s, ref int idx, StringBuilder acc)
        {
            if (IsEscapedWord(s, idx + 1, "and"))
            {
                acc.Append("\\and");
                idx += 3;
                return true;
            }
            if (IsEscapedWord(s, idx + 1, "or"))
            {
                acc.Append("\\or");
                idx += 2;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The word argument must be lowercase, since only the input side is lowered. A match must
        /// end the string or be followed by a separator, so "\android" is not taken as an escaped
        /// "and".
        /// </summary>
        internal static bool IsEscapedWord(string s, int start, string word)
        {
            if (start + word.Length > s.Length)
                return false;
            for (int k = 0; k < word.Length; k++)
            {
                if (char.ToLowerInvariant(s[start + k]) != word[k])
                    return false;
            }
            int end = start + word.Length;
            if (end >= s.Length)
                return true;
            char after = s[end];
            return DevideSymbols.Contains(after);
        }
    }
}
