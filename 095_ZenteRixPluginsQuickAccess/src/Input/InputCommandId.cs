/*
 * Holds five constant GUIDs, each created once when the class is first used and exposed as a
 * static read-only field. Code that compares against them relies on each value staying unique and
 * unchanged.
 */
using System;

namespace ZenteRix.Plugins.QuickAccess.Input
{
    internal static class InputCommandId
    {
        public static readonly Guid CloseQuickAccess = new Guid("BF8C05B8-605D-4BC6-B02D-CD32880736FF");
        public static readonly Guid SelectNextItem = new Guid("D05CEF29-2865-4A2C-A721-98784049A9CA");
        public static readonly Guid SelectPreviousItem = new Guid("D235E793-4007-42F8-8780-6407A2FEE75C");
        public static readonly Guid SelectCurrentItem = new Guid("8E1CE9D2-7C35-4CB3-9C80-8AE38F7F1E5E");
        public static readonly Guid ShowQuickAccess = new Guid("400A0D63-5FE7-468B-ABB2-EC0EDE3817ED");

    }
}
