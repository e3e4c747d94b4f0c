/*
 * Carries the FunctionHandler that Eval.Run calls for each placeholder.
 */
namespace SelveZa.valdevel
{
    public class EvalHandler
    {
        public FunctionHandler Handler;
    }
}
