/*
 * Adds attached properties that turn any FrameworkElement into a drag source, a drop target, or
 * both. Setting CanDrag to true hooks left-button down, left-button up and mouse-leave. A press
 * sets a private per-element MouseClicked flag, and leaving the element while the flag is set
 * starts a Copy drag that carries DraggedObject. Setting CanDrop to true hooks PreviewDragEnter
 * and PreviewDrop. Both cast the element's DataContext to IDroppable and pick the first of its
 * DataTypes that the drag data contains. Exceptions in the drag and drop handlers are logged and
 * not rethrown.
 */
using ZenteRix.Api.Core.Diagnostics;
using ZenteRix.Api.Presentation;
using ZenteRix.Platform;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace ZenteRix.Plugins.SessionBrowser.Views.Behaviours
{
    public static class DragDropBehaviours
    {
        #region Dependency Property (Registrations)

        /// <summary>
        /// Changing CanDrag runs HandleCanDragChanged, which adds or removes the mouse handlers.
        /// The callback only fires on a real change, so setting true twice does not subscribe
        /// twice.
        /// </summary>
        public static readonly DependencyProperty CanDragProperty = DependencyProperty.RegisterAttached(
            "CanDrag",
            typeof(bool),
            typeof(DragDropBehaviours),
            new PropertyMetadata(false, new PropertyChangedCallback(HandleCanDragChanged)));

        /// <summary>
        /// DraggedObject is the payload put into the DataObject when a drag starts. While it is
        /// null, leaving the element starts no drag.
        /// </summary>
        public static readonly DependencyProperty DraggedObjectProperty = DependencyProperty.RegisterAttached(
             "DraggedObject",
             typeof(object),
             typeof(DragDropBehaviours),
             new PropertyMetadata(null));

        public static readonly DependencyProperty CanDropProperty = DependencyProperty.RegisterAttached(
            "CanDrop",
            typeof(bool),
            typeof(DragDropBehaviours),
            new PropertyMetadata(false, new PropertyChangedCallback(HandleCanDropChanged)));

        /// <summary>
        /// MouseClicked is true between a left-button press on the element and the next release or
        /// mouse-leave.
        /// </summary>
        private static readonly DependencyProperty MouseClickedProperty = DependencyProperty.RegisterAttached(
            "MouseClicked",
            typeof(bool),
            typeof(DragDropBehaviours),
            new PropertyMetadata(false));

        /// <summary>
        /// The logger is created only when the first drag-drop error is reported.
        /// </summary>
        private static readonly Lazy<ILogger> Logger = new(() => LoggerFactory.CreateLogger(nameof(DragDropBehaviours)));

        #endregion Dependency Property (Registrations)

        #region Event Handling

        public static bool GetCanDrag(DependencyObject element)
        {
            return (bool)element.GetValue(CanDragProperty);
        }

        public static bool GetCanDrop(DependencyObject element)
        {
            return (bool)element.GetValue(CanDropProperty);
        }

        public static object GetDraggedObject(DependencyObject element)
        {
            return element.GetValue(DraggedObjectProperty);
        }

        public static void SetCanDrag(DependencyObject element, bool value)
        {
            element.SetValue(CanDragProperty, value);
        }

        public static void SetCanDrop(DependencyObject element, bool value)
        {
            element.SetValue(CanDropProperty, value);
        }

        public static void SetDraggedObject(DependencyObject element, object value)
        {
            element.SetValue(DraggedObjectProperty, value);
        }

        private static bool GetMouseClicked(DependencyObject element)
        {
            return (bool)element.GetValue(MouseClickedProperty);
        }

        private static void HandleAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            try
            {
                // If the sender is not a FrameworkElement or its DataContext is not IDroppable,
                // the cast throws. The catch below logs it and the drop is left unhandled.
                var associatedObject = (IDroppable)((FrameworkElement)sender).DataContext;
                // This picks the first entry in DataTypes order that the data holds. For example,
                // with DataTypes [A, B] and data holding only B, it picks B. If nothing matches,
                // nothing is dropped.
                var dataType = associatedObject.DataTypes.FirstOrDefault(t => e.Data.GetDataPresent(t));
                if (dataType != null)
                {
                    var draggedObject = e.Data.GetData(dataType);
                    // The Drop result is discarded, and the event is marked handled once a
                    // matching type was found.
                    _ = associatedObject.Drop(draggedObject, null, false);
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Value.Error("Exception from drag-drop " + e?.Data, ex);
            }
        }

        private static void HandleAssociatedObjectPreviewDragEnter(object sender, DragEventArgs e)
        {
            try
            {
                var associatedObject = (FrameworkElement)sender;
                var dataTypes = ((IDroppable)associatedObject.DataContext).DataTypes;
                var dataType = dataTypes.FirstOrDefault(t => e.Data.GetDataPresent(t));

                // The drop target offers Move or Copy only when a matching format is present.
                // Otherwise Effects is left as it was and the event stays unhandled.
                if ((dataType != null) && e.Data.GetDataPresent(dataType))
                {
                    e.Effects = DragDropEffects.Move | DragDropEffects.Copy;
                    e.Handled = true;
                }
            }
            catch (Exception ex)
            {
                Logger.Value.Error("Exception from drag-drop " + e?.Data, ex);
            }
        }

        private static void HandleAssociatedObjectMouseLeave(object sender, MouseEventArgs e)
        {
            try
            {
                var associatedObject = (FrameworkElement)sender;
                // A drag starts only when the button was pressed inside this element, so dragging
                // out with the button held starts DoDragDrop.
                if (GetMouseClicked(associatedObject))
                {
                    var draggedObject = GetDraggedObject(associatedObject);
                    if (draggedObject != null)
                    {
                        var dataToDrag = new DataObject();
                        dataToDrag.SetData(draggedObject);
                        // DoDragDrop blocks until the drag ends, and the flag is cleared only
                        // after that.
                        _ = DragDrop.DoDragDrop(associatedObject, dataToDrag, DragDropEffects.Copy);
                    }
                }
                // The flag is cleared on every leave, so re-entering with the button still held
                // does not start a second drag.
                SetMouseClicked(associatedObject, false);
            }
            catch (Exception ex)
            {
                Logger.Value.Error("Exception from drag-drop", ex);
            }
        }

        private static void HandleAssociatedObjectPreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            SetMouseClicked((FrameworkElement)sender, true);
        }

        private static void HandleAssociatedObjectPreviewMouseLeftButtonUp(object sender, MouseButtonEventArgs e)
        {
            SetMouseClicked((FrameworkElement)sender, false);
        }

        private static void SetMouseClicked(DependencyObject element, bool value)
        {
            element.SetValue(MouseClickedProperty, value);
        }

        /// <summary>
        /// The sender must be a FrameworkElement, otherwise the cast throws.
        /// </summary>
        private static void HandleCanDragChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var associatedObject = (FrameworkElement)sender;
            if ((bool)e.NewValue)
            {
                associatedObject.PreviewMouseLeftButtonDown += HandleAssociatedObjectPreviewMouseLeftButtonDown;
                associatedObject.PreviewMouseLeftButtonUp += HandleAssociatedObjectPreviewMouseLeftButtonUp;
                associatedObject.MouseLeave += HandleAssociatedObjectMouseLeave;
            }
            else
            {
                associatedObject.PreviewMouseLeftButtonDown -= HandleAssociatedObjectPreviewMouseLeftButtonDown;
                associatedObject.PreviewMouseLeftButtonUp -= HandleAssociatedObjectPreviewMouseLeftButtonUp;
                associatedObject.MouseLeave -= HandleAssociatedObjectMouseLeave;
            }
        }

        /// <summary>
        /// The sender must be a FrameworkElement, and the handlers rely on its DataContext being
        /// IDroppable when a drag arrives.
        /// </summary>
        private static void HandleCanDropChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var associatedObject = (FrameworkElement)sender;
            if ((bool)e.NewValue)
            {
                associatedObject.PreviewDragEnter += HandleAssociatedObjectPreviewDragEnter;
                associatedObject.PreviewDrop += HandleAssociatedObjectDrop;
            }
            else
            {
                associatedObject.PreviewDragEnter -= HandleAssociatedObjectPreviewDragEnter;
                associatedObject.PreviewDrop -= HandleAssociatedObjectDrop;
            }
        }

        #endregion Event Handling
    }
}
