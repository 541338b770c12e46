/*
 * Appends 1, 2, 3 and so on to the root until the validator accepts one; with root "Function" and
 * "Function1" taken, it returns "Function2".
 */
using System;

namespace ZenteRix.Plugins.FunctionEditor
{
    internal sealed class NameGenerator : INameGenerator
    {
        public string GenerateNewName(string nameRoot, Func<string, bool> validateNewName)
        {
            var newNameIndex = 1;

            string candidateNewName;
            do
            {
                candidateNewName = $"{nameRoot}{newNameIndex++}";
            }
            while (!validateNewName(candidateNewName));

            return candidateNewName;
        }
    }
}
