/*
 * Provides an attached property that runs an ICommand when a control is double-clicked, passing
 * Keyboard.Modifiers as the command parameter. The handler is attached when the property goes from
 * null to a command and removed when it goes back to null. Before running, it searches the
 * control's visual tree for a ListView named by SearchControl. If that list exists and is visible
 * the double-click is ignored; otherwise the command runs.
 */
using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace ZenteRix.Plugins.Dashboard.Viewer.Controls;

[ExcludeFromCodeCoverage]
internal class DoubleClickBehavior
{
	public static readonly DependencyProperty DoubleClickProperty = DependencyProperty.RegisterAttached("DoubleClick",
		typeof(ICommand), typeof(DoubleClickBehavior),
		new FrameworkPropertyMetadata(null, DoubleClickChanged));

	private static readonly string SearchControl = "listViewDiagnostics";

	public static ICommand GetDoubleClick(DependencyObject target)
	{
		return (ICommand)target.GetValue(DoubleClickProperty);
	}

	public static void SetDoubleClick(DependencyObject target, ICommand value)
	{
		target.SetValue(DoubleClickProperty, value);
	}

	private static void DoubleClickChanged(DependencyObject target, DependencyPropertyChangedEventArgs e)
	{
		if (target is Control element)
		{
			// Replacing one command with another does not subscribe again; the handler reads the
			// current value at click time.
			if (e.NewValue != null && e.OldValue == null)
			{
				element.MouseDoubleClick += ElementMouseDoubleClick;
			}
			else if (e.NewValue == null && e.OldValue != null)
			{
				element.MouseDoubleClick -= ElementMouseDoubleClick;
			}
		}
	}

	private static void ElementMouseDoubleClick(object sender, MouseButtonEventArgs e)
	{
		var senderElement = (FrameworkElement)sender;

		var listView = FindChild<ListView>(senderElement, SearchControl);
		if (listView != null)
		{
			if (!listView.IsVisible)
			{
				GetValue(senderElement);
			}
		}
		else
		{
			GetValue(senderElement);
		}
	}

	/// <summary>
	/// Searches depth-first: each child is checked by type and name before its own descendants, the
	/// first match ends the search, and the result is null when nothing matches.
	/// </summary>
	private static T FindChild<T>(FrameworkElement parent, string name) where T : FrameworkElement
	{
		T childElement = default;
		int g = VisualTreeHelper.GetChildrenCount(parent);

		for (int i = 0; i < g; i++)
		{
			var child = VisualTreeHelper.GetChild(parent, i) as FrameworkElement;

			childElement = child as T;

			if (childElement != null && childElement.Name.Equals(name))
			{
				break;
			}

			childElement = FindChild<T>(child, name);

			if (childElement != null)
			{
				break;
			}
		}

		return childElement;
	}

	/// <summary>
	/// Runs the command stored on the element, passing the current keyboard modifiers as its
	/// parameter.
	/// </summary>
	private static void GetValue(FrameworkElement element)
	{
		((ICommand)element.GetValue(DoubleClickProperty)).Execute(Keyboard.Modifiers);
	}
} // DoubleClickBehavior
