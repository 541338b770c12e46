/*
 * Validates a derived config: data-annotation attributes on each property are checked first, then
 * the subclass's own rules; every failure is collected into one list.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations;

namespace MELRONIX.DataPlatforms.DataRecorder.Core;

public abstract class BaseConfig : IValidatableObject
{
    public IEnumerable<ValidationResult> Validate(ValidationContext validationContext)
    {
        List<ValidationResult> results = new();
        ValidationContext context = new(this);
        foreach (PropertyDescriptor prop in TypeDescriptor.GetProperties(this))
        {
            // TryValidateProperty needs MemberName set to find that property's attributes.
            context.MemberName = prop.Name;
            Validator.TryValidateProperty(prop.GetValue(this), context, results);
        }

        results.AddRange(ValidateConfigurationInternal());

        return results;
    }

    protected abstract IEnumerable<ValidationResult> ValidateConfigurationInternal();
} 
