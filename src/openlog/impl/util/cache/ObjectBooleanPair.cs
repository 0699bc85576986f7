/*
 * Immutable pair returned by the cache define methods; OLSendManager reads the boolean as whether
 * the object was newly created.
 */
namespace com.dalrilia.openlog.impl.util.cache
{
	public class ObjectBooleanPair
	{
		private OLObject m_obj;
		private bool m_bool;

		internal ObjectBooleanPair(OLObject obj, bool b)
		{
			m_obj = obj;
			m_bool = b;
		}

		public virtual OLObject getObject()
		{
			return m_obj;
		}
		public virtual bool getBoolean()
		{
			return m_bool;
		}
	}
}
