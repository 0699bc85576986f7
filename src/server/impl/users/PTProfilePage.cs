/*
 * Holds a profile page's section list, private flag and position, and moves them between memory,
 * the property bag store and migration elements. Setters replace a field and mark the object
 * dirty. Serialize reads or writes the three values under fixed keys. Export and Import write and
 * read the same values plus section references, both under the object's synchronize lock.
 * m_Sections holds section object IDs; Export turns them into references and Import turns
 * references back into IDs.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.users
{
	public class PTProfilePage : PTBaseObject, IPTProfilePage, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.User, typeof(PTProfilePage));

		/// <summary>
		/// Holds section object IDs. The constructor starts it as an empty array, so its Length can
		/// be read before any load.
		/// </summary>
		private object[] m_Sections;

		private bool m_IsPrivate;

		private int m_Position;

		public PTProfilePage(IInternalManagedObjectServerContext sc, InternalSession internalSession) : base(sc, internalSession)
		{
			this.m_Sections = new object[0];
		}

		public virtual object[] GetChildSections()
		{
			try
			{
				// Returns a new array with the same entries, so a caller changing the result does
				// not alter m_Sections.
				object[] array = new object[this.m_Sections.Length];
				for (int i = 0; i < array.Length; i++)
				{
					array[i] = this.m_Sections[i];
				}
				return array;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.GetChildSections"
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual void SetChildSections(object[] childSections)
		{
			try
			{
				// Keeps the caller's array as the same reference, with no copy or null check.
				// GetChildSections, Export and Serialize all read it later.
				this.m_Sections = childSections;
				this.SetDirty(true);
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.SetChildSections",
					"childSections",
					childSections
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual bool GetIsPrivate()
		{
			try
			{
				return this.m_IsPrivate;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.GetIsPrivate"
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual void SetIsPrivate(bool isPrivate)
		{
			try
			{
				this.m_IsPrivate = isPrivate;
				this.SetDirty(true);
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.SetIsPrivate",
					"isPrivate",
					isPrivate
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual int GetPosition()
		{
			try
			{
				return this.m_Position;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.GetPosition"
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public virtual void SetPosition(int position)
		{
			try
			{
				this.m_Position = position;
				this.SetDirty(true);
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.SetPosition",
					"position",
					position
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}

		public override int GetClassID()
		{
			int result;
			try
			{
				// Always 59; the try block can never fail.
				result = 59;
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.GetClassID"
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
			return result;
		}

		public override IPTMigrationElement Export(IXPPropertyBag spMigrationConfigBag)
		{
			lock (this.GetSynchronizeLock())
			{
				IPTMigrationElement iPTMigrationElement = MigrationHelpers.PTCreateEmptyMigrationElement(this.GetInternalSession());
				bool isMigrationTopLevelElement = true;
				base.ExportBasic(iPTMigrationElement, spMigrationConfigBag);
				iPTMigrationElement.BeginComplexElement("PTPROFILEPAGE", isMigrationTopLevelElement);
				// The flag is saved as an integer through ToInteger. Each section ID becomes a
				// reference with dependency type 33 and class ID 60.
				MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "POSITION", this.m_Position);
				MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "ISPRIVATE", XPConvert.ToInteger(this.m_IsPrivate));
				int num = this.m_Sections.Length;
				XPArrayList xPArrayList = new XPArrayList();
				for (int i = 0; i < num; i++)
				{
					int integer = XPConvert.ToInteger(this.m_Sections[i]);
					MigrationReference migrationReference = new MigrationReference();
					migrationReference.SetDependencyType(33);
					migrationReference.SetClassID(60);
					migrationReference.SetObjectID(integer);
					xPArrayList.Add(migrationReference);
				}
				// An empty list writes no PT_PROFILEPAGE_SECTIONS entry at all. Importing that
				// element into a page leaves whatever sections that page already has.
				if (xPArrayList.GetSize() > 0)
				{
					MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE(iPTMigrationElement, "PT_PROFILEPAGE_SECTIONS", xPArrayList);
				}
				iPTMigrationElement.EndComplexElement("PTPROFILEPAGE");
				return iPTMigrationElement;
			}
		}

		/// <summary>
		/// Without section references the current sections are kept.
		/// </summary>
		public override void Import(IPTMigrationElement spME, IXPPropertyBag spMigrationConfigBag)
		{
			lock (this.GetSynchronizeLock())
			{
				bool isMigrationTopLevelElement = false;
				base.ImportBasic(spME, spMigrationConfigBag);
				spME.BeginComplexElement("PTPROFILEPAGE", isMigrationTopLevelElement);
				// Each value falls back to the current field when it is missing, so absent entries
				// leave the page as it was.
				this.m_Position = MigrationHelpers.PXINT_LOAD(spME, "POSITION", this.m_Position);
				this.m_IsPrivate = XPConvert.ToBoolean(MigrationHelpers.PXINT_LOAD(spME, "ISPRIVATE", XPConvert.ToInteger(this.m_IsPrivate)));
				MigrationReference[] array = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD(spME, "PT_PROFILEPAGE_SECTIONS");
				if (array != null && array.Length > 0)
				{
					IPTSession session = base.GetServerContext().GetSession();
					IPTObjectManager profileSections = session.GetProfileSections();
					// Only the object IDs are kept from the references, and the array is replaced
					// rather than merged with the old one.
					this.m_Sections = new object[array.Length];
					for (int i = 0; i < array.Length; i++)
					{
						this.m_Sections[i] = array[i].GetObjectID();
					}
				}
				spME.EndComplexElement("PTPROFILEPAGE");
			}
		}

		public override void Serialize(IXPPropertyBag bag, bool storing)
		{
			try
			{
				base.Serialize(bag, storing);
				if (storing)
				{
					// Writes the position, the flag as an integer and the section array under the
					// same keys that Export uses.
					PTBasePersist.PXINT_SAVE(bag, "POSITION", this.m_Position);
					PTBasePersist.PXINT_SAVE(bag, "ISPRIVATE", XPConvert.ToInteger(this.m_IsPrivate));
					PTBasePersist.PXARRAY1D_SAVE(bag, "PT_PROFILEPAGE_SECTIONS", this.m_Sections);
				}
				else
				{
					this.m_Position = PTBasePersist.PXINT_LOAD(bag, "POSITION", this.m_Position);
					// Unlike Import, a missing ISPRIVATE loads as 0 (false) instead of keeping the
					// current flag. Position and sections still fall back to their current values.
					int value = PTBasePersist.PXINT_LOAD(bag, "ISPRIVATE", 0);
					this.m_IsPrivate = XPConvert.ToBoolean(value);
					this.m_Sections = PTBasePersist.PXARRAY1D_LOAD(bag, "PT_PROFILEPAGE_SECTIONS", this.m_Sections);
				}
			}
			catch (System.Exception ex)
			{
				string message = Global.DescribeFuncForError(ex, new object[]
				{
					"PTProfilePage.Serialize",
					"bag",
					bag,
					"storing",
					storing
				});
				PTProfilePage.logger.Warn(ex, message);
				throw XPException.GetInstance(message, ex);
			}
		}
	}
}
