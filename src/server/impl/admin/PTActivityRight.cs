/*
 * Holds one activity right (name, description, URI and activity ID) and moves it between a
 * migration element and stored list data. The constructor ties the object to a UUID: for an
 * existing right it looks the UUID up by class 6 and the activity ID, and for a new one it starts
 * empty. Export writes a BASE block (UUID, name, description, class ID) and then a PTACTIVITYRIGHT
 * block (URI). Import reads the same blocks in the same order, and StoreObject then persists the
 * fields. Every interface method logs a failure as a warning and rethrows it wrapped in an
 * XPException.
 */
using System;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.admin
{
	/// <summary>
	/// Implementation of ActivityRight Object
	/// </summary>
	public class PTActivityRight :
		PTBase, IPTMigratable, IPTUnknown
	{
		/// <summary>
		/// The newlyCreated flag decides two things: whether a UUID must already exist here, and
		/// whether StoreObject later adds a list item or updates the one with this activity ID.
		/// </summary>
		public PTActivityRight(InternalSession internalSession, String name, String description, String URI, int activityID, bool newlyCreated)
		{
			this.m_InternalSession  = internalSession;
			this.m_name			    = name;
			this.m_description	    = description;
			this.m_URI				= URI;
			this.m_activityID		= activityID;

			this.m_newlyCreated     = newlyCreated;
			if( !newlyCreated )
			{
				// The UUID is looked up under class 6, the same class ID that Export writes and
				// that StoreObject registers for new rights.
				this.m_objectUUID = PTMigrationManager.RetrieveObjectUUID(internalSession, 6, activityID);
				if( this.m_objectUUID == null )
				{
					// An existing right with no recorded UUID is rejected at construction, so a
					// half-built object is never returned.
					throw ThrowException(Global.ReplaceTokens("PTActivityRight(): Could not obtain UUID for activity {0}", activityID), -2147205120);
				}
			}
			else
				this.m_objectUUID = "";
		}

		#region IPTMigratable Members

		public virtual IPTMigrationElement Export(IXPPropertyBag migrationConfigBag)
		{
			try
			{
				// The shared synchronize lock makes the field reads for both blocks one consistent
				// snapshot.
				Object synchronizeObject = this.GetSynchronizeLock();
				lock( synchronizeObject )
				{
					//create base element
					IPTMigrationElement root = MigrationHelpers.PTCreateEmptyMigrationElement(this.m_InternalSession);
					bool complexElement = true;

					//base element
					root.BeginComplexElement("BASE", complexElement);

					MigrationHelpers.PXSTRING_SAVE(root, "UUID",        m_objectUUID);
					MigrationHelpers.PXSTRING_SAVE(root, "NAME",        m_name);
					MigrationHelpers.PXSTRING_SAVE(root, "DESCRIPTION", m_description);
					// The class ID is written inside BASE and agrees with GetObjectClass.
					root.SetClassID(6);
					root.EndComplexElement("BASE");

					//activity right element
					root.BeginComplexElement("PTACTIVITYRIGHT", complexElement);
					MigrationHelpers.PXSTRING_SAVE(root, "URI",	       m_URI);
					root.EndComplexElement("PTACTIVITYRIGHT");

					return root;
				} // lock
			} // try
			catch (Exception x)
			{
				// The error text names the failing function and the config bag it was given.
				string exceptionMessage = Global.DescribeFuncForError(x, "PTActivityRight.Export", "migrationConfigBag", migrationConfigBag);
				LOG.Warn(x, exceptionMessage);
				throw XPException.GetInstance(exceptionMessage, x);
			}
		}

		public virtual int GetObjectClass()
		{
			try
			{
				return 6;
			}
			catch( Exception x )
			{
				String m = Global.DescribeFuncForError(x, "PTActivityRight.GetObjectClass");
				LOG.Warn(x, m);
				throw XPException.GetInstance(m, x);
			}
		}

		public virtual String GetObjectUUID()
		{
			try
			{
				Object synchronizeObject = this.GetSynchronizeLock();
				lock( synchronizeObject )
				{
					return m_objectUUID;
				}
			}
			catch( Exception x )
			{
				String exceptionMessage = Global.DescribeFuncForError(x,"PTActivityRight.GetObjectUUID");
				LOG.Warn(x, exceptionMessage);
				throw XPException.GetInstance(exceptionMessage, x);
			}
		}

		public virtual void Import(IPTMigrationElement migrationElement, IXPPropertyBag migrationConfigBag)
		{
			try
			{
				Object synchronizeObject = this.GetSynchronizeLock();
				lock( synchronizeObject )
				{
					bool complexElement = false;

					//base element
					migrationElement.BeginComplexElement("BASE", complexElement);
					// All fields are read under the lock, so a concurrent Export or StoreObject
					// sees either all old values or all new ones.
					m_objectUUID	 = MigrationHelpers.PXSTRING_LOAD(migrationElement, "UUID",        m_objectUUID	  );
					m_name			 = MigrationHelpers.PXSTRING_LOAD(migrationElement, "NAME",        m_name		  );
					m_description	 = MigrationHelpers.PXSTRING_LOAD(migrationElement, "DESCRIPTION", m_description );
					migrationElement.EndComplexElement("BASE");

					//activity right element
					migrationElement.BeginComplexElement("PTACTIVITYRIGHT", complexElement);
					m_URI			 = MigrationHelpers.PXSTRING_LOAD(migrationElement, "URI",         m_URI          );
					migrationElement.EndComplexElement("PTACTIVITYRIGHT");
				}
			}
			catch( Exception x )
			{
				String exceptionMessage = Global.DescribeFuncForError(x, "PTActivityRight.Import", "migrationElement", migrationElement, "migrationConfigBag", migrationConfigBag);
				LOG.Warn(x, exceptionMessage);
				throw XPException.GetInstance(exceptionMessage, x);
			}
		}

		public virtual void SetObjectUUID(String strObjectUUID)
		{
			try
			{
				throw ThrowException("Not implemented", -2147467263);
			}
			catch( Exception x )
			{
				String exceptionMessage = Global.DescribeFuncForError(x, "PTActivityRight.SetObjectUUID", "strObjectUUID", strObjectUUID);
				LOG.Warn(x, exceptionMessage);
				throw XPException.GetInstance(exceptionMessage, x);
			}
		}

		public virtual void StoreObject()
		{
			try
			{
				Object synchronizeObject = this.GetSynchronizeLock();
				lock( synchronizeObject )
				{
					// List manager 55 stores activity rights as rows of keyed values.
					IPTListManager listMgr = (IPTListManager)this.m_InternalSession.GetSession().OpenGlobalObject( 55, false );

					const int items = 3;
					// Row 0 holds the property keys and row 1 holds the values, paired by column.
					// For example, column 1 pairs key 32 with m_description.
					Object[][] itemArray = new Object[2][];
					for( int i=0; i<2; i++ )
					{
						itemArray[i] = new Object[items];
					}

					itemArray[0][0] = 16;
					itemArray[1][0] = m_name;
					itemArray[0][1] = 32;
					itemArray[1][1] = m_description;
					itemArray[0][2] = 65536;
					itemArray[1][2] = m_URI;

					if( m_newlyCreated )
					{
						// AddItem returns the new item's ID, which replaces m_activityID.
						// Registering the UUID under that ID lets a later constructor call with
						// newlyCreated false find it.
						m_activityID = listMgr.AddItem(itemArray);
						IOKDBTransaction tx = null;
						PTMigrationManager.AddObjectUUID(this.m_InternalSession, tx, 6, m_activityID, m_objectUUID, false);
					}
					else
					{
						// An existing right is overwritten in place by its activity ID with the
						// three key/value pairs.
						listMgr.SetItem(m_activityID, itemArray);
					}
				}
			}
			catch( Exception x )
			{
				string exceptionMessage = Global.DescribeFuncForError(x, "PTActivityRight.StoreObject");
				LOG.Warn(x, exceptionMessage);
				throw XPException.GetInstance(exceptionMessage, x);
			}
		}
		#endregion

		private String				m_name			 = null;
		private String				m_description	 = null;
		private String				m_URI			 = null;
		/// <summary>
		/// This stays 0 for a new right until StoreObject assigns the ID returned by AddItem.
		/// </summary>
		private int					m_activityID	 = 0;
		private String				m_objectUUID	 = null;
		private InternalSession	m_InternalSession = null;
		private bool				m_newlyCreated	 = false;

		/// <summary>
		/// The logger is shared by all instances and records every wrapped failure at warning
		/// level.
		/// </summary>
		private static readonly OpenLogger LOG = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTActivityRight));
	}
}
