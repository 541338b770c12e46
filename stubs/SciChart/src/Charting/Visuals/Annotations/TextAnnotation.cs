// Stand-in for SciChart.Charting.Visuals.Annotations.TextAnnotation (SciChart WPF charts): a text placed over a chart surface; its content and data context come from the XAML and code that create it.
using System;
using System.Windows;
using System.Windows.Controls;

namespace SciChart.Charting.Visuals.Annotations
{
    public class TextAnnotation : ContentControl
    {
        public static readonly DependencyProperty TextProperty = DependencyProperty.Register(nameof(Text), typeof(string), typeof(TextAnnotation));

        public static readonly DependencyProperty X1Property = DependencyProperty.Register(nameof(X1), typeof(IComparable), typeof(TextAnnotation));

        public static readonly DependencyProperty Y1Property = DependencyProperty.Register(nameof(Y1), typeof(IComparable), typeof(TextAnnotation));

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public IComparable X1 { get => (IComparable)GetValue(X1Property); set => SetValue(X1Property, value); }

        public IComparable Y1 { get => (IComparable)GetValue(Y1Property); set => SetValue(Y1Property, value); }
    }
}
