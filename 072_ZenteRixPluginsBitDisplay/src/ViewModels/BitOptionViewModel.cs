/*
 * Edits one bit's display settings by writing straight into the wrapped BitConfiguration. It also
 * remembers, per model property name, the value each field had before its first change. Every
 * setter and SetToDefault go through SetModified, so originalValues holds the fields changed since
 * their first edit, and its count decides whether Reset is enabled. Reset restores those values by
 * reflection, and ModifyOption applies another configuration through the same tracked setters.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Windows.Input;
using System.Windows.Media;
using ZenteRix.Api.Core.Presentation;
using ZenteRix.Api.Presentation.Commands;
using ZenteRix.Api.Presentation.ViewModels;
using ZenteRix.Plugins.BitDisplay.Models;

namespace ZenteRix.Plugins.BitDisplay.ViewModels
{
  internal sealed class BitOptionViewModel : SelectableWrapperViewModel<BitConfiguration>
  {
    /// <summary>
    /// Keyed by the model's property name (for example ColourOff, not OffColour) so Reset can find
    /// the property by reflection. The value is the one the field had before its first tracked
    /// change.
    /// </summary>
    private readonly IDictionary<string, object> originalValues = new Dictionary<string, object>();
    private readonly Lazy<ICommand> resetCommand;
    private readonly Lazy<ICommand> setToDefaultCommand;

    public BitOptionViewModel(BitConfiguration model) : base(model)
    {
      // Both commands are built on first access; ResetCommand is enabled only while some change is
      // tracked.
      resetCommand = new Lazy<ICommand>(() => new DelegateCommand(Reset, CanReset));
      setToDefaultCommand = new Lazy<ICommand>(() => new DelegateCommand(SetToDefault));
    }

    public ICommand ResetCommand => resetCommand.Value;

    public ICommand SetToDefaultCommand => setToDefaultCommand.Value;

    public int Number => Model.BitNumber;

    public bool Active
    {
      get => Model.Active;
      set
      {
        if (Model.Active != value)
        {
          SetModified(nameof(Active), Model.Active, value);
          Model.Active = value;
          OnPropertyChanged(nameof(Active));
        }
      }
    }

    public string Caption
    {
      get => Model.Caption;
      set
      {
        if (!string.Equals(Model.Caption, value))
        {
          SetModified(nameof(Caption), Model.Caption, value);
          Model.Caption = value;
          OnPropertyChanged(nameof(Caption));
        }
      }
    }

    public SolidColorBrush OffColour
    {
      get => Model.ColourOff;
      set
      {
        if (!Equals(Model.ColourOff, value))
        {
          // The key is the model's name ColourOff rather than this property's name, because Reset
          // looks keys up on BitConfiguration.
          SetModified(nameof(Model.ColourOff), Model.ColourOff, value);
          Model.ColourOff = value;
          OnPropertyChanged(nameof(OffColour));
        }
      }
    }

    public string OffText
    {
      get => Model.LabelOff;
      set
      {
        if (Model.LabelOff != value)
        {
          SetModified(nameof(Model.LabelOff), Model.LabelOff, value);
          Model.LabelOff = value;
          OnPropertyChanged(nameof(OffText));
        }
      }
    }

    public SolidColorBrush OnColour
    {
      get => Model.ColourOn;
      set
      {
        if (!Equals(Model.ColourOn, value))
        {
          SetModified(nameof(Model.ColourOn), Model.ColourOn, value);
          Model.ColourOn = value;
          OnPropertyChanged(nameof(OnColour));
        }
      }
    }

    public string OnText
    {
      get => Model.LabelOn;
      set
      {
        if (Model.LabelOn != value)
        {
          SetModified(nameof(Model.LabelOn), Model.LabelOn, value);
          Model.LabelOn = value;
          OnPropertyChanged(nameof(OnText));
        }
      }
    }

    public Guid NavigationPageId
    {
      get => Model.NavigationPageId;
      set
      {
        if (Model.NavigationPageId != value)
        {
          SetModified(nameof(NavigationPageId), Model.NavigationPageId, value);
          Model.NavigationPageId = value;
          OnPropertyChanged(nameof(Model.NavigationPageId));
        }
      }
    }

    public bool CanReset()
    {
      return originalValues.Count > 0;
    }

    private void Reset()
    {
      if (CanReset())
      {
        foreach (var item in originalValues)
        {
          // Each key names a public instance property of the model. The model's own setter is
          // used, so the restore is not tracked again.
          var modelProperty = Model.GetType().GetProperty(item.Key, BindingFlags.Public | BindingFlags.Instance);
          if (modelProperty != null)
          {
            modelProperty.SetValue(Model, item.Value);
          }
        }
        originalValues.Clear();
        // An empty property name tells bindings that every property changed, since several fields
        // may have been restored at once.
        OnPropertyChanged(string.Empty);
      }
    }

    private void SetToDefault()
    {
      // Defaults come from a fresh configuration built for this bit number.
      var bitConfig = new BitConfiguration(Number);
      // Each field is recorded before the model is overwritten, because SetModified needs the
      // current value as the original. A field not yet tracked is recorded even when its default
      // equals the current value.
      SetModified(nameof(Active), Model.Active, bitConfig.Active);
      SetModified(nameof(Caption), Model.Caption, bitConfig.Caption);
      SetModified(nameof(Model.ColourOff), Model.ColourOff, bitConfig.ColourOff);
      SetModified(nameof(Model.ColourOn), Model.ColourOn, bitConfig.ColourOn);
      SetModified(nameof(Model.LabelOn), Model.LabelOn, bitConfig.LabelOn);
      SetModified(nameof(Model.LabelOff), Model.LabelOff, bitConfig.LabelOff);
      SetModified(nameof(Model.NavigationPageId), Model.NavigationPageId, bitConfig.NavigationPageId);
      Model.Active = bitConfig.Active;
      Model.Caption = bitConfig.Caption;
      Model.ColourOff = bitConfig.ColourOff;
      Model.ColourOn = bitConfig.ColourOn;
      Model.LabelOn = bitConfig.LabelOn;
      Model.LabelOff = bitConfig.LabelOff;
      Model.NavigationPageId = bitConfig.NavigationPageId;
      OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Goes through the public setters rather than the model, so each differing field is tracked
    /// and raises its own PropertyChanged for listeners on this item.
    /// </summary>
    public void ModifyOption(BitConfiguration newObject)
    {
      Active = newObject.Active;
      Caption = newObject.Caption;
      OffColour = newObject.ColourOff;
      OnColour = newObject.ColourOn;
      OnText = newObject.LabelOn;
      OffText = newObject.LabelOff;
      NavigationPageId = newObject.NavigationPageId;
      OnPropertyChanged(string.Empty);
    }

    /// <summary>
    /// Records oldValue only on a field's first change; later changes keep that first value, and a
    /// change back to it drops the entry. Example: Caption A to B stores A, B to C keeps A, and C
    /// to A removes the entry, so if nothing else is tracked CanReset becomes false. A recorded
    /// null is never dropped this way.
    /// </summary>
    private void SetModified(string name, object oldValue, object newValue)
    {
      object original = null;
      if (originalValues.TryGetValue(name, out original))
      {
        if (original != null && original.Equals(newValue))
        {
          originalValues.Remove(name);
        }
      }
      else
      {
        originalValues.Add(new KeyValuePair<string, object>(name, oldValue));
      }
    }
  }
}
