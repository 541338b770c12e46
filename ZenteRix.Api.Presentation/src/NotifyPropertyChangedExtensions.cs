using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Reactive.Disposables;

namespace ZenteRix.Api.Presentation
{
    /// <summary>
    /// Following one property of an object that notifies its changes.
    /// </summary>
    public static class NotifyPropertyChangedExtensions
    {
        /// <summary>
        /// Hands the property's new value to the handler each time the source notifies a change of it (or of all its
        /// properties); disposing the result ends the subscription.
        /// </summary>
        public static IDisposable SubscribeToPropertyChangedEvent<TSource, TProperty>(this TSource source,
            Expression<Func<TSource, TProperty>> property, Action<TProperty> handler)
            where TSource : INotifyPropertyChanged
        {
            var propertyName = ((MemberExpression)property.Body).Member.Name;
            var getValue = property.Compile();
            PropertyChangedEventHandler onPropertyChanged = (sender, e) =>
            {
                if (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == propertyName)
                {
                    handler(getValue(source));
                }
            };

            source.PropertyChanged += onPropertyChanged;
            return Disposable.Create(() => source.PropertyChanged -= onPropertyChanged);
        }
    }
}
