/*
 * Left or right text alignment. Left is 0, so uninitialised fields default to Left.
 */
using System.Windows;
using ZenteRix.Api;

namespace ZenteRix.Plugins.NumericDisplay.Models
{
    public static class DisplayOptions
    {
        public enum ParameterTextAlignmentOptions
        {
            Left = 0,
            Right = 1
        }
    }
}
