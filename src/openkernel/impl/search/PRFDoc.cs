/*
 * Wraps one client library document and forwards most calls straight to it, changing only the
 * language argument and the numeric field kind on the way. Equality and hashing use the id and
 * type, and GetKey gives the document set the key it files the proxy under. Numeric setters choose
 * the kind with two flags: Int32 or float, and mmap or not.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// A document of a document set, built to be indexed or brought back by a query. Two documents are equal when
	/// their ids and types are.
	/// </summary>
	public class PRFDoc : PRFProxy, ISearchDoc
	{
		internal IRFDoc _peer;

		public PRFDoc(IRFDoc peer)
		{
			_peer = peer;
		}

		/// <summary>Key under which the document set keeps this proxy.</summary>
		internal virtual PRFDocKey GetKey()
		{
			// The id goes first here, while PRFDocKey's two-argument constructor puts type into
			// its first slot; PRFMappingDoc overrides this with its own three-part key.
			return new PRFDocKey(_peer.GetId(), _peer.GetType());
		}

		override public void Free()
		{
		}

		public override bool Equals(object obj)
		{
			ISearchDoc d = obj as ISearchDoc;
			// Compares with any ISearchDoc, not only PRFDoc; string == compares values, so proxies
			// of two different library documents with the same id and type are equal.
			return d != null && d.GetId() == GetId() && d.GetType() == GetType();
		}

		public override int GetHashCode()
		{
			// A null id or type hashes as the empty string, so a document with neither still gets
			// a hash, and equal documents get equal hashes as Equals requires.
			return (GetId() ?? "").GetHashCode() ^ (GetType() ?? "").GetHashCode();
		}

		public virtual string GetId() { return _peer.GetId(); }
		/// <summary>
		/// The new modifier hides object.GetType, so calls made through an object reference still
		/// get the runtime type rather than the document type.
		/// </summary>
		public new virtual string GetType() { return _peer.GetType(); }

		/// <summary>The server has one partition.</summary>
		public virtual int GetPartitionID() { return 0; }
		public virtual string GetNodeName() { return _peer.GetNodeName(); }
		public virtual void RemoveField(string fieldName) { _peer.RemoveField(fieldName); }
		public virtual bool FieldExists(string fieldName) { return _peer.Find(fieldName) != null; }

		private bool Is(string fieldName, string kind, bool? mmap)
		{
			IRFField f = _peer.Find(fieldName);
			// A null kind accepts any numeric field; otherwise the field's Kind must match, "i" or
			// "f". A null mmap ignores the flag. For example Is(name, "i", true) is true only for
			// an Int32 field stored with mmap.
			return f != null && (kind == null ? f.IsNumeric : f.Kind == kind) && (mmap == null || f.MMap == mmap.Value);
		}

		public virtual bool FieldIsNumeric(string fieldName) { return Is(fieldName, null, null); }
		public virtual bool FieldIsInt32Numeric(string fieldName) { return Is(fieldName, "i", null); }
		public virtual bool FieldIsFloatNumeric(string fieldName) { return Is(fieldName, "f", null); }
		public virtual bool FieldIsInt32MMapNumeric(string fieldName) { return Is(fieldName, "i", true); }
		public virtual bool FieldIsFloatMMapNumeric(string fieldName) { return Is(fieldName, "f", true); }
		public virtual string GetField(string fieldName) { return _peer.GetField(fieldName); }

		/// <summary>"--" stands for no language.</summary>
		private static string Lang(string language)
		{
			// Every method that takes a language runs it through here; any other value, null
			// included, passes unchanged.
			return language == "--" ? null : language;
		}

		public virtual void AddTokens(string fieldName, string rawTokenString) { _peer.AddTokens(fieldName, rawTokenString, null); }
		public virtual void AddTokens(string fieldName, string rawTokenString, string language) { _peer.AddTokens(fieldName, rawTokenString, Lang(language)); }
		public virtual void AppendTokens(string fieldName, string rawTokenString) { _peer.AppendTokens(fieldName, rawTokenString); }
		public virtual void SetLanguage(string fieldName, string language) { Call(() => _peer.SetLanguage(fieldName, Lang(language))); }
		public virtual void AddPhrase(string fieldName, string rawTokenString, string language) { _peer.AddPhrase(fieldName, rawTokenString, Lang(language)); }
		public virtual void AppendPhrase(string fieldName, string rawTokenString) { _peer.AppendPhrase(fieldName, rawTokenString); }
		public virtual void AddExternalTokens(string fieldName, string fileName) { _peer.AddExternalTokens(fieldName, fileName, null); }
		public virtual void AddExternalTokens(string fieldName, string fileName, string language) { _peer.AddExternalTokens(fieldName, fileName, Lang(language)); }
		public virtual void Summarize(string destFieldName, string sourceFieldName, int maxLen) { Call(() => _peer.Summarize(destFieldName, sourceFieldName, maxLen)); }
		public virtual string GetSummary(string fieldName) { return _peer.GetSummary(fieldName); }
		public virtual string GetExternalFilePath(string fieldName) { return _peer.GetExternalFilePath(fieldName); }
		/// <summary>
		/// SetNumericField and SetFloatNumericField send the same flags, so both store a plain
		/// float; the third argument picks Int32, the fourth mmap.
		/// </summary>
		public virtual void SetNumericField(string fieldName, float value) { _peer.SetNumericField(fieldName, value, false, false); }
		public virtual void SetFloatNumericField(string fieldName, float value) { _peer.SetNumericField(fieldName, value, false, false); }
		public virtual void SetInt32NumericField(string fieldName, int value) { _peer.SetNumericField(fieldName, value, true, false); }
		public virtual void SetFloatMMapNumericField(string fieldName, float value) { _peer.SetNumericField(fieldName, value, false, true); }
		public virtual void SetInt32MMapNumericField(string fieldName, int value) { _peer.SetNumericField(fieldName, value, true, true); }
		public virtual void RemoveFieldFromServer(string fieldName) { _peer.RemoveFieldFromServer(fieldName); }
		public virtual float GetNumericField(string fieldName) { return Call(() => (float)_peer.GetNumericField(fieldName)); }
		public virtual float GetFloatNumericField(string fieldName) { return Call(() => (float)_peer.GetNumericField(fieldName)); }
		public virtual int GetInt32NumericField(string fieldName) { return Call(() => (int)_peer.GetNumericField(fieldName)); }
		public virtual string[] GetFieldNames() { return _peer.GetFieldNames(); }
		public virtual string[] GetTags() { return _peer.GetTags(); }

		/// <summary>Adds a target input with the default weight to a mapping document.</summary>
		protected void AddSynonym(string target)
		{
			AddSynonym(target, 1.0f);
		}

		protected void AddSynonym(string target, float weight)
		{
			((IRFMappingDoc)_peer).AddTarget(target, weight);
		}
	}
}
