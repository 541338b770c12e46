/*
 * Declares one fixed, read-only Guid named ShowDisplayProperties for shared use.
 */
using System;

namespace ZenteRix.Plugins.EventDisplay.Input
{
    static class InputCommandId
    {
        public static readonly Guid ShowDisplayProperties = new Guid("8716F4F1-419E-4464-97B7-1EA7A3D8DA69");
    }
}
