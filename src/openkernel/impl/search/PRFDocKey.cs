namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// Key of a document proxy in a document set: id and type, or for a mapping document its type, key field and
	/// namespace.
	/// </summary>
	public class PRFDocKey
	{
		private readonly string _a, _b, _c;

		public PRFDocKey(string id, string type) : this(type, id, null)
		{
		}

		public PRFDocKey(string type, string keyfield, string nameSpace)
		{
			_a = type;
			_b = keyfield;
			_c = nameSpace;
		}

		public override bool Equals(object obj)
		{
			PRFDocKey k = obj as PRFDocKey;
			return k != null && k._a == _a && k._b == _b && k._c == _c;
		}

		public override int GetHashCode()
		{
			return (_a ?? "").GetHashCode() ^ (_b ?? "").GetHashCode() * 31 ^ (_c ?? "").GetHashCode() * 17;
		}
	}
}
