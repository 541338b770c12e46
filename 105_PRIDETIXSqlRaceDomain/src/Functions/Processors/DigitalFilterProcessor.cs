namespace PRIDETIX.SqlRace.Domain.Functions.Processors
{
    /// <summary>
    /// An IIR filter of up to third order in direct form:
    /// a1·y[n] = b1·x[n] + b2·x[n-1] + b3·x[n-2] + b4·x[n-3] - a2·y[n-1] - a3·y[n-2] - a4·y[n-3].
    /// The first value fills the history, so the filter starts settled on it; NaN inputs give NaN
    /// and leave the history as it was.
    /// </summary>
    internal sealed class DigitalFilterProcessor : IProcessor
    {
        private readonly double[] inputs = new double[4];
        private readonly double[] outputs = new double[4];
        private ParameterDataAccessBase pda;
        private bool primed;

        public double CurrentValue { get; private set; }

        public double Execute(IExecutionContext executionContext, string parameterId,
            double b1, double b2, double b3, double b4, double a1, double a2, double a3, double a4, long timestamp)
        {
            if (pda == null)
            {
                pda = executionContext.Session.CreateParameterDataAccess(parameterId);
            }

            return Execute(executionContext, pda.ValueAt(timestamp), b1, b2, b3, b4, a1, a2, a3, a4, timestamp);
        }

        public double Execute(IExecutionContext executionContext, double sampleValue,
            double b1, double b2, double b3, double b4, double a1, double a2, double a3, double a4, long timestamp)
        {
            if (double.IsNaN(sampleValue))
            {
                return CurrentValue = double.NaN;
            }

            if (!primed)
            {
                for (var i = 1; i < 4; i++)
                {
                    inputs[i] = sampleValue;
                    outputs[i] = sampleValue;
                }

                primed = true;
            }

            inputs[0] = sampleValue;
            var output = (b1 * inputs[0] + b2 * inputs[1] + b3 * inputs[2] + b4 * inputs[3]
                          - a2 * outputs[1] - a3 * outputs[2] - a4 * outputs[3]) / (a1 == 0 ? 1 : a1);

            for (var i = 3; i > 0; i--)
            {
                inputs[i] = inputs[i - 1];
                outputs[i] = outputs[i - 1];
            }

            outputs[1] = output;
            return CurrentValue = output;
        }
    }
}
