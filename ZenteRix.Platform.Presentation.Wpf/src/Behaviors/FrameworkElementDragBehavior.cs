using System;
using System.Collections.Generic;
using System.Windows;
using Microsoft.Xaml.Behaviors;
using ZenteRix.Api.Model;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Lets an element start parameter drags.
    /// </summary>
    public abstract class FrameworkElementDragBehavior : Behavior<FrameworkElement>
    {
        /// <summary>
        /// Drags the parameters from the display as <see cref="DraggedParameters"/>.
        /// </summary>
        protected DragDropEffects StartDrag(Guid sourceDisplayIdentifier, IReadOnlyList<ParameterSetModel> parameters)
        {
            return DragDrop.DoDragDrop(AssociatedObject, new DraggedParameters(sourceDisplayIdentifier, parameters), DragDropEffects.Copy);
        }
    }
}
