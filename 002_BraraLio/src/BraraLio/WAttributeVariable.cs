using System;
using System.Collections;
using System.Collections.Generic;

namespace BraraLio {
	/// <summary>
	/// Wraps one key of a shared attribute table so callers get a change notification; the key must
	/// already exist in the table before Value is read.
	/// </summary>
	public class WAttributeVariable<T> where T : IComparable {
		private IDictionary<string,T> attributeMap;
		private string key;

		private WAttributeVariable(){}

		public WAttributeVariable(IDictionary<string,T> dictionary, string key){
			attributeMap = dictionary;
			this.key = key;
		}

		private Action<IDictionary<string,T>,string, T> f;
		public event Action<IDictionary<string,T>,string, T> ValueChanged {
			add {
				Action<IDictionary<string, T>, string, T> previousf;
				Action<IDictionary<string, T>, string, T> currentf = f;
				do {
					previousf = currentf;
					Action<IDictionary<string, T>, string, T> newf = (Action<IDictionary<string, T>, string, T>)Delegate.Combine(previousf, value);
					// Lock-free subscribe: retry until no other thread swapped the delegate
					// between the read and the exchange.
					currentf = System.Threading.Interlocked.CompareExchange(ref f, newf, previousf);
				} while (currentf != previousf);
			}
			remove {
				Action<IDictionary<string, T>, string, T> previousf;
				Action<IDictionary<string, T>, string, T> currentf = f;
				do {
					previousf = currentf;
					// Same compare-and-swap loop as add, so a concurrent add and remove cannot
					// lose each other's change.
					Action<IDictionary<string, T>, string, T> newf = (Action<IDictionary<string, T>, string, T>)Delegate.Remove(previousf, value);
					currentf = System.Threading.Interlocked.CompareExchange(ref f, newf, previousf);
				} while (currentf != previousf);
			}
		}

		public T Value {
			get {
				return attributeMap[key];
			}

			set {
				// Compare against the stored value before overwriting it, so listeners fire only
				// when CompareTo reports a difference.
				bool _if = !(0 == value.CompareTo(Value));

				attributeMap[key] = value;
				if (_if) {
					FireEventChanged();
				}
			}
		}

		/// <summary>
		/// Invokes listeners with the table, the key and the current stored value; does nothing
		/// when no one subscribed.
		/// </summary>
		public void FireEventChanged()
		{
			if (this.f != null) {
				this.f (attributeMap, key, Value);
			}
		}
	}
}
