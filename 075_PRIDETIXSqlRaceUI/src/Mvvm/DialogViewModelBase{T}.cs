using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Windows.Input;
using PRIDETIX.SqlRace.UI.Mvvm.Validation;

namespace PRIDETIX.SqlRace.UI.Mvvm
{
    /// <summary>
    /// Base of the dialog view models. It raises property changes, checks the validation
    /// attributes on the properties of <typeparamref name="T"/>, holds the OK command and the
    /// dialog result that closes the window.
    /// IsValid checks the attributes afresh on each read; HasErrors reports what the last
    /// ValidateExplicitly found and the input errors that the view reports.
    /// </summary>
    internal abstract class DialogViewModelBase<T> : INotifyPropertyChanged, INotifyDataErrorInfo, IValidationExceptionHandler
    {
        private Dictionary<string, List<string>> errors = new Dictionary<string, List<string>>();
        private int validationExceptionCount;
        private bool? dialogResult;

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<DataErrorsChangedEventArgs> ErrorsChanged;

        public ICommand OkCommand { get; set; }

        /// <summary>
        /// Setting it tells the view to close the dialog with this result.
        /// </summary>
        public bool? DialogResult
        {
            get => dialogResult;
            set
            {
                dialogResult = value;
                OnPropertyChanged(() => DialogResult);
            }
        }

        public virtual bool IsValid => !Validate().Any();

        public bool HasErrors => validationExceptionCount > 0 || errors.Count > 0;

        public IEnumerable GetErrors(string propertyName)
        {
            if (string.IsNullOrEmpty(propertyName))
            {
                return errors.Values.SelectMany(e => e).ToList();
            }

            return errors.TryGetValue(propertyName, out var propertyErrors) ? propertyErrors : Enumerable.Empty<string>();
        }

        /// <summary>
        /// Checks every property now and reports the errors found, so the view and the OK
        /// command see them at once.
        /// </summary>
        protected void ValidateExplicitly()
        {
            var found = Validate()
                .SelectMany(r => r.MemberNames.Select(m => new { Member = m, r.ErrorMessage }))
                .GroupBy(e => e.Member)
                .ToDictionary(g => g.Key, g => g.Select(e => e.ErrorMessage).ToList());

            var changed = errors.Keys.Union(found.Keys).ToList();
            errors = found;

            foreach (var propertyName in changed)
            {
                ErrorsChanged?.Invoke(this, new DataErrorsChangedEventArgs(propertyName));
            }

            OnPropertyChanged(nameof(HasErrors));
            OnPropertyChanged(nameof(IsValid));
        }

        /// <summary>
        /// Called by the view when the number of input values it could not convert changes.
        /// </summary>
        public void ValidationExceptionsChanged(int count)
        {
            validationExceptionCount = count;
            OnPropertyChanged(nameof(HasErrors));
        }

        protected void OnPropertyChanged<TProperty>(Expression<Func<TProperty>> property)
        {
            OnPropertyChanged(((MemberExpression)property.Body).Member.Name);
        }

        protected void OnPropertyChanged(string propertyName)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private IEnumerable<ValidationResult> Validate()
        {
            foreach (var property in typeof(T).GetProperties(BindingFlags.Public | BindingFlags.Instance))
            {
                var attributes = property.GetCustomAttributes<ValidationAttribute>(true).ToList();
                if (attributes.Count == 0)
                {
                    continue;
                }

                var value = property.GetValue(this);
                var context = new ValidationContext(this, property.Name);
                foreach (var attribute in attributes)
                {
                    var result = attribute.GetValidationResult(value, context);
                    if (result != null)
                    {
                        yield return result;
                        // The first failing rule of a property is its error.
                        break;
                    }
                }
            }
        }
    }
}
