/*
 * Adds change tracking to a wrapped model. SetModified records the first old value of each
 * property and, while IsEdited is true, queues new values instead of writing them. Reset writes
 * the originals back through reflection and CommitChanges writes the queued values. Each then
 * clears its dictionary and raises a notification with an empty name, which WPF bindings treat as
 * all properties changed.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using ZenteRix.Api.Presentation.ViewModels;

namespace ZenteRix.Plugins.CircuitDisplay.ViewModels
{
  internal abstract class EditableViewModelBase<T> : SelectableWrapperViewModel<T> where T : class
  {
    private bool isEdited;

    protected EditableViewModelBase(T model) : base(model)
    {
    }

    /// <summary>
    /// Keyed by property name. The value is the one seen before the first change.
    /// </summary>
    private readonly IDictionary<string, object> originalValues = new Dictionary<string, object>();
    private readonly IDictionary<string, object> newValues = new Dictionary<string, object>();

    public bool IsEdited
    {
      get => isEdited;
      internal set => SetProperty(ref isEdited, value);
    }

    protected bool CanReset()
    {
      return originalValues.Count > 0;
    }

    protected void Reset()
    {
      UpdateFromDictionary(originalValues);
    }

    protected bool CanCommit()
    {
      return newValues.Count > 0;
    }

    protected void CommitChanges()
    {
      UpdateFromDictionary(newValues);
    }

    protected void SetModified(object oldValue, object newValue, [CallerMemberName] string propertyName = null)
    {
      if (originalValues.TryGetValue(propertyName, out var originalValue))
      {
        // Returning a property to its original value drops the entry, so CanReset no longer counts
        // it: 100 to 120 to 100 removes it. A null original is never dropped this way.
        if (originalValue != null && originalValue.Equals(newValue))
        {
          originalValues.Remove(propertyName);
        }
      }
      else
      {
        // Only the first old value is kept; later changes leave it as it is.
        originalValues.Add(propertyName, oldValue);
      }

      if (!IsEdited)
      {
        // Outside edit mode the new value is written to the model at once.
        SetProperty(propertyName, newValue);
        OnPropertyChanged(propertyName);
      }
      else
      {
        newValues[propertyName] = newValue;
      }
    }

    private void UpdateFromDictionary(IDictionary<string, object> values)
    {
      if (values.Count > 0)
      {
        foreach (var value in values)
        {
          SetProperty(value.Key, value.Value);
        }

        values.Clear();
        OnPropertyChanged(string.Empty);
      }
    }

    private void SetProperty(string propertyName, object value)
    {
      // Only public instance properties of the model's runtime type are matched. An unknown name
      // is ignored.
      var prop = Model.GetType().GetProperty(propertyName, BindingFlags.Instance | BindingFlags.Public);

      if (prop != null)
      {
        prop.SetValue(Model, value);
      }
    }
  }
}
