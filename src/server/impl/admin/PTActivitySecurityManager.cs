/*
 * Manages activities and the groups that hold each activity right. Queries build their column list
 * from a property ID mask, using two parallel arrays that map property IDs to column names;
 * filters, inserts and updates map each single property ID to its column the same way. Multi-step
 * changes run in one transaction begun and committed here: adding an activity with its migration
 * UUID, deleting it with its rights and UUID, and granting or revoking a right for a batch of
 * groups. The static Internal* methods instead run in a transaction the caller passes in and
 * leaves open. Every public failure is logged as a warning and rethrown as an XPException that
 * records the arguments.
 */
using System;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.admin
{
	/// <summary>
	/// Global object 55: the activities (PTACTIVITIES, class 6) and the groups holding each
	/// activity right (PTACTIVITYSECURITY). A user has a right when one of his groups holds it.
	/// Activity columns by property ID: 1 OBJECTID, 16 NAME, 32 DESCRIPTION, 65536 URI; group
	/// columns: 1 OBJECTID, 8 ISLOCALIZED, 16 NAME, 32 DESCRIPTION.
	/// </summary>
	public class PTActivitySecurityManager : PTBase, IPTListManager, IPTActivityGroups, IPTUnknown
	{
		private const int CLASSID_ACTIVITY = 6;
		/// <summary>
		/// The ID and column arrays are parallel: entry i of one names entry i of the other, and
		/// this order, not the order of mask bits, decides the order of result columns.
		/// </summary>
		private static readonly int[] s_arActivityPropIDs = { 1, 16, 32, 65536 };
		private static readonly string[] s_arActivityColumns = { "OBJECTID", "NAME", "DESCRIPTION", "URI" };
		private static readonly int[] s_arGroupPropIDs = { 1, 8, 16, 32 };
		/// <summary>
		/// These names already carry the ug. prefix, so QueryGroups passes an empty prefix to
		/// ColumnList.
		/// </summary>
		private static readonly string[] s_arGroupColumns = { "ug.OBJECTID", "ug.ISLOCALIZED", "ug.NAME", "ug.DESCRIPTION" };

		/// <summary>
		/// Set once by the constructor and used for every database call the instance methods make.
		/// </summary>
		private InternalSession m_InternalSession;

		public PTActivitySecurityManager(InternalSession internalSession)
		{
			m_InternalSession = internalSession;
		}

		/// <summary>
		/// The activities the current user holds a right to, with the columns of propIDMask (-1:
		/// all), e.g. 1|65536 gives the activity IDs and URIs.
		/// </summary>
		public static IPTQueryResult QueryUserActivityRights(int propIDMask, InternalSession internalSession)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				// Columns get the b. prefix here; e.g. mask 1|65536 yields "b.OBJECTID, b.URI" and
				// property IDs [1, 65536]; mask -1 has every bit set and selects all four columns.
				string strColumns = ColumnList(propIDMask, s_arActivityPropIDs, s_arActivityColumns, "b.", arPropIDs);
				IOKDBCursor cursor = internalSession.CreateCursor(Global.ReplaceTokens(AdminPkgSQL.GetQuery(AdminPkgSQL.SELECT_USER_ACTIVITY_RIGHTS), strColumns));
				// The only parameter is the current session user's ID, so the result depends on
				// who is logged in.
				cursor.SetInt(0, internalSession.GetSessionInfo().GetCurrentUserID());
				return new PTQueryResult(Global.ConvertToIntArray(arPropIDs), Global.InvertToPortalResultSet(cursor.Open(-1)));
			}
			catch (Exception e)
			{
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.QueryUserActivityRights", "propIDMask", propIDMask);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Runs in the caller's transaction and neither commits nor rolls back; the caller owns
		/// both.
		/// </summary>
		public static void InternalGrantActivityRight(int activityID, int groupID, InternalSession internalSession, IOKDBTransaction transaction)
		{
			IOKDBCommand command = internalSession.CreateCommand(AdminPkgSQL.GetQuery(AdminPkgSQL.GRANT_RIGHT_TO_GROUP));
			command.SetInt(0, activityID);
			command.SetInt(1, groupID);
			command.Execute(transaction);
		}

		public static void InternalRevokeActivityRight(int activityID, int groupID, InternalSession internalSession, IOKDBTransaction transaction)
		{
			IOKDBCommand command = internalSession.CreateCommand(AdminPkgSQL.GetQuery(AdminPkgSQL.REVOKE_RIGHT_FROM_GROUP));
			command.SetInt(0, activityID);
			command.SetInt(1, groupID);
			command.Execute(transaction);
		}

		/// <summary>
		/// Removes every activity right of one group, in the caller's transaction.
		/// </summary>
		public static void InternalRevokeAllRightsFromGroup(int groupID, InternalSession internalSession, IOKDBTransaction transaction)
		{
			IOKDBCommand command = internalSession.CreateCommand(AdminPkgSQL.GetQuery(AdminPkgSQL.REVOKE_ALL_RIGHTS_FROM_GROUP));
			command.SetInt(0, groupID);
			command.Execute(transaction);
		}

		/// <summary>The activity rights need no upgrade parameters.</summary>
		public static void QueryParametersRequiredForUpgrade(PTUpgradeManager um)
		{
		}

		/// <summary>The Administrators group (1) holds every activity right.</summary>
		public static void PerformUpgrade(PTUpgradeManager um)
		{
			logger.Info("Upgrading activity rights: granting every activity to the Administrators group.");
			um.GetInternalSession().CreateCommand(AdminPkgSQL.GetQuery(AdminPkgSQL.UPGRADE_GRANT_ALL_ACTIVITES_TO_ADMIN)).Execute(null);
		}

		#region IPTListManager Members

		/// <summary>
		/// A null queryFilter leaves the WHERE part empty, so every activity is returned, paged by
		/// skipRows and maxRows.
		/// </summary>
		public virtual IPTQueryResult QueryItems(int propIDMask, int skipRows, int maxRows, object[][] queryFilter)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				string strColumns = ColumnList(propIDMask, s_arActivityPropIDs, s_arActivityColumns, "", arPropIDs);
				XPArrayList arParams = new XPArrayList();
				XPStringBuilder sbWhere = new XPStringBuilder();
				if (null != queryFilter)
				{
					PTQueryFilter filter = new PTQueryFilter(queryFilter);
					for (int i = 0; i < filter.ClausesCount(); i++)
					{
						int nOp = filter.GetOperator(i);
						// Clauses are always joined with AND; the first one opens the WHERE.
						sbWhere.Append(0 == i ? "WHERE " : " AND ");
						// The clause operand is a property ID; an ID missing from the activity
						// table throws PT_E_INVALIDARG.
						sbWhere.Append(ColumnOf(XPConvert.ToInteger(filter.GetOperand(i)), s_arActivityPropIDs, s_arActivityColumns));
						sbWhere.Append(" ").Append(Global.GetOperatorString(nOp));
						// ISNULL and ISNOTNULL compare against no value, so they get no
						// placeholder and add no parameter.
						if (PT_FILTEROPS.PT_FILTEROP_ISNULL != nOp && PT_FILTEROPS.PT_FILTEROP_ISNOTNULL != nOp)
						{
							sbWhere.Append(" ?");
							object vValue = filter.GetValue(i);
							// e.g. a CONTAINS clause on property 16 with "sales" appends NAME, the
							// operator and ?, and binds "%sales%".
							if (PT_FILTEROPS.PT_FILTEROP_CONTAINS == nOp || PT_FILTEROPS.PT_FILTEROP_DOESNOTCONTAIN == nOp)
								vValue = "%" + XPConvert.ToString(vValue) + "%";
							arParams.Add(vValue);
						}
					}
				}
				IOKDBCursor cursor = m_InternalSession.CreateCursor(Global.ReplaceTokens(AdminPkgSQL.GetQuery(AdminPkgSQL.QUERY_ACTIVITIES), strColumns, sbWhere.ToString()));
				// Parameters were added in the same order as their placeholders, so index i binds
				// the i-th ?.
				for (int i = 0; i < arParams.Count; i++)
					Global.AddParameterToCursor(cursor, arParams[i], i);
				return new PTQueryResult(Global.ConvertToIntArray(arPropIDs), Global.InvertToPortalResultSet(cursor.Open(maxRows, skipRows)));
			}
			catch (Exception e)
			{
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.QueryItems", "propIDMask", propIDMask, "skipRows", skipRows, "maxRows", maxRows);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// Adds an activity from {propIDs, values} (row 0 the property IDs, row 1 their values) and
		/// returns its new ID.
		/// </summary>
		public virtual int AddItem(object[][] itemProperties)
		{
			IOKDBTransaction transaction = null;
			try
			{
				// The ID is drawn before the transaction opens and goes first, so column i always
				// lines up with value i.
				int nActivityID = m_InternalSession.GenerateObjectID(CLASSID_ACTIVITY);
				XPStringBuilder sbColumns = new XPStringBuilder("OBJECTID");
				XPArrayList arValues = new XPArrayList();
				arValues.Add(nActivityID);
				// Row 0 drives the loop, so row 1 must have at least as many values; e.g. {{16,
				// 65536}, {"Edit", "/edit"}} gives columns "OBJECTID, NAME, URI" and three
				// placeholders.
				for (int i = 0; i < itemProperties[0].Length; i++)
				{
					sbColumns.Append(", ").Append(ColumnOf(XPConvert.ToInteger(itemProperties[0][i]), s_arActivityPropIDs, s_arActivityColumns));
					arValues.Add(itemProperties[1][i]);
				}
				IOKDBCommand command = m_InternalSession.CreateCommand(Global.ReplaceTokens(AdminPkgSQL.GetQuery(AdminPkgSQL.INSERT_ACTIVITY),
					sbColumns.ToString(), Global.CommaSeparatedParamList(arValues.Count)));
				for (int i = 0; i < arValues.Count; i++)
					Global.AddParameterToCommand(command, arValues[i], i);
				// The insert and its UUID row share this transaction, so either both are committed
				// or neither is.
				transaction = m_InternalSession.BeginTrans();
				command.Execute(transaction);
				PTMigrationManager.AddObjectUUID(m_InternalSession, transaction, CLASSID_ACTIVITY, nActivityID, Global.PTGenerateObjectUUID(), true);
				m_InternalSession.CommitTrans(transaction);
				return nActivityID;
			}
			catch (Exception e)
			{
				// Only a failure after BeginTrans has something to roll back; errors while
				// building the command leave no change.
				if (null != transaction)
					m_InternalSession.RollbackTrans(transaction);
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.AddItem", "itemProperties", itemProperties);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		public virtual void SetItem(int itemID, object itemProperties)
		{
			try
			{
				// Row 0 holds property IDs and row 1 their values, as in AddItem; a cast failure
				// is caught and reported like any other error.
				object[][] arProps = (object[][])itemProperties;
				XPStringBuilder sbSet = new XPStringBuilder();
				for (int i = 0; i < arProps[0].Length; i++)
				{
					if (i > 0)
						sbSet.Append(", ");
					sbSet.Append(ColumnOf(XPConvert.ToInteger(arProps[0][i]), s_arActivityPropIDs, s_arActivityColumns)).Append("=?");
				}
				IOKDBCommand command = m_InternalSession.CreateCommand(Global.ReplaceTokens(AdminPkgSQL.GetQuery(AdminPkgSQL.UPDATE_ACTIVITY), sbSet.ToString()));
				for (int i = 0; i < arProps[1].Length; i++)
					Global.AddParameterToCommand(command, arProps[1][i], i);
				// The item ID is bound after all values, e.g. two properties put the values at 0
				// and 1 and the ID at 2.
				command.SetInt(arProps[1].Length, itemID);
				command.Execute(null);
			}
			catch (Exception e)
			{
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.SetItem", "itemID", itemID, "itemProperties", itemProperties);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>Deletes the activity with the rights every group held to it.</summary>
		public virtual void DeleteItem(int itemID)
		{
			IOKDBTransaction transaction = null;
			try
			{
				// The rights are revoked before the activity row is deleted, and the UUID row
				// after it, all in one transaction.
				transaction = m_InternalSession.BeginTrans();
				IOKDBCommand revoke = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery(AdminPkgSQL.REVOKE_RIGHT_FROM_ALL_GROUPS));
				revoke.SetInt(0, itemID);
				revoke.Execute(transaction);
				IOKDBCommand delete = m_InternalSession.CreateCommand(AdminPkgSQL.GetQuery(AdminPkgSQL.DELETE_ACTIVITY));
				delete.SetInt(0, itemID);
				delete.Execute(transaction);
				PTMigrationManager.DeleteObjectUUID(m_InternalSession, transaction, CLASSID_ACTIVITY, itemID);
				m_InternalSession.CommitTrans(transaction);
			}
			catch (Exception e)
			{
				if (null != transaction)
					m_InternalSession.RollbackTrans(transaction);
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.DeleteItem", "itemID", itemID);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		#endregion

		#region IPTActivityGroups Members

		public virtual IPTQueryResult QueryGroups(int activityID, int propIDMask, int skipRows, int maxRows)
		{
			try
			{
				XPArrayList arPropIDs = new XPArrayList();
				string strColumns = ColumnList(propIDMask, s_arGroupPropIDs, s_arGroupColumns, "", arPropIDs);
				IOKDBCursor cursor = m_InternalSession.CreateCursor(Global.ReplaceTokens(AdminPkgSQL.GetQuery(AdminPkgSQL.SELECT_GROUPS_WITH_RIGHT), strColumns));
				cursor.SetInt(0, activityID);
				return new PTQueryResult(Global.ConvertToIntArray(arPropIDs), Global.InvertToPortalResultSet(cursor.Open(maxRows, skipRows)));
			}
			catch (Exception e)
			{
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.QueryGroups", "activityID", activityID, "propIDMask", propIDMask, "skipRows", skipRows, "maxRows", maxRows);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		public virtual IPTQueryResult QueryAllGroups(int activityID)
		{
			try
			{
				IOKDBCursor cursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery(AdminPkgSQL.SELECT_ALL_GROUPS_WITH_RIGHT));
				cursor.SetInt(0, activityID);
				// The fixed property IDs label the query's columns in this order: OBJECTID, NAME,
				// DESCRIPTION, ISLOCALIZED.
				return new PTQueryResult(new int[] { 1, 16, 32, 8 }, Global.InvertToPortalResultSet(cursor.Open(-1)));
			}
			catch (Exception e)
			{
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.QueryAllGroups", "activityID", activityID);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		public virtual void GrantRightToGroups(int activityID, object[] groupIDs)
		{
			ChangeRights(activityID, groupIDs, true);
		}

		public virtual void RevokeRightFromGroups(int activityID, object[] groupIDs)
		{
			ChangeRights(activityID, groupIDs, false);
		}

		/// <summary>The activity as a migratable object.</summary>
		public virtual IPTMigratable GetActivityRight(int activityID)
		{
			try
			{
				IOKDBCursor cursor = m_InternalSession.CreateCursor(AdminPkgSQL.GetQuery(AdminPkgSQL.SELECT_ACTIVITY_WITH_ID));
				cursor.SetInt(0, activityID);
				// Open(-1) reads every row, but only the first is used.
				IOKDBResultSet rs = cursor.Open(-1);
				// An ID with no activity row is reported as PT_E_OBJECTNOTFOUND, then logged and
				// wrapped by the catch below.
				if (0 == rs.GetNumRows())
					ThrowException(Global.ReplaceTokens("PTActivitySecurityManager.GetActivityRight(): activity {0} not found", activityID), PT_RESULTCODES.PT_E_OBJECTNOTFOUND);
				IOKDBRow row = rs.GetRow(0);
				return new PTActivityRight(m_InternalSession, row.GetString("NAME"), row.GetString("DESCRIPTION"), row.GetString("URI"), activityID, false);
			}
			catch (Exception e)
			{
				string msg = Global.DescribeFuncForError(e, "PTActivitySecurityManager.GetActivityRight", "activityID", activityID);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		#endregion

		/// <summary>
		/// All groups are changed in one transaction, so a failure on any group rolls back the ones
		/// before it; an empty array commits an empty transaction, and a null array fails in the
		/// foreach and is rolled back.
		/// </summary>
		private void ChangeRights(int activityID, object[] groupIDs, bool bGrant)
		{
			IOKDBTransaction transaction = null;
			try
			{
				transaction = m_InternalSession.BeginTrans();
				foreach (object groupID in groupIDs)
				{
					if (bGrant)
						InternalGrantActivityRight(activityID, XPConvert.ToInteger(groupID), m_InternalSession, transaction);
					else
						InternalRevokeActivityRight(activityID, XPConvert.ToInteger(groupID), m_InternalSession, transaction);
				}
				m_InternalSession.CommitTrans(transaction);
			}
			catch (Exception e)
			{
				if (null != transaction)
					m_InternalSession.RollbackTrans(transaction);
				string msg = Global.DescribeFuncForError(e, bGrant ? "PTActivitySecurityManager.GrantRightToGroups" : "PTActivitySecurityManager.RevokeRightFromGroups",
					"activityID", activityID, "groupIDs", groupIDs);
				logger.Warn(e, msg);
				throw XPException.GetInstance(msg, e);
			}
		}

		/// <summary>
		/// The columns of the mask, in the order of arPropIDs (-1: all), with their property IDs
		/// added to arResultPropIDs.
		/// </summary>
		private static string ColumnList(int propIDMask, int[] arPropIDs, string[] arColumns, string strPrefix, XPArrayList arResultPropIDs)
		{
			// e.g. mask 48 (16|32) with the activity arrays gives "NAME, DESCRIPTION" and adds
			// [16, 32] to arResultPropIDs.
			XPStringBuilder sb = new XPStringBuilder();
			for (int i = 0; i < arPropIDs.Length; i++)
			{
				if (0 == (propIDMask & arPropIDs[i]))
					continue;
				if (sb.GetLength() > 0)
					sb.Append(", ");
				sb.Append(strPrefix).Append(arColumns[i]);
				arResultPropIDs.Add(arPropIDs[i]);
			}
			// The count check assumes the caller passed an empty list; a mask with no known bit,
			// e.g. 2, is rejected as PT_E_INVALIDARG rather than building a query with no columns.
			if (0 == arResultPropIDs.Count)
				ThrowExceptionStatic("PTActivitySecurityManager: no known property in mask " + propIDMask, PT_RESULTCODES.PT_E_INVALIDARG);
			return sb.ToString();
		}

		private static string ColumnOf(int propID, int[] arPropIDs, string[] arColumns)
		{
			// A linear search for an exact match; the first matching entry wins.
			for (int i = 0; i < arPropIDs.Length; i++)
			{
				if (arPropIDs[i] == propID)
					return arColumns[i];
			}
			throw ThrowExceptionStatic("PTActivitySecurityManager: unknown property " + propID, PT_RESULTCODES.PT_E_INVALIDARG);
		}

		/// <summary>
		/// One static logger under the Admin component serves the static and instance methods
		/// alike.
		/// </summary>
		private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Admin, typeof(PTActivitySecurityManager));
	}
}
