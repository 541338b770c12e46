/*
 * Pairs a ConstantsType value with a display name, so the constant editor can offer its two
 * constant sources as selectable items.
 */
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.FunctionEditor.ViewModels;

internal sealed class ConstantsTypeViewModel : ViewModelBase
{
    public ConstantsTypeViewModel(ConstantsType constantsType, string name)
    {
        ConstantsType = constantsType;
        Name = name;
    }

    public ConstantsType ConstantsType { get; }
    public string Name { get; set; }
}
