// Stand-in for UnityScript's runtime (UnityScript.Lang, not served by NuGet): the
// dynamic Array of UnityScript.
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang
{
	public class Array : IEnumerable
	{
		private List<object> items = new List<object>();

		public Array () {
		}

		public virtual void Push (object value) {
			items.Add(value);
		}

		// setting it grows the array with nulls or cuts it short
		public virtual int length {
			get { return items.Count; }
			set {
				if (value < items.Count)
					items.RemoveRange(value, items.Count - value);
				while (items.Count < value)
					items.Add(null);
			}
		}

		public virtual object this[int index] {
			get { return items[index]; }
			set { items[index] = value; }
		}

		// a built-in array of the given element type, e.g. Vector2[] or int[]
		public virtual System.Array ToBuiltin (System.Type type) {
			System.Array builtin = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++)
				builtin.SetValue(items[i], i);
			return builtin;
		}

		public virtual IEnumerator GetEnumerator () {
			return items.GetEnumerator();
		}
	}
}
