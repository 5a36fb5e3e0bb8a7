using System.Collections.Generic;
using System.Linq;

namespace Utilities
{
    /// <summary>
    /// Used to check whether a variable name is valid without worrying about serialization errors.
    /// </summary>
    public static class StateVariableValidator
    {
        /// <summary>
        /// Any one of these characters makes a name invalid.
        /// </summary>
        static IReadOnlyCollection<char> InValidCharacters;

        static StateVariableValidator()
        {
            InValidCharacters = new List<char>()
            {
                '&',
                '<',
                '>',
                '\'',
                '.',
                '$', 
                ':',
                '/',
                '?',
                '*',
                '|',
                '"'
            };
        }

        /// <summary>
        /// Serialization turns these characters into matching entities.  We don't want
        /// the user to be able to see the variable with the character in it because we do not convert it back.
        /// Can still exist in the variable if loaded from default state.
        /// </summary>
        /// <param name="name"></param>
        /// <returns></returns>
        public static bool IsNameValid(string name)
        {
            // Null and empty are rejected. A single listed character anywhere fails the whole
            // name, so "a.b" is invalid while "a_b" passes.
            if (string.IsNullOrEmpty(name))
            {
                return false;
            }

            foreach (var c in InValidCharacters)
            {
                if (name.Contains(c))
                {
                    return false;
                }
            }

            return true;
        }
    }
}
