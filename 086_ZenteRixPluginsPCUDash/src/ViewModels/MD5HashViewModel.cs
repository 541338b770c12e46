/*
 * Tracks a fixed list of parameters and turns their latest sample values into a hex string for
 * display. While IsActive is set, UpdateValue reads one forward sample per parameter at the given
 * point and compares it with a cached copy. Hash is rebuilt only when at least one value changed.
 * Hash shows "(Not Available)" until some cached value is nonzero.
 */
using System.Linq;
using System.Text;
using ZenteRix.Api;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Api.Data.Request;
using ZenteRix.Api.Extensions;

namespace ZenteRix.Plugins.PCUDash.ViewModels
{
    public sealed class MD5HashViewModel : BindableBase
    {
        private const string NotAvailable = "(Not Available)";

        /// <summary>
        /// Captured at construction; the loop relies on the list keeping at least this many items.
        /// </summary>
        private readonly int parameterCount;
        private readonly System.Collections.Generic.IList<IParameterController> parameters;
        /// <summary>
        /// Last value seen for each parameter, at the same index as in parameters; starts at all
        /// zeros.
        /// </summary>
        private readonly double[] values;

        private bool isActive;
        private string hash = NotAvailable;

        public MD5HashViewModel(System.Collections.Generic.IList<IParameterController> parameters)
        {
            this.parameterCount = parameters.Count;
            this.parameters = parameters;
            this.values = new double[this.parameters.Count];
        }

        public string Hash { get => hash; set => SetProperty(ref hash, value); }

        public bool IsActive { get => isActive; set => SetProperty(ref isActive, value); }

        public bool UpdateValue(long currentPoint, bool isLive)
        {
            var updated = false;

            // While inactive, nothing is read, the cache keeps its old values and false is
            // returned.
            if (isActive)
            {
                for (var i = 0; i < parameterCount; i++)
                {
                    double value;

                    //no data counts as zero
                    if (parameters[i].TryGetSampleDataValue(SampleDirection.Forward, currentPoint, isLive, out value) && double.IsNaN(value))
                        value = 0;

                    //values don't match
                    if (!values[i].Equals(value))
                    {
                        values[i] = value;
                        updated = true;
                    }
                }

                // Only a change triggers a rebuild, so reading the same point again does no string
                // work.
                if(updated)
                    UpdateHash();
            }

            return updated;
        }

        private void UpdateHash()
        {
            var builder = new StringBuilder();

            // All zeros, which includes the fresh cache, shows the placeholder instead of a row of
            // 0000 groups.
            if(values.All(v => v.Equals(0)))
            {
                builder.Append(NotAvailable);
            }
            else
            {
                // Each value is truncated toward zero to an int and written as at least four
                // uppercase hex digits, e.g. 10 and 4660.7 give 000A1234; a negative value such as
                // -1 prints as FFFFFFFF.
                foreach (var b in values.Select(v => ((int)v).ToString("X4")))
                    builder.Append(b);
            }
            
            Hash = builder.ToString();
        }
    }
}
