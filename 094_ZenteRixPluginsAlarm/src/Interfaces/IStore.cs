/*
 * Declares a generic element store: a read-only list, add, add-from-file and remove each returning
 * a bool, and events for added, loaded and removed elements.
 */
namespace ZenteRix.Plugins.Alarm.Interfaces;

internal interface IStore<T>
{
    event EventHandler<T> ElementAdded;
    event EventHandler<T> ElementLoaded;
    event EventHandler<T> ElementRemoved;
    
    IReadOnlyList<T> Elements { get; }
    
    bool Add(T element);

    bool AddFromFile(T element);
 
    bool Remove(T element);
}
