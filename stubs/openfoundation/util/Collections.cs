// Stand-in for the foundation library, written from its callers: collection interfaces and classes
// over System.Collections (XPArrayList is an ArrayList, XPHashtable a Hashtable).
using System;
using System.Collections;

namespace com.dalrilia.openfoundation.util
{
	/// <summary>Forward-only enumerator: MoveNext, then GetCurrent.</summary>
	public interface IXPEnumerator
	{
		bool MoveNext();
		object GetCurrent();
	}

	public interface IXPCollection
	{
		int Add(object o);
		void Clear();
		bool Contains(object o);
		bool IsEmpty();
		int GetSize();
		object[] ToArray();
		IXPEnumerator GetEnumerator();
	}

	public interface IXPList : IXPCollection
	{
		object GetElement(int index);
		object SetElement(int index, object value);
		void Insert(int index, object value);
		object RemoveAt(int index);
		object[] ToArray(object[] arr);
	}

	public interface IXPDictionaryEntry
	{
		object GetKey();
		object GetValue();
	}

	public interface IXPDictionaryEnumerator : IXPEnumerator
	{
		IXPDictionaryEntry GetCurrentDictionaryEntry();
	}

	public interface IXPDictionary
	{
		object GetElement(object key);
		object PutElement(object key, object value);
		object RemoveElement(object key);
		bool ContainsKey(object key);
		int GetSize();
		IXPEnumerator GetKeys();
		IXPEnumerator GetElements();
		IXPDictionaryEnumerator GetEnumerator();
	}

	public interface IXPComparer
	{
		int compare(object o1, object o2);
	}

	/// <summary>IXPEnumerator over a .NET enumerator; also usable as a .NET enumerator (foreach).</summary>
	public class XPEnumerator : IXPEnumerator, IEnumerator
	{
		private readonly IEnumerator m_enum;

		public XPEnumerator(IEnumerator e)
		{
			m_enum = e;
		}

		public XPEnumerator(IEnumerable e) : this(e.GetEnumerator()) { }

		public virtual bool MoveNext()
		{
			return m_enum.MoveNext();
		}

		public virtual object GetCurrent()
		{
			return m_enum.Current;
		}

		public object Current
		{
			get { return GetCurrent(); }
		}

		public virtual void Reset()
		{
			m_enum.Reset();
		}
	}

	public class XPDictionaryEntry : IXPDictionaryEntry
	{
		private readonly object m_key;
		private readonly object m_value;

		public XPDictionaryEntry(object key, object value)
		{
			m_key = key;
			m_value = value;
		}

		public virtual object GetKey() { return m_key; }
		public virtual object GetValue() { return m_value; }
	}

	/// <summary>Dictionary enumerator: GetCurrent/GetCurrentDictionaryEntry give the entry; as a .NET
	/// enumerator (foreach) Current is a DictionaryEntry.</summary>
	public class XPDictionaryEnumerator : IXPDictionaryEnumerator, IDictionaryEnumerator
	{
		private readonly IDictionaryEnumerator m_enum;

		public XPDictionaryEnumerator(IDictionaryEnumerator e)
		{
			m_enum = e;
		}

		public virtual bool MoveNext() { return m_enum.MoveNext(); }
		public virtual object GetCurrent() { return GetCurrentDictionaryEntry(); }
		public virtual IXPDictionaryEntry GetCurrentDictionaryEntry()
		{
			DictionaryEntry de = m_enum.Entry;
			return new XPDictionaryEntry(de.Key, de.Value);
		}
		public object Current { get { return m_enum.Entry; } }
		public DictionaryEntry Entry { get { return m_enum.Entry; } }
		public object Key { get { return m_enum.Key; } }
		public object Value { get { return m_enum.Value; } }
		public void Reset() { m_enum.Reset(); }
	}

	[Serializable]
	public class XPArrayList : ArrayList, IXPList
	{
		public XPArrayList() { }
		public XPArrayList(int capacity) : base(capacity < 0 ? 0 : capacity) { }

		public virtual object GetElement(int index)
		{
			return this[index];
		}

		/// <summary>Replaces the element at index and gives back the previous one.</summary>
		public virtual object SetElement(int index, object value)
		{
			object old = this[index];
			this[index] = value;
			return old;
		}

		public virtual int GetSize()
		{
			return Count;
		}

		public virtual bool IsEmpty()
		{
			return Count == 0;
		}

		/// <summary>Removes the element at index and gives it back.</summary>
		public new virtual object RemoveAt(int index)
		{
			object old = this[index];
			base.RemoveAt(index);
			return old;
		}

		public virtual object[] ToArray(object[] arr)
		{
			if (arr == null || arr.Length < Count) arr = (object[])Array.CreateInstance(arr == null ? typeof(object) : arr.GetType().GetElementType(), Count);
			CopyTo(arr, 0);
			if (arr.Length > Count) arr[Count] = null;
			return arr;
		}

		public new virtual XPEnumerator GetEnumerator()
		{
			return new XPEnumerator(base.GetEnumerator());
		}

		IXPEnumerator IXPCollection.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override object Clone()
		{
			XPArrayList copy = (XPArrayList)MemberwiseCloneList();
			return copy;
		}

		private object MemberwiseCloneList()
		{
			XPArrayList copy;
			try
			{
				copy = (XPArrayList)Activator.CreateInstance(GetType(), true);
			}
			catch (MissingMethodException)
			{
				copy = new XPArrayList();
			}
			copy.AddRange(this);
			return copy;
		}

		public override string ToString()
		{
			System.Text.StringBuilder sb = new System.Text.StringBuilder("[");
			for (int i = 0; i < Count; i++)
			{
				if (i > 0) sb.Append(", ");
				sb.Append(this[i]);
			}
			return sb.Append("]").ToString();
		}
	}

	[Serializable]
	public class XPHashtable : Hashtable, IXPDictionary, IDictionary, IEnumerable
	{
		public const int ONLY_KEYS = 0;
		public const int ONLY_VALUES = 1;

		public XPHashtable() { }
		public XPHashtable(int capacity) : base(capacity < 0 ? 0 : capacity) { }
		protected XPHashtable(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context) { }

		/// <summary>The value for key, or null.</summary>
		public virtual object GetElement(object key)
		{
			return this[key];
		}

		/// <summary>Stores value under key and gives back the previous value (or null).</summary>
		public virtual object PutElement(object key, object value)
		{
			lock (SyncRoot)
			{
				object old = this[key];
				this[key] = value;
				return old;
			}
		}

		/// <summary>Removes key and gives back its value (or null).</summary>
		public virtual object RemoveElement(object key)
		{
			lock (SyncRoot)
			{
				object old = this[key];
				Remove(key);
				return old;
			}
		}

		public virtual int GetSize()
		{
			return Count;
		}

		public virtual bool IsEmpty()
		{
			return Count == 0;
		}

		public virtual IXPEnumerator GetKeys()
		{
			return new XPEnumerator(new ArrayList(Keys));
		}

		public virtual IXPEnumerator GetElements()
		{
			return new XPEnumerator(new ArrayList(Values));
		}

		/// <summary>Keys (ONLY_KEYS) or values (ONLY_VALUES) as an array.</summary>
		public virtual object[] GetArray(int which)
		{
			ICollection c = which == ONLY_VALUES ? Values : Keys;
			object[] arr = new object[c.Count];
			c.CopyTo(arr, 0);
			return arr;
		}

		/// <summary>The .NET enumerator of the entries (what foreach and IDictionary users get).</summary>
		protected virtual IDictionaryEnumerator GetBaseEnumerator()
		{
			return base.GetEnumerator();
		}

		public new virtual XPDictionaryEnumerator GetEnumerator()
		{
			return new XPDictionaryEnumerator(GetBaseEnumerator());
		}

		IDictionaryEnumerator IDictionary.GetEnumerator()
		{
			return GetBaseEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetBaseEnumerator();
		}

		IXPDictionaryEnumerator IXPDictionary.GetEnumerator()
		{
			return GetEnumerator();
		}

		public override object Clone()
		{
			XPHashtable copy;
			try
			{
				copy = (XPHashtable)Activator.CreateInstance(GetType(), true);
			}
			catch (MissingMethodException)
			{
				copy = new XPHashtable();
			}
			foreach (DictionaryEntry de in (IDictionary)this) copy[de.Key] = de.Value;
			return copy;
		}

		/// <summary>A thread-safe table sharing the storage of the given one.</summary>
		public static XPSynchronizedHashtable GetSynchronized(XPHashtable table)
		{
			return new XPSynchronizedHashtable(table);
		}
	}

	/// <summary>A thread-safe XPHashtable: every operation locks and goes to the underlying table.</summary>
	[Serializable]
	public class XPSynchronizedHashtable : XPHashtable
	{
		private readonly XPHashtable m_table;

		public XPSynchronizedHashtable() : this(new XPHashtable()) { }
		public XPSynchronizedHashtable(XPHashtable table)
		{
			m_table = table;
		}

		public override object SyncRoot { get { return m_table.SyncRoot; } }
		public override bool IsSynchronized { get { return true; } }
		public override int Count { get { lock (SyncRoot) return m_table.Count; } }
		public override object this[object key]
		{
			get { lock (SyncRoot) return m_table[key]; }
			set { lock (SyncRoot) m_table[key] = value; }
		}
		public override ICollection Keys { get { lock (SyncRoot) return new ArrayList(m_table.Keys); } }
		public override ICollection Values { get { lock (SyncRoot) return new ArrayList(m_table.Values); } }
		public override void Add(object key, object value) { lock (SyncRoot) m_table.Add(key, value); }
		public override void Clear() { lock (SyncRoot) m_table.Clear(); }
		public override bool Contains(object key) { lock (SyncRoot) return m_table.Contains(key); }
		public override bool ContainsKey(object key) { lock (SyncRoot) return m_table.ContainsKey(key); }
		public override bool ContainsValue(object value) { lock (SyncRoot) return m_table.ContainsValue(value); }
		public override void CopyTo(Array array, int index) { lock (SyncRoot) m_table.CopyTo(array, index); }
		public override void Remove(object key) { lock (SyncRoot) m_table.Remove(key); }
		protected override IDictionaryEnumerator GetBaseEnumerator()
		{
			lock (SyncRoot) return new Hashtable(m_table).GetEnumerator();
		}
		public override object Clone()
		{
			lock (SyncRoot) return new XPSynchronizedHashtable((XPHashtable)m_table.Clone());
		}
	}

	/// <summary>A dictionary whose enumeration is in key order.</summary>
	[Serializable]
	public class XPSortedDictionary : IXPDictionary
	{
		private readonly SortedList m_list = new SortedList();

		public virtual object GetElement(object key) { return m_list[key]; }
		public virtual object PutElement(object key, object value)
		{
			object old = m_list[key];
			m_list[key] = value;
			return old;
		}
		public virtual object RemoveElement(object key)
		{
			object old = m_list[key];
			m_list.Remove(key);
			return old;
		}
		public virtual bool ContainsKey(object key) { return m_list.ContainsKey(key); }
		public virtual int GetSize() { return m_list.Count; }
		public virtual IXPEnumerator GetKeys() { return new XPEnumerator(new ArrayList(m_list.Keys)); }
		public virtual IXPEnumerator GetElements() { return new XPEnumerator(new ArrayList(m_list.Values)); }
		public virtual IXPDictionaryEnumerator GetEnumerator() { return new XPDictionaryEnumerator(m_list.GetEnumerator()); }
	}

	public sealed class XPCollections
	{
		private class ComparerAdapter : IComparer
		{
			private readonly IXPComparer m_comp;
			public ComparerAdapter(IXPComparer comp) { m_comp = comp; }
			public int Compare(object a, object b) { return m_comp.compare(a, b); }
		}

		/// <summary>Sorts the list in place with the comparer (a stable merge sort).</summary>
		public static void Sort(IXPList list, IXPComparer comparer)
		{
			object[] arr = list.ToArray();
			MergeSort(arr, new ComparerAdapter(comparer));
			for (int i = 0; i < arr.Length; i++) list.SetElement(i, arr[i]);
		}

		private static void MergeSort(object[] arr, IComparer comp)
		{
			if (arr.Length < 2) return;
			object[] tmp = new object[arr.Length];
			for (int width = 1; width < arr.Length; width *= 2)
			{
				for (int lo = 0; lo < arr.Length; lo += 2 * width)
				{
					int mid = Math.Min(lo + width, arr.Length), hi = Math.Min(lo + 2 * width, arr.Length);
					int i = lo, j = mid, k = lo;
					while (i < mid && j < hi) tmp[k++] = comp.Compare(arr[i], arr[j]) <= 0 ? arr[i++] : arr[j++];
					while (i < mid) tmp[k++] = arr[i++];
					while (j < hi) tmp[k++] = arr[j++];
				}
				Array.Copy(tmp, arr, arr.Length);
			}
		}
	}

	public sealed class XPArray
	{
		public static void Copy(Array src, int srcIndex, Array dst, int dstIndex, int length)
		{
			Array.Copy(src, srcIndex, dst, dstIndex, length);
		}

		public static void Sort(Array arr)
		{
			Array.Sort(arr);
		}
	}
}
