/*
 * Converts an infix rule made of single-letter operands, "&", "|", "!" and parentheses into
 * postfix order using an operator stack. Whitespace is dropped, letters go straight to the output,
 * and each operator first pops any stacked operators that bind at least as tightly.
 */
using System.Collections.Generic;
using System.Linq;

namespace SollaLor.Helper
{
    public static class RuleExpressionUtils
    {
        private static readonly IEnumerable<char> LeftAssociativeOperators = new List<char> { '&', '|' };
        public static string InfixToPostfix(string expr)
        {
            var splittedExpression = expr.ToCharArray().Where(c => !char.IsWhiteSpace(c)).ToArray();

            var stack = new System.Collections.Generic.Stack<char>();
            var result = "";
            for (var i = 0; i < splittedExpression.Length; ++i)
            {
                var ch = splittedExpression[i];

                if (char.IsLetter(ch))
                {
                    result += ch.ToString();
                    continue;
                }

                if (ch == '(')
                {
                    stack.Push(ch);
                    continue;
                }

                // Operators are popped up to the matching "(", which is discarded. An unmatched
                // ")" empties the stack, and Pop then throws InvalidOperationException.
                if (ch == ')')
                {
                    var stackTopLocal = stack.Pop();
                    while (stackTopLocal != '(')
                    {
                        result += stackTopLocal.ToString();
                        stackTopLocal = stack.Pop();
                    }

                    continue;
                }

                // "&" and "|" have the same precedence and are left-associative, so "a&b|c" gives
                // "ab&c|". "!" is not left-associative, so "!!a" gives "a!!".
                while (stack.Any()
                       && (Precedence(stack.Peek()) > Precedence(ch)
                            || (LeftAssociativeOperators.Contains(ch)
                                && Precedence(stack.Peek()) == Precedence(ch))))
                {
                    result += stack.Pop().ToString();
                }
                stack.Push(ch);
            }

            // For example, "a&(b|c)" gives "abc|&".
            while (stack.Any())
            {
                result += stack.Pop().ToString();
            }

            return result;
        }

        /// <summary>
        /// "(" ranks lowest so that no operator pops it. Any character that is not listed, such as
        /// a digit, ranks above "!".
        /// </summary>
        private static int Precedence(char x)
        {
            if (x == '(') return 1;
            if (x == '&' || x == '|') return 2;
            if (x == '!') return 3;
            return 4;
        }
    }
}
