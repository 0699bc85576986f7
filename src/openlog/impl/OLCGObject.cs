using com.dalrilia.openkernel.log;

namespace com.dalrilia.openlog.impl
{
	// This class is the base class of OpenLog groups and components.

	public abstract class OLCGObject : OLObject
	{
		/// <summary>
		/// Set by the subclass constructor from the owning application handle.
		/// </summary>
		protected SenderApplication m_owningApplication = null;

		// These functions must be overridden by all subclasses.

		abstract public bool isComponent();
		abstract public bool isGroup();

		public virtual SenderApplication getOwningApplication()
		{
			return m_owningApplication;
		}

		// This function enables a given logging level, only called when a flag set message
		// is received from the receiver.

		abstract public void enableLoggingLevel(IOKLogLevel level, bool enable);
	}
}
