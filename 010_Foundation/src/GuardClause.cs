/*
 * Throws ArgumentNullException, naming exceptionString as the parameter, when any passed argument
 * is null.
 */
using System;
using System.Linq;

namespace Foundation
{
    public class GuardClause
    {
        public static void Confirm(string exceptionString, params object[] args)
        {
            if (args.Any(arg => arg == null))
            {
                throw new ArgumentNullException(exceptionString);
            }
        }
    }
}
