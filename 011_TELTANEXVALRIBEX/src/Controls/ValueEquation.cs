using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TELTANEX.VALRIBEX.Controls
{
    /// <summary>
    /// A meter's value equation made ready to run: a function of the parameter values P, called
    /// as _method.Invoke(_inst, new object[] { double[] }). Written as Fn(P) with Fn one of Avg,
    /// Max, Min, MaxAbsValue, Sum.
    /// </summary>
    public class ValueEquationAssem
    {
        private static readonly Dictionary<string, Func<double[], double>> Functions =
            new Dictionary<string, Func<double[], double>>(StringComparer.OrdinalIgnoreCase)
            {
                { "Avg", p => p.Length == 0 ? 0 : p.Average() },
                { "Max", p => p.Length == 0 ? 0 : p.Max() },
                { "Min", p => p.Length == 0 ? 0 : p.Min() },
                { "MaxAbsValue", p => p.Length == 0 ? 0 : p.Max(v => Math.Abs(v)) },
                { "Sum", p => p.Sum() },
            };

        private readonly Func<double[], double> _function;
        public readonly MethodInfo _method;
        public readonly object _inst;

        public ValueEquationAssem(string equation)
        {
            string text = (equation ?? "").Replace(" ", "");
            int open = text.IndexOf('(');
            if (open <= 0 || !text.EndsWith("(P)", StringComparison.OrdinalIgnoreCase) || open != text.Length - 3
                || !Functions.TryGetValue(text.Substring(0, open), out _function))
            {
                throw new ArgumentException("Unknown value equation: " + equation);
            }
            _inst = this;
            _method = typeof(ValueEquationAssem).GetMethod("Evaluate");
        }

        public double Evaluate(double[] P)
        {
            return _function(P);
        }
    }

    /// <summary>Value equations by their text, each made once and shared by every meter that uses it.</summary>
    public class ValueEquationCache
    {
        private static readonly ValueEquationCache _instance = new ValueEquationCache();
        private readonly Dictionary<string, ValueEquationAssem> _cache = new Dictionary<string, ValueEquationAssem>();

        public static ValueEquationCache Instance
        {
            get { return _instance; }
        }

        /// <summary>The equation for a text; null for one that is not a known equation.</summary>
        public ValueEquationAssem LookupValueEquation(string equation)
        {
            lock (_cache)
            {
                ValueEquationAssem assem;
                if (!_cache.TryGetValue(equation, out assem))
                {
                    try
                    {
                        assem = new ValueEquationAssem(equation);
                    }
                    catch (ArgumentException)
                    {
                        assem = null;
                    }
                    _cache[equation] = assem;
                }
                return assem;
            }
        }
    }
}
