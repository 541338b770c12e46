using System;

namespace ZenteRix.Api.Presentation.Displays
{
    /// <summary>
    /// What a display type can take part in, registered with <see cref="IDisplayRegistry.RegisterCapabilities"/>.
    /// </summary>
    [Flags]
    public enum DisplayCapabilities
    {
        None = 0x0,

        /// <summary>
        /// The display follows the point while the panner plays.
        /// </summary>
        PlaybackSlaving = 0x1,

        /// <summary>
        /// The display can be synchronised with the other displays of its set.
        /// </summary>
        Syncable = 0x2,

        /// <summary>
        /// The display's parameters have a properties page that can be edited.
        /// </summary>
        EditableParameterProperties = 0x4,

        /// <summary>
        /// The display shows its parameters in a selected parameter presenter.
        /// </summary>
        SelectedParameterPresenter = 0x8,

        All = PlaybackSlaving | Syncable | EditableParameterProperties | SelectedParameterPresenter
    }
}
