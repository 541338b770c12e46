using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Xaml.Behaviors;

namespace ZenteRix.Platform.Presentation.Wpf.Behaviors
{
    /// <summary>
    /// Lets an element take drops: while attached the element allows drops and hands drag-enter, drag-over,
    /// drag-leave and drop (and their tunnelling previews) to the overridables, which by default show whether the payload is of the
    /// <see cref="DataTypes"/> taken.
    /// </summary>
    public abstract class FrameworkElementDropBehavior : Behavior<FrameworkElement>
    {
        public static readonly DependencyProperty DataTypesProperty =
            DependencyProperty.Register(nameof(DataTypes), typeof(IList<Type>), typeof(FrameworkElementDropBehavior), new PropertyMetadata(null));

        protected FrameworkElementDropBehavior()
        {
            DataTypes = new List<Type>();
        }

        /// <summary>
        /// The data types the element takes (bound to the drop target's DataTypes, or listed in XAML).
        /// </summary>
        public IList<Type> DataTypes
        {
            get => (IList<Type>)GetValue(DataTypesProperty);
            set => SetValue(DataTypesProperty, value);
        }

        protected override void OnAttached()
        {
            base.OnAttached();
            AssociatedObject.AllowDrop = true;
            AssociatedObject.DragEnter += OnAssociatedObjectDragEnter;
            AssociatedObject.DragOver += OnAssociatedObjectDragOver;
            AssociatedObject.DragLeave += OnAssociatedObjectDragLeave;
            AssociatedObject.Drop += OnAssociatedObjectDrop;
            AssociatedObject.PreviewDragOver += OnAssociatedObjectPreviewDragOver;
            AssociatedObject.PreviewDrop += OnAssociatedObjectPreviewDrop;
        }

        protected override void OnDetaching()
        {
            AssociatedObject.DragEnter -= OnAssociatedObjectDragEnter;
            AssociatedObject.DragOver -= OnAssociatedObjectDragOver;
            AssociatedObject.DragLeave -= OnAssociatedObjectDragLeave;
            AssociatedObject.Drop -= OnAssociatedObjectDrop;
            AssociatedObject.PreviewDragOver -= OnAssociatedObjectPreviewDragOver;
            AssociatedObject.PreviewDrop -= OnAssociatedObjectPreviewDrop;
            base.OnDetaching();
        }

        protected virtual void OnAssociatedObjectDragEnter(object sender, DragEventArgs e)
        {
            SetDragDropEffects(e);
        }

        protected virtual void OnAssociatedObjectDragOver(object sender, DragEventArgs e)
        {
            SetDragDropEffects(e);
        }

        protected virtual void OnAssociatedObjectDragLeave(object sender, DragEventArgs e)
        {
            e.Effects = DragDropEffects.None;
        }

        protected virtual void OnAssociatedObjectDrop(object sender, DragEventArgs e)
        {
            SetDragDropEffects(e);
        }

        /// <summary>
        /// Runs before the element and its children see the drag (tunnelling): shows the effect for the payload.
        /// </summary>
        protected virtual void OnAssociatedObjectPreviewDragOver(object sender, DragEventArgs e)
        {
            SetDragDropEffects(e);
        }

        /// <summary>
        /// Runs before the element and its children see the drop (tunnelling): sets the effect for the payload.
        /// </summary>
        protected virtual void OnAssociatedObjectPreviewDrop(object sender, DragEventArgs e)
        {
            SetDragDropEffects(e);
        }

        /// <summary>
        /// Shows a move (a copy with Ctrl held, or when the source allows no move) for a payload of one of the
        /// <see cref="DataTypes"/>, and nothing for any other.
        /// </summary>
        protected void SetDragDropEffects(DragEventArgs e)
        {
            if (DataTypes == null || !DataTypes.Any(dataType => e.Data.GetDataPresent(dataType)))
            {
                e.Effects = DragDropEffects.None;
                return;
            }

            var copy = (e.KeyStates & DragDropKeyStates.ControlKey) != 0 || (e.AllowedEffects & DragDropEffects.Move) == 0;
            e.Effects = copy ? DragDropEffects.Copy & e.AllowedEffects : DragDropEffects.Move;
        }
    }
}
