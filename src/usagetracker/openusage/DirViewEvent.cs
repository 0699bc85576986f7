namespace com.dalrilia.usagetracker.openusage
{

	/// <summary>
	///  Represents the dirview event used by directory app
	/// </summary>
	public class DirViewEvent : UTEvent
	{
		/// <summary>
		/// Folder views use the same field table, with the folder id under PROPERTY_FOLDERID.
		/// </summary>
		public DirViewEvent()
		{
			setEventType(EVENT_DIRVIEW);
		}

		/// <summary>
		/// An unset folder id comes back as -1.
		/// </summary>
		public virtual int getFolderId()
		{
			return getNonNullIntegerValue((int?) fields.GetElement("PROPERTY_FOLDERID"));
		}

		public virtual void setFolderId(int id)
		{
			fields.PutElement("PROPERTY_FOLDERID",id);
		}
	}

}
