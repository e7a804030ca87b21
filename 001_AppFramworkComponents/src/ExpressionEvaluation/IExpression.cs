/*
 * Defines settable expression text evaluated to an untyped object, plus the
 * AdditionalFunctionEventHandler delegate type.
 */
namespace ExpressionEvaluation
{
    public delegate void AdditionalFunctionEventHandler(object sender, AdditionalFunctionEventArgs e);

    public interface IExpression
    {
        string Expression { get; set; }

        object Evaluate();
    }
}
