using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Represents a single entity in the PTAccessList.  It provides access to the 
	/// individual entity's access level, ID, and class ID as well as methods to set
	/// the access level.
	/// </summary>
	public class PTAccessListEntry : PTBasePersist, IPTAccessListEntry
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Core, typeof(PTAccessListEntry));

		public const string PB_KEY_ACCESSLEVEL = "ACCESS";
		public const string PB_KEY_CLASSID	  = "CLASS";
		public const string PB_KEY_OBJECTID	  = "ID";
		public const string PB_KEY_READONLY   = "RO";

		private string m_Name;

		private int m_AccessLevel;
		private int  m_ClassID;
		private int  m_ObjectID;
        private bool m_Immutable;


        /// <summary>
        /// Sets default values for the internal variables and creates a new PTAccessListEntry object.
        /// </summary>
        public PTAccessListEntry()
        {
            this.m_ClassID = 0;
            this.m_ObjectID = 0;
            this.m_AccessLevel = 0;
            this.m_Name = "";
            this.m_Immutable = false;
        }

        /// <summary>
        /// Sets internal class and object IDs and the access level.  Makes a new PTAccessListEntry object.
        /// </summary>
        /// <param name="classID"></param>
        /// <param name="objectID"></param>
        /// <param name="accessLevel"></param>
        /// <param name="name"></param>
        /// <param name="immutable"></param>
        public PTAccessListEntry(int classID, int objectID, int accessLevel, string name, bool immutable)
        {
		    this.m_ClassID = classID;
		    this.m_ObjectID = objectID;
		    this.m_AccessLevel = accessLevel;
            this.m_Immutable = immutable;
		    if(null != name)
			    this.m_Name = name;
		    else
			    this.m_Name = "";
	    }

        /// <summary>
        /// Serializes internal data or deserializes internal data depending on the value of the storing argument
        /// </summary>
        /// <param name="bag">A property bag to store to or load from.</param>
        /// <param name="storing">If true, the object will be stored, if false, the object will be loaded.</param>
        public override void Serialize(IXPPropertyBag bag, bool storing)
        {
		    if(storing)
		    {
                PXINT_SAVE(bag, PB_KEY_ACCESSLEVEL, this.m_AccessLevel);
			    PXINT_SAVE(bag, PB_KEY_CLASSID, this.m_ClassID);
			    PXINT_SAVE(bag, PB_KEY_OBJECTID, this.m_ObjectID);
                PXINT_SAVE(bag, PB_KEY_READONLY, m_Immutable ? 1 : 0);
		    }
		    else
		    {
			    // A load is refused while the entry is read-only, so a stored read-only entry
			    // cannot be replaced by reading another bag into it; the check uses the flag as it
			    // stood before this load.
			    if(this.m_Immutable)
			    {
				    ThrowException("Can't overwrite a readonly ACL entry!", -2147024891);
			    }
			    // The name is not part of the stored form, so every load leaves it empty; callers
			    // that need it must set it again afterwards.
			    this.m_Name = "";
                this.m_AccessLevel = PXINT_LOAD(bag, PB_KEY_ACCESSLEVEL, 0);
			    this.m_ObjectID = PXINT_LOAD(bag, PB_KEY_OBJECTID, 0);
			    this.m_ClassID = PXINT_LOAD(bag, PB_KEY_CLASSID, 0);
                // The read-only flag is stored as an int, 1 or 0; any non-zero value loads as
                // true.
                this.m_Immutable = PXINT_LOAD(bag, PB_KEY_READONLY, 0) != 0;
		    }
	    }

        /// <summary>
        /// Returns the Name of this object.  All objects can have an internal Name, even if they do not have an internal description.
        /// </summary>
        /// <returns></returns>
        public virtual string GetName()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return m_Name;
                }
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.GetName");
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
	    }
        /// <summary>
        /// Sets the Name for this object.  All objects can have an internal Name, even if they do not have an internal description.
        /// </summary>
        /// <param name="name">The name to set to this object.</param>
        public virtual void SetName(string name)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    this.m_Name = name;
                }
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.SetName", "name", name);
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
        }

        /// <summary>
        /// Gets the class ID for this object.
        /// </summary>
        /// <returns></returns>
        public virtual int GetClassID()
        {
            try
            {
                return this.m_ClassID;
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.GetClassID");
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
	    }

        /// <summary>
        /// Gets the object ID for this object.
        /// </summary>
        /// <returns></returns>
        public virtual int GetObjectID()
        {
            try
            {
                return this.m_ObjectID;
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.GetObjectID");
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
	    }

        /// <summary>
        /// Gets the internal access level for this object.
        /// </summary>
        /// <returns></returns>
        public virtual int GetAccessLevel()
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    return this.m_AccessLevel;
                }
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.GetAccessLevel");
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
	    }

        /// <summary>
        /// Sets the internal access level for this object.
        /// </summary>
        /// <param name="accessLevel"></param>
        public virtual void SetAccessLevel(int accessLevel)
        {
            try
            {
                lock (this.GetSynchronizeLock())
                {
                    // Read-only entries reject access changes, except the single entry with class
                    // ID 2 and object ID 51, which may be changed even when read-only.
                    if ((2 != m_ClassID
                        || 51 != m_ObjectID)
                        && m_Immutable)
                    {
                        ThrowException("Read only ACL entry", -2147024891);
                    }

                    // Only 1, 3, 7 and 15 are accepted; each one adds a bit to the one before (1,
                    // then 1|2, then 1|2|4, then 1|2|4|8). Zero, negative values and other
                    // combinations such as 5 throw.
                    switch (accessLevel)
                    {
                        //reject the zero and negative access levels
                        case 1:
                        case 3:
                        case 7:
                        case 15:
                            break;
                        default:
                            {
                                ThrowException("Invalid access level.", -2147024809);
                                break;
                            };
                    }
                    // Reached only when the level passed the check above, because ThrowException
                    // does not return here.
                    this.m_AccessLevel = accessLevel;

                    // Marks the entry for saving; without this the new level would not be written
                    // back.
                    this.SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.SetAccessLevel", "accessLevel", accessLevel);
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
	    }

        /// <summary>
        /// Gets the internal Readonly variable.
        /// </summary>
        /// <returns></returns>
        public virtual bool GetReadOnly()
        {
            try
            {
                if (!m_Immutable)
                {
                    return false;
                }
                
                return true;
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "PTAccessListEntry.GetReadOnly");
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
	    }

        /// <summary>
        /// Sets the internal Readonly variables.  Indicates to the cache manager that this object needs to be saved when its last user disconnects.
        /// </summary>
        /// <param name="bReadOnly"></param>
        public virtual void SetReadOnly(bool bReadOnly)
        {
            try
            {
                // No lock is taken here, unlike the name and access-level setters. The entry is
                // marked dirty so the new flag is saved with the other fields.
                m_Immutable = bReadOnly;
                SetDirty(true);
            }
            catch (Exception e)
            {
                string errorString = Global.DescribeFuncForError(e, "SetReadOnly", "bReadOnly", bReadOnly);
                logger.Warn(e, errorString);
                throw XPException.GetInstance(errorString, e);
            }
        }

        /// <summary>
        /// Converts the stored access level using the class ID passed in, not the entry's own
        /// m_ClassID, and marks the entry dirty. There is no read-only check, so read-only entries
        /// are converted too.
        /// </summary>
        public virtual void UpgradeObject(int iClassID)
        {
            m_AccessLevel = com.dalrilia.server.impl.admin.PTUpgradeManager.Convert45SecurityTo50(m_AccessLevel, iClassID);

            this.SetDirty(true);
        }
	}
}
