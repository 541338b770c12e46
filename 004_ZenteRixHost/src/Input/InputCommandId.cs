/*
 * Holds fixed GUIDs that identify input commands, declared static readonly because Guid values
 * cannot be C# constants. The commands come in related groups, often as a pair covering next and
 * previous directions or a set-to-none and set variant for the same target.
 */
namespace ZenteRix.Host.Input
{
    using System;

    internal static class InputCommandId
    {
        #region Fields

        public static readonly Guid ViewHelpFile = new Guid("636B9BF1-D892-412E-BA99-6295F81C61FB");

        /// <summary>
        /// Moving to the next and to the previous item are separate commands with distinct
        /// identifiers, not one command with a direction.
        /// </summary>
        public static readonly Guid MoveToNextEventTrackingMask = new Guid("B1F5EFC6-038A-4D40-A49A-2675CA46233A");
        public static readonly Guid MoveToNextGearShift = new Guid("647B1F45-42EA-47E3-A0D8-598B97D10498");

        public static readonly Guid MoveToPreviousEventTrackingMask = new Guid("B5E26B63-C044-4F6A-93D0-80A36F650275");
        public static readonly Guid MoveToPreviousGearShift = new Guid("4C750272-9163-481C-B0E1-EC3B9F14C5C4");

        public static readonly Guid NewPage = new Guid("DD6ADE10-3C17-4DB9-AD82-4C05F37BFA38");

        public static readonly Guid BuildAllFunctions = new Guid("4EE717A1-6AC1-41EA-A262-19DDE5100623");

        public static readonly Guid NextPage = new Guid("14C0C59F-F3D0-4528-A899-3E02A229EF9B");
        public static readonly Guid PreviousPage = new Guid("88F7A97F-7A78-4C4D-9F0A-AEF294302221");

        /// <summary>
        /// Association commands are repeated for three scopes, the active page, the active page
        /// group and the active display, and each pair has its own identifiers.
        /// </summary>
        public static readonly Guid SetAssociationToNoneForActivePage = new Guid("3EA394D9-DE6C-42E5-98A3-E0C57D0D0494");
        public static readonly Guid SetAssociationForActivePage = new Guid("D3F2511F-C1CE-4D70-8F61-1F8D7AA5C17D");

        public static readonly Guid SetAssociationToNoneForActivePageGroup = new Guid("DB6C81EB-81C9-4E4F-A95F-482A16243D2E");
        public static readonly Guid SetAssociationForActivePageGroup = new Guid("EE8D5964-5BC2-4B87-8453-18771C428F2A");

        public static readonly Guid ToggleSessionToNoneForActivePageGroup = new Guid("4663D4F8-6ABA-47A1-8CE4-7A6620156BDF");
        public static readonly Guid ToggleSessionForActivePageGroup = new Guid("42B58EF6-C8B6-44E7-86F3-8E3CA69868B9");

        public static readonly Guid SetAssociationToNoneForActiveDisplay = new Guid("DC7A59A6-2BFC-46C7-AE9C-B26E57E4664A");
        public static readonly Guid SetAssociationForActiveDisplay = new Guid("4413A8BF-AB58-4E27-92CE-FE3578C1E2B2");

        /// <summary>
        /// Each value is parsed from its string when the class is first used. A malformed string
        /// would throw at that point and fail the type's initialization.
        /// </summary>
        public static readonly Guid SessionReferenceCopy = new Guid("E404AD9D-78A1-4DD7-8D15-1635513282B1");
        public static readonly Guid SessionReferenceLoad = new Guid("B9C8BCAB-B342-4A85-9988-2E0F26C4DE44");
        #endregion
    }
}
