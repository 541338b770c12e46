/*
 * Keeps a list of distinct, non-null elements under one lock and raises an event after each
 * change. Add and AddFromFile share OnAdd and differ only in whether ElementAdded or ElementLoaded
 * fires; Remove raises ElementRemoved.
 */
#region

using System;
using System.Collections.Generic;
using ZenteRix.Plugins.Alarm.Interfaces;

#endregion

namespace ZenteRix.Plugins.Alarm.Stores
{
	internal class UniqueStore<T> : IStore<T>
	{
		protected readonly IList<T> elements;
		protected readonly object elementsLock = new object();

		public UniqueStore()
		{
			lock (elementsLock)
			{
				elements = new List<T>();
			}
		}

		public event EventHandler<T> ElementAdded;

		public event EventHandler<T> ElementLoaded;

		public event EventHandler<T> ElementRemoved;

		/// <summary>
		/// A copy taken under the lock, so enumerating it never sees later changes.
		/// </summary>
		public IReadOnlyList<T> Elements
		{
			get
			{
				lock (elementsLock)
				{
					var elementsCopy = new T[elements.Count];
					elements.CopyTo(elementsCopy, 0);

					return elementsCopy;
				}
			}
		}

		public bool Add(T element)
		{
			return OnAdd(element, ElementAdded);
		}

		public bool AddFromFile(T element)
		{
			return OnAdd(element, ElementLoaded);
		}

		public bool Remove(T element)
		{
			if (element == null)
			{
				return false;
			}

			lock (elementsLock)
			{
				if (!elements.Contains(element))
				{
					return false;
				}

				elements.Remove(element);
			}

			ElementRemoved?.Invoke(this, element);

			return true;
		}

		/// <summary>
		/// Duplicates are found with the list's equality check; a null or already present element
		/// returns false and raises nothing, and the event fires after the lock is released.
		/// </summary>
		private bool OnAdd(T element, EventHandler<T> notifyAdd)
		{
			if (element == null)
			{
				return false;
			}

			lock (elementsLock)
			{
				if (elements.Contains(element))
				{
					return false;
				}

				elements.Add(element);
			}

			notifyAdd?.Invoke(this, element);

			return true;
		}
	}
}
