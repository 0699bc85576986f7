/*
 * Holds the persisted state of a directory filter object: an operator code, a pass-unindexed
 * setting, a text search string and an optional property-filter item. Setters validate their input
 * and mark the object dirty so the base object's storage picks up the change. Serialize writes
 * this state to a property bag and reads it back, and Export and Import do the same for migration
 * elements under the object's synchronize lock. In both formats the property-filter item is stored
 * as a nested part, and on load its numeric type code decides which concrete item class is built.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.server;
using System;

namespace com.dalrilia.server.impl.directory
{
	/// <summary>
	/// Each public method except DeleteFilter and Serialize wraps its body in the same handler: it
	/// logs a warning naming the method and its arguments, then rethrows the error wrapped in an
	/// XPException.
	/// </summary>
	public class PTFilter : PTBaseObject, IPTFilter, IPTObject, IPTLocalizable, IPTUnknown, IPTServerContext, IPTStorable
	{
		/// <summary>
		/// A new filter starts with operator 1, pass-unindexed off, no property filter, the name
		/// "New Filter" and an empty description.
		/// </summary>
		public PTFilter(IInternalManagedObjectServerContext serverContext, InternalSession session) : base(serverContext, session)
		{
			this.m_lOperator = 1;
			this.m_bPassUnIndexed = false;
			this.m_bNullPropFilter = true;
			base.SetName("New Filter");
			base.SetDescription("");
		}

		public override int GetClassID()
		{
			int result;
			try
			{
				// Class id 32 is the same id that PTFilterManager's schema registers for this
				// class.
				result = 32;
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetClassID"
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		public virtual void ClearPropertyFilter()
		{
			try
			{
				// Both the reference and the null flag are reset together, because Serialize and
				// Export read the flag rather than the reference.
				this.m_PropFilter = null;
				this.m_bNullPropFilter = true;
				base.SetDirty(true);
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.ClearPropertyFilter"
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
		}

		public virtual int GetFilterType()
		{
			int result;
			try
			{
				result = 0;
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetFilterType"
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		/// <summary>
		/// Only builds a new item. It is not attached to this filter until it is passed to
		/// SetPropertyFilter. Type 1 gives a statement and type 2 gives a clauses item. Any other
		/// value reaches ThrowException.
		/// </summary>
		public virtual IPTPropertyFilterItem GetNewFilterItem(int lType)
		{
			IPTPropertyFilterItem result;
			try
			{
				IPTPropertyFilterItem iPTPropertyFilterItem = null;
				switch (lType)
				{
				case 1:
					iPTPropertyFilterItem = new PTPropertyFilterStatement();
					break;
				case 2:
					iPTPropertyFilterItem = new PTPropertyFilterClauses();
					break;
				default:
					base.ThrowException("Invalid Filter Item Type.", -2147024809);
					break;
				}
				result = iPTPropertyFilterItem;
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetNewFilterItem",
					"lType",
					lType
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		public virtual int GetOperator()
		{
			int result;
			try
			{
				result = this.m_lOperator;
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetOperator"
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		public virtual IPTPropertyFilterItem GetPropertyFilter()
		{
			try
			{
				// The null flag, not the field, decides whether there is an item to return.
				if (this.m_bNullPropFilter)
				{
					return null;
				}
				// Marks the object dirty on every non-null read, before the item is returned, so
				// any change made through the returned reference is already flagged.
				base.SetDirty(true);
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetPropertyFilter"
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return this.m_PropFilter;
		}

		public virtual string GetSearchString()
		{
			string result;
			try
			{
				result = this.m_bstrSearchString;
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetSearchString"
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		/// <summary>
		/// Setting 1, the only valid id, reports pass-unindexed as 1 or 0.
		/// </summary>
		public override int GetSettings(int Setting)
		{
			int result;
			try
			{
				int num = Setting;
				if (num != 1)
				{
					base.ThrowException("Invalid Filter Setting.", -2147024809);
					result = 0;
				}
				else
				{
					result = (this.m_bPassUnIndexed ? 1 : 0);
				}
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.GetSettings",
					"Setting",
					Setting
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		public virtual void SetOperator(int lOperator)
		{
			try
			{
				// Only operator codes 1 and 2 are stored. Anything else reaches ThrowException and
				// leaves the current operator in place.
				if (1 != lOperator && 2 != lOperator)
				{
					base.ThrowException("Invalid Filter Operator.", -2147024809);
				}
				else
				{
					this.m_lOperator = lOperator;
					base.SetDirty(true);
				}
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.SetOperator",
					"lOperator",
					lOperator
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
		}

		public virtual void SetPropertyFilter(IPTPropertyFilterItem spItem)
		{
			try
			{
				this.m_PropFilter = spItem;
				// Passing null clears the filter in the same way as ClearPropertyFilter.
				this.m_bNullPropFilter = (null == spItem);
				base.SetDirty(true);
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.SetPropertyFilter",
					"spItem",
					spItem
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
		}

		public virtual void SetSearchString(string bstrTextSearchString)
		{
			try
			{
				this.m_bstrSearchString = bstrTextSearchString;
				base.SetDirty(true);
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.SetSearchString",
					"bstrTextSearchString",
					bstrTextSearchString
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
		}

		public virtual void SetSettings(int Setting, object vValue)
		{
			try
			{
				int num = Setting;
				if (num != 1)
				{
					base.ThrowException("Invalid Filter Setting.", -2147024809);
				}
				else
				{
					// Only a value that converts to exactly 1 turns the setting on. For example, 1
					// sets it to true, while 0 or 2 set it to false.
					this.m_bPassUnIndexed = (1 == XPConvert.ToInteger(vValue));
				}
				base.SetDirty(true);
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.SetSettings",
					"Setting",
					Setting,
					"vValue",
					vValue
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
		}

		/// <summary>
		/// Runs the named delete query with the filter id bound to its first parameter.
		/// PTFilterManager.OnDelete calls it when a filter is deleted.
		/// </summary>
		public static void DeleteFilter(InternalSession spInternalSession, int lFilterID, IOKDBTransaction vTransContext)
		{
			string query = DirPkgSQL.GetQuery("ONDELETE_DELETE_FOLDER_FILTERS");
			IOKDBCommand command = spInternalSession.CreateCommand(query);
			command.SetInt(0, lFilterID);
			command.Execute();
		}

		public override void Serialize(IXPPropertyBag spBag, bool bStoring)
		{
			base.Serialize(spBag, bStoring);
			if (bStoring)
			{
				// FILTERTYPE is always written as 2 here. The load branch below does not read it
				// back.
				PTBasePersist.PXINT_SAVE(spBag, "FILTERTYPE", 2);
				PTBasePersist.PXINT_SAVE(spBag, "OPERATOR", this.m_lOperator);
				PTBasePersist.PXINT_SAVE(spBag, "PASSUNINDEXED", this.m_bPassUnIndexed ? 1 : 0);
				spBag.Write("SEARCHSTRING", this.m_bstrSearchString);
				// The nested bag is written only when an item is set. Its concrete class is chosen
				// from the item's type code, and any code other than 1 or 2 reaches
				// ThrowException.
				if (!this.m_bNullPropFilter)
				{
					IXPPropertyBag iXPPropertyBag = PortalObjectsFactory.CreatePropertyBag();
					int type = this.m_PropFilter.GetType();
					if (1 == type)
					{
						((PTPropertyFilterStatement)this.m_PropFilter).Serialize(iXPPropertyBag, true);
						PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "PROPFILTERBAG", iXPPropertyBag);
						return;
					}
					if (2 == type)
					{
						((PTPropertyFilterClauses)this.m_PropFilter).Serialize(iXPPropertyBag, true);
						PTBasePersist.PXPROPERTYBAG_SAVE(spBag, "PROPFILTERBAG", iXPPropertyBag);
						return;
					}
					base.ThrowException("Internal Error in storing Filter.", -2147467259);
					return;
				}
			}
			else
			{
				this.m_lOperator = PTBasePersist.PXINT_LOAD(spBag, "OPERATOR", 1);
				this.m_bPassUnIndexed = (1 == PTBasePersist.PXINT_LOAD(spBag, "PASSUNINDEXED", 0));
				this.m_bstrSearchString = spBag.ReadAsString("SEARCHSTRING");
				// A missing PROPFILTERBAG leaves the current property filter and null flag as they
				// were.
				IXPPropertyBag iXPPropertyBag2 = PTBasePersist.PXPROPERTYBAG_LOAD(spBag, "PROPFILTERBAG", null);
				if (null != iXPPropertyBag2)
				{
					// The nested TYPE value picks the class to build, with 0 as the default when
					// it is absent. Each new instance then loads itself from the same nested bag.
					int num = PTBasePersist.PXINT_LOAD(iXPPropertyBag2, "TYPE", 0);
					if (1 == num)
					{
						this.m_PropFilter = new PTPropertyFilterStatement();
						((PTPropertyFilterStatement)this.m_PropFilter).Serialize(iXPPropertyBag2, false);
					}
					else if (2 == num)
					{
						this.m_PropFilter = new PTPropertyFilterClauses();
						((PTPropertyFilterClauses)this.m_PropFilter).Serialize(iXPPropertyBag2, false);
					}
					else
					{
						base.ThrowException("Internal Error in restoring Filter.", -2147467259);
					}
					this.m_bNullPropFilter = false;
				}
			}
		}

		public override IPTMigrationElement Export(IXPPropertyBag pMigrationConfigBag)
		{
			IPTMigrationElement result;
			try
			{
				// The lock keeps the exported fields consistent with one another while another
				// thread may be changing them.
				object obj = this.GetSynchronizeLock();
				lock (obj)
				{
					IPTMigrationElement iPTMigrationElement = MigrationHelpers.PTCreateEmptyMigrationElement(base.GetInternalSession());
					bool bComplexElementIsKnown = true;
					base.ExportBasic(iPTMigrationElement, pMigrationConfigBag);
					iPTMigrationElement.BeginComplexElement("PTFILTER", bComplexElementIsKnown);
					// The same fixed FILTERTYPE value and field names are used as in Serialize's
					// storing branch.
					MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "FILTERTYPE", 2);
					MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "OPERATOR", this.m_lOperator);
					MigrationHelpers.PXINT_SAVE(iPTMigrationElement, "PASSUNINDEXED", this.m_bPassUnIndexed ? 1 : 0);
					iPTMigrationElement.WriteSimpleElement("SEARCHSTRING", this.m_bstrSearchString);
					if (!this.m_bNullPropFilter)
					{
						// The PROPFILTER child is written only when an item is set, and Import
						// tests for its presence to decide whether to rebuild one.
						this.m_PropFilter.Export(iPTMigrationElement, "PROPFILTER");
					}
					iPTMigrationElement.EndComplexElement("PTFILTER");
					result = iPTMigrationElement;
				}
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.Export",
					"pMigrationConfigBag",
					pMigrationConfigBag
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
			return result;
		}

		public override void Import(IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag)
		{
			try
			{
				object obj = this.GetSynchronizeLock();
				lock (obj)
				{
					// The false flag is passed to each element this method opens.
					bool bComplexElementIsKnown = false;
					base.ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTFILTER", bComplexElementIsKnown);
					this.m_lOperator = MigrationHelpers.PXINT_LOAD(spME, "OPERATOR", 1);
					this.m_bPassUnIndexed = (1 == MigrationHelpers.PXINT_LOAD(spME, "PASSUNINDEXED", 0));
					this.m_bstrSearchString = spME.ReadSimpleElementAsString("SEARCHSTRING");
					if (spME.ChildElementExists("PROPFILTER"))
					{
						// TYPE is read by opening and then closing the PROPFILTER element. The
						// chosen item's own Import then reads that same element by name.
						spME.BeginComplexElement("PROPFILTER", bComplexElementIsKnown);
						int num = MigrationHelpers.PXINT_LOAD(spME, "TYPE", 0);
						spME.EndComplexElement("PROPFILTER");
						IPTPropertyFilterItem iPTPropertyFilterItem = null;
						if (1 == num)
						{
							PTPropertyFilterStatement pTPropertyFilterStatement = new PTPropertyFilterStatement();
							iPTPropertyFilterItem = pTPropertyFilterStatement;
						}
						else if (2 == num)
						{
							PTPropertyFilterClauses pTPropertyFilterClauses = new PTPropertyFilterClauses();
							iPTPropertyFilterItem = pTPropertyFilterClauses;
						}
						else
						{
							base.ThrowException("Internal Error in restoring Filter.", -2147467259);
						}
						// The item is assigned before its Import runs and the null flag is cleared
						// afterwards. When no PROPFILTER child exists, the current item is left
						// untouched.
						this.m_PropFilter = iPTPropertyFilterItem;
						this.m_PropFilter.Import(spME, "PROPFILTER");
						this.m_bNullPropFilter = false;
					}
					spME.EndComplexElement("PTFILTER");
				}
			}
			catch (Exception ex)
			{
				string text = Global.DescribeFuncForError(ex, new object[]
				{
					"PTFilter.Import",
					"spME",
					spME,
					"pMigrationConfigBag",
					pMigrationConfigBag
				});
				logger.Warn(ex, text);
				throw XPException.GetInstance(text, ex);
			}
		}

		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTFilter));

		/// <summary>
		/// Operator code, limited by SetOperator to 1 or 2. Load paths fall back to 1 when the
		/// value is absent.
		/// </summary>
		private int m_lOperator = 1;

		private bool m_bPassUnIndexed = false;

		/// <summary>
		/// True when no property-filter item is set. It is kept in step with m_PropFilter by every
		/// method that assigns that field.
		/// </summary>
		private bool m_bNullPropFilter = true;

		private string m_bstrSearchString = "";

		private IPTPropertyFilterItem m_PropFilter = null;
	}
}
