/*
 * Plain mutable entry in the session details list. It pairs a name with selection and
 * saved-in-config flags, and its member type defaults to SessionProperties.
 */
using System.Diagnostics.CodeAnalysis;

namespace ZenteRix.Plugins.F1Timeline.ViewModel
{
    public class TupleEx
    {
        public bool IsSelected { get; set; }
        public string Name { get; set; }
        public bool IsSavedInConfig { get; set; }

        [ExcludeFromCodeCoverage]
        public TupleEx()
        {
            IsSelected = false;
            Name = "";
            IsSavedInConfig = false;
            MemberType = SessionMemberType.SessionProperties;
        }
        public SessionMemberType MemberType
        { get; set; }
    }
}
