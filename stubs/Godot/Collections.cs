// Stand-in for the Godot engine's C# API (GodotSharp 4.4): Godot.Collections.Array<T> and Dictionary.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Godot.Collections
{
	public sealed class Array<T> : IList<T>, IList
	{
		private readonly List<T> items = new();

		public Array() { }
		public Array(IEnumerable<T> collection) { items.AddRange(collection); }

		public T this[int index] { get => items[index]; set => items[index] = value; }
		public int Count => items.Count;
		public bool IsReadOnly => false;

		public void Add(T item) => items.Add(item);
		public void Clear() => items.Clear();
		public bool Contains(T item) => items.Contains(item);
		public int IndexOf(T item) => items.IndexOf(item);
		public void Insert(int index, T item) => items.Insert(index, item);
		public bool Remove(T item) => items.Remove(item);
		public void RemoveAt(int index) => items.RemoveAt(index);
		public void Reverse() => items.Reverse();
		public void Fill(T value) { for (int i = 0; i < items.Count; i++) items[i] = value; }

		public Error Resize(int newSize)
		{
			if (newSize < items.Count) items.RemoveRange(newSize, items.Count - newSize);
			while (items.Count < newSize) items.Add(default);
			return Error.Ok;
		}

		public Array<T> Slice(int start) => Slice(start, items.Count - start);

		// A shallow copy of `length` elements from `start`.
		public Array<T> Slice(int start, int length)
		{
			if (start < 0 || start > items.Count) throw new ArgumentOutOfRangeException(nameof(start));
			if (length < 0 || length > items.Count) throw new ArgumentOutOfRangeException(nameof(length));
			return new Array<T>(items.GetRange(start, Math.Min(length, items.Count - start)));
		}

		public void CopyTo(T[] array, int arrayIndex) => items.CopyTo(array, arrayIndex);
		public IEnumerator<T> GetEnumerator() => items.GetEnumerator();
		IEnumerator IEnumerable.GetEnumerator() => items.GetEnumerator();

		object IList.this[int index] { get => items[index]; set => items[index] = (T)value; }
		bool IList.IsFixedSize => false;
		bool ICollection.IsSynchronized => false;
		object ICollection.SyncRoot => this;
		int IList.Add(object value) { items.Add((T)value); return items.Count - 1; }
		bool IList.Contains(object value) => value is T t && items.Contains(t);
		int IList.IndexOf(object value) => value is T t ? items.IndexOf(t) : -1;
		void IList.Insert(int index, object value) => items.Insert(index, (T)value);
		void IList.Remove(object value) { if (value is T t) items.Remove(t); }
		void ICollection.CopyTo(System.Array array, int index) => ((ICollection)items).CopyTo(array, index);
	}

	public sealed class Dictionary : IEnumerable<KeyValuePair<Variant, Variant>>
	{
		private readonly Dictionary<object, Variant> items = new();
		private readonly List<Variant> keys = new();

		public Variant this[Variant key]
		{
			get => items.TryGetValue(Key(key), out var value) ? value : throw new KeyNotFoundException(key.ToString());
			set { if (!items.ContainsKey(Key(key))) keys.Add(key); items[Key(key)] = value; }
		}

		public void Add(Variant key, Variant value) => this[key] = value;

		private static object Key(Variant key) => key.Obj is StringName s ? s.ToString() : key.Obj;

		public IEnumerator<KeyValuePair<Variant, Variant>> GetEnumerator()
		{
			foreach (var key in keys) yield return new KeyValuePair<Variant, Variant>(key, items[Key(key)]);
		}
		IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
	}
}
