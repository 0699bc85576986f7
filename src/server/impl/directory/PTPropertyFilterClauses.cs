/*
 * Holds a node of a property filter tree: an ordered list of child filter items (statements or
 * nested clause groups) joined by an AND or OR operator. The mutators change the list or operator
 * and mark the object dirty through SetDirty. Export and Import walk the tree through a migration
 * element, naming each child element after its parent plus "_" and its index. Serialize does the
 * same through nested property bags keyed "_0", "_1", and so on. Nested clause groups recurse into
 * the same routines, so the stored depth matches the tree depth.
 */
using System;

using com.dalrilia.server.impl;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openlog;

using com.dalrilia.openfoundation.util;


using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.directory {
	public class PTPropertyFilterClauses : PTBasePersist, IPTPropertyFilterClauses {
		/// <summary>
		/// Error codes passed to ThrowException; the catch blocks below log them and rethrow them
		/// wrapped in an XPException.
		/// </summary>
		private const int E_INVALIDARG = -2147024809;
		private const int E_NOTIMPL = -2147467263;
		private const int E_FAIL = -2147467259;

		/// <summary>
		/// SetOperator accepts only these two operator values.
		/// </summary>
		private const int OPERATOR_AND = 1;
		private const int OPERATOR_OR = 2;
		private const int FILTER_TYPE_RUN = 2;
		/// <summary>
		/// Item type codes returned by each child's GetType; they choose which concrete class to
		/// cast to or create. UNKNOWN is the default when a stored TYPE is absent, and it falls
		/// into the error branch.
		/// </summary>
		private const int ITEM_TYPE_UNKNOWN = 0;
		private const int ITEM_TYPE_STATEMENT = 1;
		private const int ITEM_TYPE_CLAUSES = 2;

		/// <summary>
		/// The list must be created here because its field initializer is null; the operator and
		/// type repeat the field defaults (AND, FILTER_TYPE_RUN).
		/// </summary>
		public PTPropertyFilterClauses() {
			m_lOperator = 1;
			m_lType = 2;
			m_arItems = new XPArrayList();
		}

		public virtual void SetOperator(int lOperator) {
			try {
				// Any other value, for example 3, raises an invalid-argument error through the
				// catch below and leaves the current operator unchanged.
				if (OPERATOR_AND != lOperator && OPERATOR_OR != lOperator) {
					ThrowException("Invalid Filter Clauses Operator.", E_INVALIDARG);
				} else {
					m_lOperator = lOperator;
					SetDirty(true);
				}
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.SetOperator", "lOperator", lOperator);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual int GetOperator() {
			try {
				return m_lOperator;
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.GetOperator");
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual IPTPropertyFilterItem GetItem(int nIndex) {
			try {
				return (IPTPropertyFilterItem)(m_arItems.GetElement(nIndex));
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.GetItem", "nIndex", nIndex);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual void AddItem(IPTPropertyFilterItem spItem, int nIndex) {
			try {
				// The explicit check after the assert raises an invalid-argument error for a null
				// item.
				OpenCode.Assert(null != spItem);
				if (null == spItem) {
					ThrowException("PTPropertyFilterClauses.AddItem: Item being added is null", E_INVALIDARG);
				}

				// An index of -1 appends the item. Any other index inserts it there and shifts
				// later items, so inserting X at 0 into [A,B] gives [X,A,B].
				if (-1 ==  nIndex) {
					m_arItems.Add(spItem);
				} else {
					m_arItems.Insert(nIndex, spItem);
				}
				SetDirty(true);
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.AddItem", "spItem", spItem, "nIndex", nIndex);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		/// <summary>
		/// Removing shifts later items down by one, so indexes taken before the call can point to a
		/// different item afterwards.
		/// </summary>
		public virtual void RemoveItem(int nIndex) {
			try {
				m_arItems.RemoveAt(nIndex);
				SetDirty(true);
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.RemoveItem", "nIndex", nIndex);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual int GetCount() {
			try {
				return m_arItems.GetSize();
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.GetCount");
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual void Clear() {
			try {
				m_arItems.Clear();
				SetDirty(true);
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.Clear");
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual int GetType() {
			try {
				return m_lType;
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.GetType");
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual IPTPropertyFilterItem Clone() {
			try {
				throw ThrowException("Not implemented", E_NOTIMPL);
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.Clone");
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual void Export(IPTMigrationElement pMigrationElement, string bstrSubElementName) {
			try {
				// Holds the object's synchronize lock while the operator, type and item list are
				// read and written out.
				lock (this.GetSynchronizeLock()) {
					IPTMigrationElement spME = pMigrationElement;
					bool bCheckExists = true;
					spME.BeginComplexElement(bstrSubElementName, bCheckExists);

					MigrationHelpers.PXINT_SAVE(spME, "OP", m_lOperator);
					MigrationHelpers.PXINT_SAVE(spME, "TYPE", m_lType);

					int lNumOfItems = m_arItems.GetSize();
					// Each child goes into its own element named after the parent with its index
					// appended, for example "Filter" becomes "Filter_0" and "Filter_1". Import
					// stops at the first missing index, so the indexes must run without gaps from
					// 0.
					for(int i = 0; i < lNumOfItems; i++) {
						XPStringBuilder strBuilder = new XPStringBuilder(bstrSubElementName);
						strBuilder.Append("_").Append(i);

						IPTPropertyFilterItem pItem = (IPTPropertyFilterItem)(m_arItems.GetElement(i));
						int lItemType = pItem.GetType();

						if (ITEM_TYPE_STATEMENT == lItemType) {
							PTPropertyFilterStatement spStatement = (PTPropertyFilterStatement) (pItem);
							spStatement.Export(spME, strBuilder.ToString());
						} else if (ITEM_TYPE_CLAUSES == lItemType) {
							PTPropertyFilterClauses spClauses = (PTPropertyFilterClauses)(pItem);
							spClauses.Export(spME, strBuilder.ToString());
						} else {
							ThrowException("Internal Error in exporting Filter.", E_FAIL);
						}
					}
					// Closes the complex element opened above under the same name, after all
					// children have been written inside it.
					pMigrationElement.EndComplexElement(bstrSubElementName);
				}
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.Export", "pMigrationElement", pMigrationElement, "bstrSubElementName", bstrSubElementName);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public virtual void Import(IPTMigrationElement spME, string bstrSubElementName) {
			bool bCheckExists;
			int lItemType;
			try {
					lock (this.GetSynchronizeLock()) {
						bCheckExists = false;
						spME.BeginComplexElement(bstrSubElementName, bCheckExists);

						// Elements that lack OP or TYPE fall back to AND and FILTER_TYPE_RUN.
						m_lOperator = MigrationHelpers.PXINT_LOAD(spME, "OP", OPERATOR_AND);
						m_lType = MigrationHelpers.PXINT_LOAD(spME, "TYPE", FILTER_TYPE_RUN);

						bool bContinue = true;
						// Children are probed as name_0, name_1 and so on until one is missing.
						// Loaded items are appended to the current list, which is not cleared
						// first.
						for(int i = 0; bContinue; i++) {
							XPStringBuilder strBuilder = new XPStringBuilder(bstrSubElementName);
							strBuilder.Append("_").Append(i);

							bContinue = spME.ChildElementExists(strBuilder.ToString());
							if (bContinue) {
								// The child element is opened only to read its TYPE and is closed
								// again, so the child's own Import can open it under the same
								// name.
								spME.BeginComplexElement(strBuilder.ToString(), bCheckExists);
								// For a nested clause group this TYPE is the m_lType that its
								// Export wrote, which defaults to 2 and so matches
								// ITEM_TYPE_CLAUSES.
								lItemType = MigrationHelpers.PXINT_LOAD(spME, "TYPE", ITEM_TYPE_UNKNOWN);
								spME.EndComplexElement(strBuilder.ToString());

								IPTPropertyFilterItem pItem = null;

								if (ITEM_TYPE_STATEMENT == lItemType) {
									PTPropertyFilterStatement spStatement = new PTPropertyFilterStatement();
									pItem = spStatement;
								} else if (ITEM_TYPE_CLAUSES == lItemType) {
									PTPropertyFilterClauses spClauses = new PTPropertyFilterClauses();
									pItem = spClauses;
								} else {
									ThrowException("Internal Error in restoring Filter.", E_FAIL);
								}

								// A nested clause group calls Import again here, so the whole
								// subtree loads before the item joins this list.
								pItem.Import(spME, strBuilder.ToString());
								m_arItems.Add(pItem);
							}
						}
						spME.EndComplexElement(bstrSubElementName);
					}
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.Import", "spME", spME, "bstrSubElementName", bstrSubElementName);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		public override object GetInterfaces(string arg0) {
			try {
				throw ThrowException("Not implemented", E_NOTIMPL);
			} catch(System.Exception e) {
				string strErrorMessage = Global.DescribeFuncForError(e, "PTPropertyFilterClauses.GetInterfaces", "arg0", arg0);
				logger.Warn(e, strErrorMessage);
				throw XPException.GetInstance(strErrorMessage, e);
			}
		}

		/// <summary>
		/// If bStoring is true, the fields and children are written into spBag; otherwise they are
		/// read back from it. There is no try/catch here, so errors reach the caller without the
		/// wrapping that the other methods add.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, bool bStoring) {
			if (bStoring) {
				IXPPropertyBag subBag = null;

				PXINT_SAVE(spBag, "OP", m_lOperator);
				PXINT_SAVE(spBag, "TYPE", m_lType);
				
				int lNumOfItems = m_arItems.GetSize();
				for (int i = 0; i < lNumOfItems; i++) {
					// Each child serializes into a fresh bag, which is then stored in the parent
					// under "_" plus its index. Three items give the keys "_0", "_1" and "_2".
					subBag = PortalObjectsFactory.CreatePropertyBag();
					
					int lItemType = ((IPTPropertyFilterItem)(m_arItems.GetElement(i))).GetType();
					
					if (ITEM_TYPE_STATEMENT == lItemType) {
							((PTPropertyFilterStatement)(m_arItems.GetElement(i))).Serialize(subBag, true);
					} else if (ITEM_TYPE_CLAUSES == lItemType) {
							((PTPropertyFilterClauses)(m_arItems.GetElement(i))).Serialize(subBag, true);
					} else {
							ThrowException("Internal Error in restoring Filter.", E_FAIL);
					}
					
					string strSubKey = "_" + i;
					PXPROPERTYBAG_SAVE(spBag, strSubKey, subBag);	
				}
			} else {
				m_lOperator = PXINT_LOAD(spBag, "OP", OPERATOR_AND);
				m_lType = PXINT_LOAD(spBag, "TYPE", FILTER_TYPE_RUN);
				
				// Loading clears the list first, so the stored items replace the existing ones
				// rather than being appended to them.
				m_arItems.Clear();
				
				IXPPropertyBag subBag = null;
				
				int i = 0;
				// The loop ends at the first index whose bag is missing, so any bags stored after
				// a gap are not read.
				for (bool bContinue = true; bContinue; i++) {
					string strSubKey = "_" + i;
					subBag = PXPROPERTYBAG_LOAD(spBag, strSubKey, null);
					if (null == subBag) {
						bContinue = false;
					}
					
					if (bContinue) {
						// The child bag's TYPE chooses which class to create. A nested clause
						// group stored its m_lType there, so its default of 2 selects the clauses
						// branch.
						int lItemType = PXINT_LOAD(subBag, "TYPE", ITEM_TYPE_UNKNOWN);
					
						if (ITEM_TYPE_STATEMENT == lItemType) {
							PTPropertyFilterStatement pItem = new PTPropertyFilterStatement();
							pItem.Serialize(subBag, false);
							m_arItems.Add(pItem);
						} else if (ITEM_TYPE_CLAUSES == lItemType) {
							PTPropertyFilterClauses pItem = new PTPropertyFilterClauses();
							pItem.Serialize(subBag, false);
							m_arItems.Add(pItem);
						} else {
							ThrowException("Internal Error in restoring Filter.", E_FAIL);
						}
					}
				}
			}
		}

		/// <summary>
		/// A shared logger for the Directory log component, used by every catch block to log a
		/// warning before rethrowing.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTPropertyFilterClauses));
		private int m_lOperator = OPERATOR_AND;
		private int m_lType = FILTER_TYPE_RUN;
		/// <summary>
		/// Null until the constructor assigns an empty list; all item methods and the persistence
		/// routines use it.
		/// </summary>
		private XPArrayList m_arItems = null;
	}
}
