/*
 * Adds mapping-specific reads and writes on top of PRFDoc, each going through a cast of the
 * inherited peer to IRFMappingDoc.
 */
using System;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.search;
namespace com.dalrilia.openkernel.impl.search
{
	/// <summary>
	/// A best bet, alias, related or parameter document: its key field is the input it maps, within a namespace.
	/// </summary>
	public partial class PRFMappingDoc
	{
		/// <summary>
		/// The field name getters return these constants, not values read from the document.
		/// </summary>
		public const string KEY_FIELD = "@input", NAMESPACE_FIELD = "@ns", TARGET_FIELD = "@target";

		public PRFMappingDoc(IRFMappingDoc peer) : base(peer)
		{
		}

		private IRFMappingDoc Mapping { get { return (IRFMappingDoc)_peer; } }

		internal override PRFDocKey GetKey()
		{
			// Mapping kind, input and namespace fill the three-part key, so two mapping documents
			// share a key only when all three match.
			return new PRFDocKey(Mapping.Mapping, Mapping.Input, Mapping.NameSpace);
		}

		public virtual String GetKeyField() { return Mapping.Input; }
		public virtual String GetNameSpace() { return Mapping.NameSpace; }
		public virtual String GetKeyFieldName() { return KEY_FIELD; }
		public virtual String GetNameSpaceFieldName() { return NAMESPACE_FIELD; }
		public virtual String GetTargetFieldName() { return TARGET_FIELD; }

		public virtual void AddBestBetTarget(String id, String type, float weight)
		{
			Mapping.AddBestBetTarget(id, type, weight);
		}

		/// <summary>
		/// Value, default and hard limits belong to a parameter document; AddParameterDoc fills
		/// them from the server.
		/// </summary>
		public virtual long GetValue() { return Mapping.Value; }
		public virtual long GetDefaultValue() { return Mapping.DefaultValue; }
		public virtual long GetHardMin() { return Mapping.HardMin; }
		public virtual long GetHardMax() { return Mapping.HardMax; }
		public virtual String GetDescription() { return Mapping.Description; }

		public virtual void SetValue(long value)
		{
			Call(() => Mapping.SetValue(value));
		}
	}
}
