using System;

namespace ZenteRix.Api.Data.Sessions
{
    /// <summary>
    /// How a loaded session joins its set: added as a composite session, overlaid on the one before,
    /// and/or opened in the timeline.
    /// </summary>
    [Flags]
    public enum SessionLoadStrategy
    {
        Add = 1,
        Overlay = 2,
        OpenInTimeline = 4,

        /// <summary>
        /// Only the default parameters are loaded (not those of the active display).
        /// </summary>
        DefaultParameters = 8,

        /// <summary>
        /// The user chose the session: the target set becomes the active association.
        /// </summary>
        Explicit = 16,

        /// <summary>
        /// The target set's sessions are unloaded first.
        /// </summary>
        UnloadAll = 32,

        /// <summary>
        /// The session is added to a chosen set.
        /// </summary>
        Append = 64,

        /// <summary>
        /// The loaded composite session becomes its set's primary one (given to the last load of a batch).
        /// </summary>
        FocusOnLoadCompletion = 128,

        /// <summary>
        /// The session replaces the target set's sessions (none of them is kept).
        /// </summary>
        ReplaceNoExisting = 256,

        /// <summary>
        /// The session is loaded into the set selected in the session browser (a new set when there is none).
        /// </summary>
        AddToCurrentSet = 512,

        /// <summary>
        /// The session is loaded into the set of the number given with it.
        /// </summary>
        AddSpecifiedParameterSet = 1024,

        /// <summary>
        /// The session joins the composite session the request names (sessions dropped on a line of a set) instead of
        /// making a composite session of its own.
        /// </summary>
        Full = 2048,

        /// <summary>
        /// One of the loads queued together under one batch identifier.
        /// </summary>
        Batch = 4096,

        /// <summary>
        /// The load that ends its batch: the batch's last load, the one that focuses its session on completion.
        /// </summary>
        FullOrBatch = Batch | FocusOnLoadCompletion,

        /// <summary>
        /// Sessions dropped on a set: each is added as a composite session of the set selected in the session browser.
        /// </summary>
        Single = Add | AddToCurrentSet,

        /// <summary>
        /// The sessions replace those of the set selected in the session browser.
        /// </summary>
        Overwrite = Add | AddToCurrentSet | ReplaceNoExisting,

        /// <summary>
        /// The sessions are added, each as a composite session, to a new set of the number given.
        /// </summary>
        AppendToNew = Add | Append | AddSpecifiedParameterSet,

        /// <summary>
        /// The sessions are added, each as a composite session, to the existing set of the number given.
        /// </summary>
        AppendToExisting = Add | Append | AddSpecifiedParameterSet,

        /// <summary>
        /// The sessions are combined into one composite session of the set selected in the session browser.
        /// </summary>
        CombineAppendToCurrent = Add | Overlay | AddToCurrentSet,

        /// <summary>
        /// The sessions are combined into one composite session of a new set of the number given.
        /// </summary>
        CombineAppendToNew = Add | Overlay | AddSpecifiedParameterSet,

        /// <summary>
        /// The sessions are combined into one composite session of the existing set of the number given.
        /// </summary>
        CombineAppendToExisting = Add | Overlay | AddSpecifiedParameterSet,

        /// <summary>
        /// A live session shown in place of the target set's sessions; that set becomes the active association.
        /// </summary>
        LoadLive = Add | Explicit | UnloadAll,

        /// <summary>
        /// A session opened in a new set (not the active display's) for drill-down; the new set becomes the active association.
        /// </summary>
        LoadDrillDown = Add | Explicit | DefaultParameters,

        /// <summary>
        /// A session added beside the target set's sessions, none unloaded; that set becomes the active association.
        /// </summary>
        LoadLiveAndDrillDownMulti = Add | Explicit | Append
    }
}
