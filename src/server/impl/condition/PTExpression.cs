/*
 * Represents one rule expression, which is either a condition (identified by a condition type ID
 * and a value) or an operator node whose children are other expressions linked by parent/child
 * rows written through SQL. Every setter takes the object's synchronize lock, updates one field
 * and marks the object dirty. Serialize moves the fields to and from a property bag for storage,
 * while Export and Import move them to and from a migration element, turning some condition and
 * action values into object references. After an import, HandleSubExpressions is called in passes:
 * pass 0 clears an existing expression's children, and a later pass links the imported children.
 * Sub-expression queries and edits need the expression to have been stored first, because they key
 * on its object ID.
 */
using System;
using com.dalrilia.server;
using com.dalrilia.server.condition;
using com.dalrilia.openkernel.db;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.server.impl.migration;

namespace com.dalrilia.server.impl.condition
{
	/// <summary>
	/// The int fields use -1 as "unset" for condition type, operator and action type. IsCondition,
	/// Serialize defaults and the Export/Import switches all rely on that sentinel, so a new
	/// meaning for -1 would change all of them.
	/// </summary>
	public class PTExpression : PTBaseObject, IPTExpression
    {
        /// <summary>
        /// Lock state of an expression that has not been stored yet
        /// </summary>
        private const int LOCKSTATE_NOT_STORED = 2;

        /// <summary>
        /// The conditional type id of this expression
        /// </summary> 
        private int m_nCondTypeID;

        /// <summary>
        /// The condition value of this expression
        /// </summary>
        private IValue m_objCondValue;

        /// <summary>
        /// The operator id of this expression
        /// </summary>
        private int m_nOpID;

        /// <summary>
        /// The type of action to execute once the expression evaluates to true 
        /// </summary>
        private int m_nActionType;

        /// <summary>
        /// A value that modifies the action to execute once the 
        /// expression evaluates to true
        /// </summary>
        private int m_nActionValue;

        /// <summary>
        /// The topic position of this expression.  This value indicates how
        /// this expression should be prioritized within a topic in relation to
        /// the other expressions in the topic.
        /// </summary>
        private int m_nTopicPos;
 
        /// <summary>
        /// Constructor
        /// </summary>
        public PTExpression( IInternalManagedObjectServerContext serverContext, InternalSession session ) : base( serverContext, session )
        {
            // Set some default values
            SetName( "New Expression" );
            SetDescription( "" );
            // Flags the freshly set defaults as unsaved changes, the same way every setter below
            // does.
            SetDirty( true );
            // Condition type and operator both start unset, so IsCondition throws on a new
            // expression until one of them is given a value.
            m_nCondTypeID = -1;
            m_nOpID = -1;
            // Action type -1 is the one non-reference action type that Export and Import accept;
            // any action type other than 1 or -1 makes them throw.
            m_nActionType = -1;
            m_nActionValue = 0;
            m_nTopicPos = 0;
        }  

        /// <summary>
        /// IPTExpression.IsCondition
        /// </summary>
        public virtual bool IsCondition()
        {
            // Condition type wins when both IDs are set. For example, type 3 with operator 5
            // returns true, and type -1 with operator 5 returns false. When both are -1,
            // ThrowException is called, and the error passes through the catch below like any
            // other.
            try
            {
                // First check to see if the conditional type ID is set
                if( m_nCondTypeID != -1)
                    return true;
                // If the conditional type ID isn't set, then check to
                // see if the operator ID is set
                else if( m_nOpID != -1)
                    return false;

                ThrowException("PTExpression.IsCondition(): Cannot determine whether the current expression is a Condition.", unchecked((int)0x80004005));

                return false;
            }
            catch (Exception e)
            {
                // Every public method wraps its body this way. Any exception, including one raised
                // on purpose inside the try, is logged at warning level and rethrown as an
                // XPException with a message naming the function.
                string msg = Global.DescribeFuncForError( e, "PTExpression.IsCondition" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }
        
        /// <summary>
        /// IPTExpression.QuerySubExpressionIDs
        /// </summary>
        public virtual int[] QuerySubExpressionIDs()
        {
            // Returns null, not an empty array, for a condition. Because IsCondition is checked
            // first, an expression with neither ID set fails here before the session is checked.
            try
            {
                // Features and expressions are conditions...
                if( IsCondition() )
                    return null;

                // Get the session
                CheckSessionAvailable();
                InternalSession spInternalSession = this.GetInternalSession();
                // Query the sub expressions and return
                IPTServerContext spServerContext = this;
                int nParentExpressionID = spServerContext.GetObjectID();
                // Lock state 2 means the expression has no stored row yet, so its object ID cannot
                // own any sub-expression links.
                if( spServerContext.GetLockState() == LOCKSTATE_NOT_STORED )
                {
                    ThrowException("PTExpression.QuerySubExpressions(): Cannot query subexpressions until expression has been stored.", unchecked((int)0x80070005));
                }
                // Runs outside any transaction; the null context is passed straight to the query
                // helper.
                return InternalQuerySubExpressionIDs( spInternalSession, nParentExpressionID, null );
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.QuerySubExpressionIDs" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTExpression.AddSubExpressions
        /// </summary>
        public virtual void AddSubExpressions( int[] arExpressionIDs )
        {
            try
            {
                // Get the session
                CheckSessionAvailable();
                InternalSession spInternalSession = this.GetInternalSession();

                // Add each expression as a sub expression
                IPTServerContext spServerContext = this;
                // The check comes before the object ID is read, so an unstored expression never
                // reaches the database.
                if( spServerContext.GetLockState() == LOCKSTATE_NOT_STORED )
                {
                    ThrowException("PTExpression.AddSubExpressions(): Cannot add subexpressions until expression has been stored.", unchecked((int)0x80070005));
                }
                int nParentExpressionID = spServerContext.GetObjectID();
                // Each link is added in its own statement with no shared transaction.
                // InternalAddSubExpression swallows SQL errors and returns false, and the result
                // is ignored here, so a duplicate or rejected ID is skipped silently while earlier
                // adds stay. A null array throws and is wrapped by the catch.
                for( int i = 0; i < arExpressionIDs.Length; i++ )
                {
                    InternalAddSubExpression( spInternalSession, arExpressionIDs[i], nParentExpressionID, null );
                }
                
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.AddtSubExpressions", "arExpressionIDs", arExpressionIDs );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }
		  
        /// <summary>
        /// IPTExpression.RemoveSubExpressions()
        /// </summary>
        public virtual void RemoveSubExpressions( int[] arExpressionIDs )
        {
            try
            {
                // Get the session
                CheckSessionAvailable();
                InternalSession spInternalSession = this.GetInternalSession();

                // Remove each expression as a sub expression
                IPTServerContext spServerContext = this;
                if( spServerContext.GetLockState() == LOCKSTATE_NOT_STORED )
                {
                    ThrowException("PTExpression.RemoveSubExpressions(): Cannot add subexpressions until expression has been stored.", unchecked((int)0x80070005));
                }
                int nParentExpressionID = spServerContext.GetObjectID();
                // The boolean result is ignored, so IDs that were not linked to this parent are
                // skipped without error.
                for( int i = 0; i < arExpressionIDs.Length; i++ )
                {
                    InternalRemoveSubExpression( spInternalSession, arExpressionIDs[i], nParentExpressionID, null );
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.RemoveSubExpressions", "arExpressionIDs", arExpressionIDs );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTExpression.GetOperatorID
        /// </summary>
        public virtual int GetOperatorID()
        {
            try
            {
                // Getters read the field directly without taking the synchronize lock that
                // setters, Export and Import hold.
                return m_nOpID;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetOperatorID" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual void SetOperatorID(int nOpID)
        {
            try
            {
                // Setters hold the same lock as Export and Import, so a field cannot change
                // halfway through a migration of this object.
                lock (GetSynchronizeLock())
                {
                    m_nOpID = nOpID;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.SetOperatorID", "nOpID", nOpID );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual int GetConditionTypeID()
        {
            try
            {
                return m_nCondTypeID;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetConditionTypeID" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual void SetConditionTypeID(int nCondTypeID)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_nCondTypeID = nCondTypeID;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.SetSetConditionTypeID", "nCondTypeID", nCondTypeID );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual IValue GetConditionValue()
        {
            try
            {
                return m_objCondValue;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetConditionValue" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual void SetConditionValue(int nValueType, object objValue)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Create a new condition value
                    if (objValue == null)
                        m_objCondValue = null;
                    else
                        m_objCondValue = new ConditionValue(objValue, nValueType, true);
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.SetConditionValue", "nValueType", nValueType, "objValue", objValue );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual int GetActionType()
        {
            try
            {
                return m_nActionType;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetActionType" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual void SetActionType(int nActionType)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_nActionType = nActionType;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.SetActionType", "nActionType", nActionType );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual int GetActionValue()
        {
            try
            {
                return m_nActionValue;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetActionValue" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        public virtual void SetActionValue(int  nActionValue)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    m_nActionValue = nActionValue;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.SetActionValue", "nActionValue", nActionValue );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTExpression.GetTopicPos
        /// </summary>
        public virtual int GetTopicPos()
        {
            try
            {
                return m_nTopicPos;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetTopicPos" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTExpression.SetTopicPos
        /// </summary>
        public virtual void SetTopicPos(int nTopicPos)
        {
            try
            {
                lock (GetSynchronizeLock())
                {
                    // Only negative positions are rejected. Zero is allowed and is the default,
                    // while Import treats a positive imported position as relative for new
                    // expressions.
                    if (nTopicPos < 0)
                    {
                        ThrowException("Error: Invalid Topic Position: " + XPConvert.ToString(nTopicPos), unchecked((int)0x80044006));
                    }
                    m_nTopicPos = nTopicPos;
                    SetDirty(true);
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.SetTopicPos", "nTopicPos", nTopicPos );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTStorable.Serialize
        /// </summary>
        public override void Serialize( IXPPropertyBag spBag, bool bStoring )
        {
            // The base class writes or reads its shared fields first, then this class adds its own
            // keys to the same bag.
            base.Serialize( spBag, bStoring );
            if( bStoring ) 
            {
                PTBasePersist.PXINT_SAVE( spBag, "CONDITIONTYPEID", m_nCondTypeID );
                // A missing value is stored as type -1 with the string "-1". On load, type -1
                // fails the check below, so the value stays unset rather than becoming the string
                // "-1".
                if( m_objCondValue == null )
                {
                    PTBasePersist.PXINT_SAVE( spBag, "CONDITIONVALUETYPE", -1 );
                    PTBasePersist.PXSTRING_SAVE( spBag, "CONDITIONVALUE", "-1" );
                }
                else
                {
                    PTBasePersist.PXINT_SAVE( spBag, "CONDITIONVALUETYPE", m_objCondValue.GetType() );
                    // The cast assumes the value is a ConditionValue, which holds for values set
                    // by SetConditionValue, the load branch and Import.
                    PTBasePersist.PXSTRING_SAVE( spBag, "CONDITIONVALUE", ( ( ConditionValue )m_objCondValue ).GetValueAsString() );
                }
                PTBasePersist.PXINT_SAVE( spBag, "OPERATORID", m_nOpID );
                PTBasePersist.PXINT_SAVE( spBag, "ACTIONTYPE", m_nActionType );
                PTBasePersist.PXINT_SAVE( spBag, "ACTIONVALUE", m_nActionValue );
                PTBasePersist.PXINT_SAVE( spBag, "TOPICPOS", m_nTopicPos );
            }
            else
            {
                // Load defaults match the constructor's defaults, so missing keys give the same
                // state as a new object.
                m_nCondTypeID = PTBasePersist.PXINT_LOAD( spBag, "CONDITIONTYPEID", -1 );
                int nCondValueType = PTBasePersist.PXINT_LOAD( spBag, "CONDITIONVALUETYPE", -1 );
                string strCondValue = PTBasePersist.PXSTRING_LOAD( spBag, "CONDITIONVALUE", null );
                // When the check fails, m_objCondValue is not reset to null and keeps whatever it
                // held before the load.
                if( strCondValue != null &&
                    nCondValueType != -1 )
                    m_objCondValue = new ConditionValue( strCondValue, nCondValueType, true );
                m_nOpID = PTBasePersist.PXINT_LOAD( spBag, "OPERATORID", -1 );
                m_nActionType = PTBasePersist.PXINT_LOAD( spBag, "ACTIONTYPE", -1 );
                m_nActionValue = PTBasePersist.PXINT_LOAD( spBag, "ACTIONVALUE", 0 );
                m_nTopicPos = PTBasePersist.PXINT_LOAD( spBag, "TOPICPOS", 0 );
            }
        }

        /// <summary>
        /// IPTObject.GetClassID
        /// </summary>
        public override int GetClassID()
        {
            try
            {
                // Export uses this same class ID for the references it writes for sub-expressions.
                return PT_CLASSIDS.PT_EXPRESSION_ID;
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.GetClassID" );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTObject.Export
        /// </summary>
        public override IPTMigrationElement Export( IXPPropertyBag pMigrationConfigBag )
        {
            try
            {
                lock (GetSynchronizeLock())
                {
					IPTMigrationElement spME = MigrationHelpers.PTCreateEmptyMigrationElement(GetInternalSession());
					// Export passes true for the attribute flag, while Import passes false.
					bool fAsAttribute = true;			
					ExportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTEXPRESSION", fAsAttribute);

					// Conditional type
					MigrationHelpers.PXINT_SAVE( spME, "CONDITIONTYPEID", m_nCondTypeID );
					// Source ID 1 is shared by the condition-value and action-value references
					// below. Sub-expression references use 32 instead.
					int nSourceID = 1; // Condition references from Condition Source object
					// Condition value type
					if( m_objCondValue != null )
					{
						MigrationHelpers.PXINT_SAVE( spME, "CONDITIONVALUETYPE", m_objCondValue.GetType() );
						// Condition types 1 and 4 export their value as an object reference, built
						// from the value converted to an integer, with class IDs 512 and 2. Every
						// other type exports the value's string form. When the value is null,
						// neither CONDITIONVALUETYPE nor CONDITIONVALUE is written, so Import
						// reads type -1 and leaves the value unset.
						switch( m_nCondTypeID )
						{
							case 1:
							{
								MigrationReference objMReference = new MigrationReference( nSourceID, 512, XPConvert.ToInteger( m_objCondValue.GetValue() ) );
								MigrationHelpers.PXOBJECTREFERENCE_SAVE( spME, "CONDITIONVALUE", objMReference );
							}
							break;

							case 4:
							{
								MigrationReference objMReference = new MigrationReference( nSourceID, 2, XPConvert.ToInteger( m_objCondValue.GetValue() ) );
								MigrationHelpers.PXOBJECTREFERENCE_SAVE( spME, "CONDITIONVALUE", objMReference );
							}
							break;

							default:
								// Basically any other value
								MigrationHelpers.PXSTRING_SAVE( spME, "CONDITIONVALUE", ( ( ConditionValue )m_objCondValue ).GetValueAsString() );
								break;
						}
					}
					// Operator ID
					MigrationHelpers.PXINT_SAVE( spME, "OPERATORID", m_nOpID );
					// Sub expressions
					int[] arSubExpressionIDs = this.QuerySubExpressionIDs();
					if( arSubExpressionIDs != null &&
						arSubExpressionIDs.Length > 0 )
					{
						MigrationReference[] arMReferences = new MigrationReference[ arSubExpressionIDs.Length ];
						for( int i = 0; i < arSubExpressionIDs.Length; i ++ )
						{
							int nRepositoryAccessDefaultID = 32;
							// Each child becomes a reference with source 32, the expression class
							// ID and the child's object ID. HandleSubExpressions later reads only
							// the object ID back.
							arMReferences[i] = new MigrationReference( nRepositoryAccessDefaultID, PT_CLASSIDS.PT_EXPRESSION_ID, arSubExpressionIDs[i] );
						}
						MigrationHelpers.PXOBJECTREFERENCEARRAY_SAVE( spME, "SUBEXPRESSIONS", arMReferences );

					}
					// Action type
					MigrationHelpers.PXINT_SAVE( spME, "ACTIONTYPE", m_nActionType );
					// Action value
					switch( m_nActionType )
					{
						case 1:
						{
							// This is an object ID which references the action's target object
							MigrationReference spMReference = new MigrationReference( nSourceID, 8,  m_nActionValue );
							MigrationHelpers.PXOBJECTREFERENCE_SAVE( spME, "ACTIONVALUE", spMReference );
						}
						break;

						case -1:
							// We don't save anything here for nothing action types.
							MigrationHelpers.PXINT_SAVE( spME, "ACTIONVALUE", 0 );
							break;

						default:
							ThrowException("Error: Action Type: " + XPConvert.ToString( m_nActionType ), unchecked((int)0x80004005));
							break;
					}
					// Topic Pos
					MigrationHelpers.PXINT_SAVE( spME, "TOPICPOS", m_nTopicPos );

					// Cap the complex element
					spME.EndComplexElement("PTEXPRESSION");
					return spME;
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTExpression.Export", "pMigrationConfigBag", pMigrationConfigBag );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// IPTObject.Import()
        /// </summary>
        public override void Import( IPTMigrationElement spME, IXPPropertyBag pMigrationConfigBag )
        {
            try
            {
                lock (GetSynchronizeLock())
                {
					bool fAsAttribute = false;
					ImportBasic(spME, pMigrationConfigBag);
					spME.BeginComplexElement("PTEXPRESSION", fAsAttribute);

					// Conditional type
					m_nCondTypeID = MigrationHelpers.PXINT_LOAD( spME, "CONDITIONTYPEID", -1 );
					// Condition value type
					int nCondValueType = MigrationHelpers.PXINT_LOAD( spME, "CONDITIONVALUETYPE", -1 );
					object objValue;
					bool fValueFromString = false;
					// Types 1 and 4 take the object ID from the reference written by Export, so
					// the value is rebuilt from an integer with the string flag false. Type 3
					// reads a string and sets the flag true. Every other type also reads a string
					// but leaves the flag false.
					switch( m_nCondTypeID )
					{
						case 1:
						case 4:
						{
							MigrationReference spMReference = MigrationHelpers.PXOBJECTREFERENCE_LOAD( spME, "CONDITIONVALUE" );
							objValue = spMReference.GetObjectID();
						}
						break;

						case 3:
							objValue = MigrationHelpers.PXSTRING_LOAD( spME, "CONDITIONVALUE", null );
							fValueFromString = true;
							break;

						default:
							objValue = MigrationHelpers.PXSTRING_LOAD( spME, "CONDITIONVALUE", null );
							break;
					}
					// A value is built only when both the value and its type were found. Otherwise
					// the field keeps its earlier contents.
					if( objValue != null &&
						nCondValueType != -1 )
						m_objCondValue = new ConditionValue( objValue, nCondValueType, fValueFromString );
					// Operator ID
					m_nOpID = MigrationHelpers.PXINT_LOAD( spME, "OPERATORID", -1 );
					// Action type
					m_nActionType = MigrationHelpers.PXINT_LOAD( spME, "ACTIONTYPE", -1 );
					// Action value
					switch( m_nActionType )
					{
						case 1:
						{
							MigrationReference spMReference = MigrationHelpers.PXOBJECTREFERENCE_LOAD( spME, "ACTIONVALUE" );
							m_nActionValue = spMReference.GetObjectID();
						}
						break;

						case -1:
							// We don't save anything here for nothing action types.
							m_nActionValue = 0;
							break;

						default:
							ThrowException("Error: Action Type: " + XPConvert.ToString( m_nActionType ), unchecked((int)0x80004005));
							break;
					}
					// Topic Pos
					int nTopicPos = MigrationHelpers.PXINT_LOAD( spME, "TOPICPOS", 0 );
					// A positive imported position on a new expression is offset by the number of
					// expressions the engine lists for this action type. With 5 listed and an
					// imported position of 2, the result is 7. For an expression that is already
					// stored, or a position of 0, m_nTopicPos is not assigned from the import at
					// all.
					if( (		// RELATIVE position
						GetLockState() == LOCKSTATE_NOT_STORED )
						&&
						nTopicPos > 0 )
					{
						// Query existing expressions
						int nNumExpressions = ExpressionEngine.GetInstance().GetExpressionList( m_nActionType ).GetSize();
						// Treat nTopicPos as relative to previous max position
						m_nTopicPos = nNumExpressions + nTopicPos;
					}

					// Cap the complex element
					spME.EndComplexElement("PTEXPRESSION");
                }
            }
            catch (Exception e)
            {
                string msg = Global.DescribeFuncForError( e, "PTSubPortal.Import", "spME", spME, "pMigrationConfigBag", pMigrationConfigBag );
                logger.Warn( e, msg );
                throw XPException.GetInstance( msg, e );
            }
        }

        /// <summary>
        /// Handles the subexpressions of an imported expression
        /// </summary>
        public virtual void HandleSubExpressions( int nPass, IPTMigrationElement spME )
        {
            // Pass 0 affects only stored expressions. It queries the current child links and
            // deletes those child expression objects through the session's expression manager.
            // Pass 0 must run before the linking pass, because running it afterwards would find
            // and delete the children that had just been linked.
            if( nPass == 0 )
            {
                // Delete all the subexpressions if we're updating
                if( GetLockState() != LOCKSTATE_NOT_STORED )
                {
                    int[] arSubExpressionIDs = InternalQuerySubExpressionIDs( this.GetInternalSession(), this.GetObjectID(), null );
                    IPTObjectManager objMgr = GetSession().GetExpressions();
                    objMgr.DeleteObjects( arSubExpressionIDs );
                }
            }
            else
            {
                // Add all the subexpressions
                IOKDBTransaction transObj = null;
                try
                {
                    // Every link from this pass goes into one transaction, so a failure undoes all
                    // of them together.
                    transObj = this.GetInternalSession().BeginTrans();
                    if( spME.ChildElementExists( "SUBEXPRESSIONS" ) )
                    {
                        MigrationReference[] arMReferences = MigrationHelpers.PXOBJECTREFERENCEARRAY_LOAD( spME, "SUBEXPRESSIONS" );
                        for( int i = 0; i < arMReferences.Length; i ++ )
                        {
                            int nSubExpressionID = arMReferences[i].GetObjectID();
                            // Reference IDs of zero or less are skipped rather than linked.
                            if( nSubExpressionID > 0 )
                            {
                                // SQL errors inside InternalAddSubExpression are swallowed, so a
                                // duplicate link does not roll back the transaction. Any other
                                // exception does.
                                InternalAddSubExpression( GetInternalSession(), nSubExpressionID, GetObjectID(), transObj );
                            }
                        }
                    }
                    GetInternalSession().CommitTrans( transObj );
                }
                catch( Exception e)
                {
                    // transObj is still null if BeginTrans itself threw, and then there is nothing
                    // to roll back.
                    if (transObj != null)
                    {
                        GetInternalSession().RollbackTrans(transObj);
                    }
                    logger.Error(e, "An error occured while trying to migrate the rules.");
                    // Unlike the public methods, this logs at error level and wraps the exception
                    // without a function description.
                    throw XPException.GetInstance(e);
                }
            }
        }

        /// <summary>
        /// Adds an entry to the PTES_SUB_EXPRESSION table, which associates
        /// a subexpression with a parent expression.
        /// </summary>
        /// <param name="spInternalSession">The session to use</param>
        /// <param name="nSubExpressionID">The subexpression ID to add</param>
        /// <param name="nParentExpressionID">The parent expression ID to add</param>
        /// <param name="vTransContext">The transaction context</param>
        /// <returns>true if add was successful</returns>
        public static bool InternalAddSubExpression( InternalSession spInternalSession, int nSubExpressionID, int nParentExpressionID, IOKDBTransaction vTransContext )
        {
            // Starting at 0 means a swallowed OKSQLException makes the method return false.
            int nAffectedRows = 0;
            try
            {
                string strSQL = ConditionPkgSQL.GetQuery( "EXPRESSIONSQL_ADD_SUBEXPRESSION" );
                IOKDBCommand spCommand = spInternalSession.CreateCommand( strSQL );
                // Initialize bind variables
                spCommand.SetInt( 0, nParentExpressionID );
                spCommand.SetInt( 1, nSubExpressionID );
                // Execute
                nAffectedRows = spCommand.Execute( vTransContext );
                // The insert is expected to touch exactly one row. The log line and the return
                // value depend only on the count being above zero.
                com.dalrilia.openkernel.util.OpenCode.Assert( nAffectedRows == 1 );
				if( nAffectedRows > 0)
				{
					logger.Info( "PTExpression.InternalAddSubExpression(): added sub expression {0} to parent expression {1}", ((long) ((nSubExpressionID))), ((long) ((nParentExpressionID))) );
				}
            }
            catch( OKSQLException )
            {
                // Ignore constraint violation
            }
            // Returns true only when at least one row was inserted. Callers in this file ignore
            // the result, except that a false result is what a swallowed SQL error looks like.
            return (nAffectedRows > 0);
        }
               
        /// <summary>
        /// Gets a list of subexpression IDs for the given parent expression
        /// </summary>
        /// <param name="spInternalSession">The session to use</param>
        /// <param name="nParentExpressionID">The parent expression ID to query</param>
        /// <param name="vTransContext">The transaction context</param>
        /// <returns>List of subexpressions</returns>
        public static int[] InternalQuerySubExpressionIDs( InternalSession spInternalSession, int nParentExpressionID, IOKDBTransaction vTransContext )
        {
            // The result has one entry per returned row, taken from column 0. A parent with no
            // children gives an empty array, never null. This differs from QuerySubExpressionIDs,
            // which returns null for conditions.
            string strSQL = ConditionPkgSQL.GetQuery( "EXPRESSIONSQL_QUERY_SUBEXPRESSIONS" );
            IOKDBCursor spCursor = spInternalSession.CreateCursor( strSQL );
            // Initialize bind variables
            spCursor.SetInt( 0, nParentExpressionID );
            // Execute
            IOKDBResultSet spResultSet = spCursor.Open( -1 );
            // The array is sized from the row count before it is filled, so the loop below reads
            // every returned row by index.
            int[] arSubExpressionIDs = new int[ spResultSet.GetNumRows() ];
            for( int i = 0; i < arSubExpressionIDs.Length; i ++ )
            {
                IOKDBRow spRow = spResultSet.GetRow( i );
                arSubExpressionIDs[i] = spRow.GetInt( 0 );
            }

            return arSubExpressionIDs;
        }
        
        /// <summary>
        /// Removes an expression entry to the PTES_SUB_EXPRESSION table, which disassociates
        /// a subexpression with a parent expression.
        /// </summary>
        /// <param name="spInternalSession">The session to use</param>
        /// <param name="nSubExpressionID">The subexpression ID to remove</param>
        /// <param name="nParentExpressionID">The parent expression ID</param>
        /// <param name="vTransContext">The transaction context</param>
        /// <returns>true if remove was successful</returns>
        public static bool InternalRemoveSubExpression( InternalSession spInternalSession, int nSubExpressionID, int nParentExpressionID, IOKDBTransaction vTransContext )
        {
            // Unlike the add helper, this one catches nothing, so SQL errors reach the caller.
            // RemoveSubExpressions wraps them in an XPException.
            string strSQL = ConditionPkgSQL.GetQuery( "EXPRESSIONSQL_REMOVE_SUBEXPRESSION" );
            IOKDBCommand spCommand = spInternalSession.CreateCommand( strSQL );
            // Initialize bind variables
            spCommand.SetInt( 0, nParentExpressionID );
            spCommand.SetInt( 1, nSubExpressionID );
            // Execute
            int nAffectedRows = spCommand.Execute( vTransContext );
			if( nAffectedRows > 0)
				logger.Info( "PTExpression.InternalRemoveSubExpression(): Removed sub expression {0} from parent expression {1}", ((long) ((nSubExpressionID))), ((long) ((nParentExpressionID))) );
            // A false result means no link existed for that parent and child pair.
            return (nAffectedRows > 0);

        }

		/// <summary>
		/// Binds a single expression ID and returns the raw count of affected rows. The count is
		/// logged even when it is zero.
		/// </summary>
		public static int InternalRemoveExpression( InternalSession spInternalSession, int nExpressionID, IOKDBTransaction vTransContext )
		{
			string strSQL = ConditionPkgSQL.GetQuery( "EXPRESSIONSQL_DELETE_EXPRESSION" );
			IOKDBCommand spCommand = spInternalSession.CreateCommand( strSQL );
			spCommand.SetInt( 0, nExpressionID );
			int nAffectedRows = spCommand.Execute( vTransContext );
			logger.Info( "PTExpression.InternalRemoveExpression(): removed {0} entries with sub expression {1}", ((long)nAffectedRows), ((long)nExpressionID) );
			return nAffectedRows;
		}

        // A reference to the OpenLogger
		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Condition, typeof(PTExpression));
    }
}
