// Stand-in for UnityScript's dynamic Array (UnityScript.Lang.Array): a growable list of objects.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityScript.Lang {
	public class Array : IEnumerable {
		readonly List<object> items = new List<object>();

		public Array() { }
		public static implicit operator Array(string[] values) {
			Array a = new Array();
			a.items.AddRange(values);
			return a;
		}

		public int length { get { return items.Count; } }
		public object this[int index] { get { return items[index]; } set { items[index] = value; } }
		public void Push(object value) { items.Add(value); }
		public IEnumerator GetEnumerator() { return items.GetEnumerator(); }

		public System.Array ToBuiltin(Type type) {
			System.Array a = System.Array.CreateInstance(type, items.Count);
			for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
			return a;
		}
	}
}
