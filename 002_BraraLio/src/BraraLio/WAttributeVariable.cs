/*
 * Binds one key of a shared dictionary as a typed value: reads and writes go straight to the
 * dictionary, and a write that compares unequal to the stored value raises ValueChanged with the
 * dictionary, the key and the new value.
 */
using System;
using System.Collections;
using System.Collections.Generic;

namespace BraraLio {
	public class WAttributeVariable<T> where T : IComparable {
		private IDictionary<string,T> attributeMap;
		private string key;

		private WAttributeVariable(){}

		public WAttributeVariable(IDictionary<string,T> dictionary, string key){
			attributeMap = dictionary;
			this.key = key;
		}

		private Action<IDictionary<string,T>,string, T> valueChanged;
		/// <summary>
		/// Subscribe and unsubscribe by swapping the delegate with Interlocked.CompareExchange,
		/// retrying when another thread changed it between the read and the swap.
		/// </summary>
		public event Action<IDictionary<string,T>,string, T> ValueChanged {
			add {
				Action<IDictionary<string, T>, string, T> previous;
				Action<IDictionary<string, T>, string, T> current = valueChanged;
				do {
					previous = current;
					Action<IDictionary<string, T>, string, T> next = (Action<IDictionary<string, T>, string, T>)Delegate.Combine(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref valueChanged, next, previous);
				} while (current != previous);
			}
			remove {
				Action<IDictionary<string, T>, string, T> previous;
				Action<IDictionary<string, T>, string, T> current = valueChanged;
				do {
					previous = current;
					Action<IDictionary<string, T>, string, T> next = (Action<IDictionary<string, T>, string, T>)Delegate.Remove(previous, value);
					current = System.Threading.Interlocked.CompareExchange(ref valueChanged, next, previous);
				} while (current != previous);
			}
		}

		public T Value {
			get {
				return attributeMap[key];
			}

			set {
				// Reads the stored value before writing, so the key must already be present; a
				// value equal by CompareTo is still stored, but no event fires.
				bool changed = !(0 == value.CompareTo(Value));

				attributeMap[key] = value;
				if (changed) {
					FireEventChanged();
				}
			}
		}

		public void FireEventChanged()
		{
			if (this.valueChanged != null) {
				this.valueChanged (attributeMap, key, Value);
			}
		}
	}
}
