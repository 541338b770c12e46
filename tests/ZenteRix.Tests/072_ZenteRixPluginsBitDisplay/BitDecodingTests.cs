using System;
using System.Collections;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;
using ZenteRix.Api.Data.Parameters;
using ZenteRix.Plugins.BitDisplay.ViewModels;

namespace ZenteRix.Tests.P072
{
    public class BitDecodingTests
    {
        // The bit display reads only the parameter's format string when it splits a sample into bits.
        public class FormatStringParameter : DispatchProxy
        {
            internal string FormatString;

            protected override object Invoke(MethodInfo targetMethod, object[] args)
            {
                if (targetMethod.Name == "get_FormatString")
                {
                    return FormatString;
                }

                throw new NotSupportedException(targetMethod.Name);
            }
        }

        // The view model's constructor needs the host's services; the decoding touches none of its state.
        private static bool[] Decode(string formatString, decimal value)
        {
            var parameter = DispatchProxy.Create<IParameterController, FormatStringParameter>();
            ((FormatStringParameter)(object)parameter).FormatString = formatString;
            var viewModel = (BitDisplayViewModel)RuntimeHelpers.GetUninitializedObject(typeof(BitDisplayViewModel));
            BitArray bits = viewModel.ConvertParameterValueToBitArray(parameter, value);
            var states = new bool[bits.Length];
            bits.CopyTo(states, 0);
            return states;
        }

        [Fact]
        public void A_value_turns_its_set_bits_on_and_every_other_bit_off()
        {
            bool[] bits = Decode("0", 0x0F);

            Assert.Equal(128, bits.Length);
            Assert.All(bits.Take(4), Assert.True);
            Assert.All(bits.Skip(4), Assert.False);
        }

        [Fact]
        public void A_fraction_is_truncated_unless_the_format_is_hexadecimal()
        {
            bool[] truncated = Decode("0.0", 5.9m);
            Assert.Equal(new[] { true, false, true, false }, truncated.Take(4));
            Assert.All(truncated.Skip(3), Assert.False);

            // 2.5 is kept as 25 (binary 11001) with scale 1 in the flags word (bits 112 to 119).
            bool[] kept = Decode("X", 2.5m);
            Assert.Equal(new[] { true, false, false, true, true, false }, kept.Take(6));
            Assert.True(kept[112]);
        }
    }
}
