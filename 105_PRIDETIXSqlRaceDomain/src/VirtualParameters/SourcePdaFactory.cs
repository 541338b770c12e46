using System.Collections.Generic;

namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    /// <summary>
    /// Opens one reader per channel a virtual parameter's formula reads, in the formula's order.
    /// </summary>
    internal static class SourcePdaFactory
    {
        /// <summary>
        /// Throws VirtualParameterException when the formula reads its own parameter or a source
        /// cannot be opened; readers already opened are disposed first.
        /// </summary>
        public static List<ParameterDataAccessBase> CreateSourcePdaList(string pdaIdentifier, IList<string> sourceIdentifiers, Session session)
        {
            var sourcePdas = new List<ParameterDataAccessBase>();

            foreach (var sourceIdentifier in sourceIdentifiers)
            {
                var sourcePda = sourceIdentifier == pdaIdentifier ? null : session.CreateParameterDataAccess(sourceIdentifier);
                if (sourcePda == null)
                {
                    sourcePdas.ForEach(pda => pda.Dispose());
                    throw new VirtualParameterException($"Virtual parameter [{pdaIdentifier}] cannot read source [{sourceIdentifier}]");
                }

                sourcePdas.Add(sourcePda);
            }

            return sourcePdas;
        }
    }
}
