namespace PRIDETIX.SqlRace.Domain.VirtualParameters
{
    using System.Collections.Generic;

    /// <summary>
    /// Describes the interface for all virtual parameter templates.
    /// </summary>
    public interface IVirtualTemplate
    {
        /// <summary>
        /// The inputs define the channels whose values are passed to GetValue.
        /// </summary>
        List<IVirtualInput> Inputs { get; set; }

        /// <summary>
        /// Evaluates the computed channel at a timestamp, and dataValues presumably follows the
        /// order of Inputs.
        /// </summary>
        double GetValue(long timestamp, double[] dataValues);
    }
}
