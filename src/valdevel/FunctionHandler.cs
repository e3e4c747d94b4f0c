namespace SelveZa.valdevel
{
    /// <summary>
    /// Resolves a variable of an Eval expression: {name.paramName}, e.g. {d.Amount} gives
    /// name "d" and paramName "Amount".
    /// </summary>
    public delegate object FunctionHandler(string name, string paramName);
}
