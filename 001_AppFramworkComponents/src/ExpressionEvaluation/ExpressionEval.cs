using System;
using System.Data;
using System.Globalization;

namespace ExpressionEvaluation
{
    /// <summary>Arguments of a function the evaluator does not know itself.</summary>
    public class AdditionalFunctionEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Evaluates the expressions of the visual scripts: numbers, strings in quotes, + - * / %,
    /// comparisons (&lt; &lt;= &gt; &gt;= == !=), &amp;&amp; || ! and parentheses. Comparisons give a bool,
    /// arithmetic a double.
    /// </summary>
    public class ExpressionEval : IExpression
    {
        static ExpressionEval s_Instance;
        readonly DataTable m_Table = new DataTable { Locale = CultureInfo.InvariantCulture };

        public static ExpressionEval GetInstance()
        {
            if (s_Instance == null)
                s_Instance = new ExpressionEval();
            return s_Instance;
        }

        public string Expression { get; set; }

        public object Evaluate()
        {
            // The data-table expression language spells the C operators in words.
            string expr = (Expression ?? string.Empty)
                .Replace("&&", " AND ").Replace("||", " OR ")
                .Replace("==", "=").Replace("!=", "<>").Replace("\"", "'");
            expr = System.Text.RegularExpressions.Regex.Replace(expr, @"!(?!=)", " NOT ");
            object result = m_Table.Compute(expr, string.Empty);
            if (result is bool || result is string)
                return result;
            return Convert.ToDouble(result, CultureInfo.InvariantCulture);
        }
    }
}
