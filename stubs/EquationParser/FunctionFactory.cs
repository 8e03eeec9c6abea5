// Stand-in for the maker's EquationParser library: recognises the function names of a quantitation equation.
using System;

namespace EquationParser
{
    public interface IEquationFunction
    {
    }

    public class FunctionFactory
    {
        // Longest first, so "Area(" is not read as "A" followed by "rea(".
        private static readonly string[] FunctionNames = { "Area", "sqrt", "log", "exp", "abs", "ln", "A" };

        /// <summary>
        /// If text starts with a known function name followed by '(', sets function and the number of
        /// letters of the name; otherwise leaves both unchanged.
        /// </summary>
        public void GetMatchingFunction(string text, ref IEquationFunction function, ref int letters)
        {
            foreach (var name in FunctionNames)
            {
                if (text.StartsWith(name + "(", StringComparison.Ordinal))
                {
                    function = new EquationFunction();
                    letters = name.Length;
                    return;
                }
            }
        }

        private class EquationFunction : IEquationFunction
        {
        }
    }
}
