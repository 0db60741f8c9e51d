/*
 * Iterates any object through its non-generic IEnumerable interface, found and invoked by
 * reflection, and passes each element to the callback cast to T; a null object does nothing.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using System.Linq;
using System.Reflection;

namespace MiniJSON {

	// AOT cross-compilation support (e.g. iOS with Unity)
	// just call this instead of "foreach (var x in enumerable) {}" with the appropriate type
	public class AotSafe {
		public static void ForEach<T>(object enumerable, Action<T> action) {
			if(enumerable == null) return;

			var iface = enumerable.GetType().GetInterfaces().FirstOrDefault(x => !x.IsGenericType && x == typeof(IEnumerable));
			if (iface == null) {
				throw new ArgumentException("Object does not implement IEnumerable interface", "enumerable");
			}

			var methodInfo = iface.GetMethod("GetEnumerator");
			if (methodInfo == null) {
				throw new InvalidOperationException("Failed to get 'GetEnumberator()' method info from IEnumerable type");
			}

			IEnumerator enumerator = null;
			try {
				enumerator = (IEnumerator)methodInfo.Invoke(enumerable, null);

				if (enumerator != null) {
					while (enumerator.MoveNext()) {
						// Each element is cast to T, so an element of another type throws
						// InvalidCastException and ends the iteration.
						action((T)enumerator.Current);
					}
				}
			}
			finally {
				// Runs even when the action throws, and disposes the enumerator if it implements
				// IDisposable.
				var disposable = enumerator as IDisposable;
				if(disposable != null) {
					disposable.Dispose();
				}
			}
		}
	}

}
