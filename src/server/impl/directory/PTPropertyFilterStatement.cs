/*
 * Holds one property filter condition: an integer operand, an operator code, a type code and a
 * value object. Each setter stores its value and marks the object dirty. Every public accessor
 * catches any exception, logs it as a warning with the method name and arguments, and rethrows it
 * wrapped in an XPException. The same four fields are written and read in two forms. Export and
 * Import use a migration element under the object's synchronize lock. Serialize uses a property
 * bag and stores the operand as a plain integer rather than as an object reference.
 */
using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.impl.core;
using com.dalrilia.openkernel.db;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.directory
{
	public class PTPropertyFilterStatement : PTBasePersist,IPTPropertyFilterStatement
	{
        private static readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Directory, typeof(PTPropertyFilterStatement));
		/// <summary>
		/// Null until a SetValue overload, Import or the loading branch of Serialize assigns it;
		/// the typed getters convert whatever object is held here.
		/// </summary>
		private object m_vValue ;
		/// <summary>
		/// In migration output this is written as the object ID of a reference, so it is handled
		/// there as the ID of another object.
		/// </summary>
		private int m_lOperand = 0;
		/// <summary>
		/// SetOperator only stores values from 1 to 19; 1 is also the fallback when loading finds
		/// no stored operator.
		/// </summary>
		private int m_lOperator = 1;
		/// <summary>
		/// No setter exists for this field, so it changes only through Import or the loading branch
		/// of Serialize.
		/// </summary>
		private int m_lType = 1;

		#region constructors
		/// <summary>
		/// Repeats the field initializer defaults, so a new statement has operand 0, operator 1 and
		/// type 1 either way.
		/// </summary>
		public PTPropertyFilterStatement()
		{
			m_lOperand = 0;
			m_lOperator = 1;
			m_lType = 1;
		}
		#endregion
		#region IPTPropertyFilterStatement Members

		public virtual void SetOperand(int lOperand)
		{
			try
			{
				m_lOperand = lOperand;

				SetDirty(true);
			} 
			catch (Exception apEx) 
			{
                // Builds one message from the exception, the method name and the argument name and
                // value; the same text is logged and passed, together with the caught exception,
                // to the XPException that is thrown.
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetOperand", "lOperand", lOperand);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual int GetOperand()
		{
			try
			{
				return m_lOperand;
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetOperand");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}

		public virtual void SetOperator(int lOperator)
		{
			try
			{
				// Accepts 1 through 19 inclusive; 0 or 20, for example, leave m_lOperator and the
				// dirty flag unchanged.
				if( lOperator < 1 ||
					lOperator > 19)
				{
					// Any exception raised here is caught by the handler below and rewrapped like
					// every other failure in this method.
					ThrowException("Invalid Filter Statement Operator.", PT_RESULTCODES.PT_E_INVALIDARG);
				}
				else
				{
					m_lOperator = lOperator;

					SetDirty(true);
				}
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetOperator", "lOperator", lOperator);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual int GetOperator()
		{
			try
			{
				return m_lOperator;
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetOperator");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}

		/// <summary>
		/// Boxes the int and passes it to SetValue(Object); the string, date, float and double
		/// overloads do the same, so every value path ends there.
		/// </summary>
		public virtual void SetValue(int nValue)
		{
			try
			{
				Object vValue = nValue;
				SetValue(vValue);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetValue", "nValue", nValue);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual void SetValue(string strValue)
		{
			try
			{
				SetValue((object)strValue);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetValue", "strValue", strValue);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual void SetValue(XPDateTime dateValue)
		{
			try
			{
				SetValue((object)dateValue);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetValue", "dateValue", dateValue);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual void SetValue(float fValue)
		{
			try
			{
				SetValue((object)fValue);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetValue", "fValue", fValue);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual void SetValue(double dValue)
		{
			try
			{
				Object vValue = dValue;
				SetValue(vValue);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetValue", "dValue", dValue);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		/// <summary>
		/// Stores the object as given, null included, without checking it against m_lType or the
		/// operator.
		/// </summary>
		public virtual void SetValue(Object vValue)
		{
			try
			{
				m_vValue		= vValue;
				SetDirty(true);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.SetValue", "vValue", vValue);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}

		/// <summary>
		/// No converted copy is kept; each typed getter passes the stored object to a Global
		/// conversion helper on every call.
		/// </summary>
		public virtual int GetValueAsInt()
		{
			try
			{
				return Global.GetAPIMethodValueAsInt(GetValueAsObject());
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetValueAsInt");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual string GetValueAsString()
		{
			try
			{
				return Global.GetAPIMethodValueAsString(GetValueAsObject());
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetValueAsString");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual XPDateTime GetValueAsXPDateTime()
		{
			try
			{
				return Global.GetAPIMethodValueAsXPDateTime(GetValueAsObject());
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetValueAsXPDateTime");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual float GetValueAsFloat()
		{
			try
			{
				return Global.GetAPIMethodValueAsFloat(GetValueAsObject());
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetValueAsFloat");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual double GetValueAsDouble()
		{
			try
			{
				return Global.GetAPIMethodValueAsDouble(GetValueAsObject());
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetValueAsDouble");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}

		public virtual Object GetValueAsObject()
		{
			try
			{
				return m_vValue;
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetValueAsObject");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		/// <summary>
		/// Returns the int type code. It has the same signature as Object.GetType, so a call made
		/// through an object-typed reference reaches Object.GetType and returns a System.Type
		/// instead.
		/// </summary>
		public virtual int GetType()
		{
			try
			{
				return m_lType;
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.GetType");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}

		#endregion
		#region IPTPropertyFilterItem Members

		/// <summary>
		/// Copying is not supported: the exception thrown inside the try is caught by this method's
		/// own handler, logged and rethrown as an XPException.
		/// </summary>
		public virtual IPTPropertyFilterItem Clone()
		{
			try
			{
				throw ThrowException("Not implemented", PT_RESULTCODES.PT_E_NOTIMPL);
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.Clone");
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
	
		#endregion

		#region IPTMigratable Members
		
		public virtual void Export(IPTMigrationElement spME, 
						   String bstrSubElementName)
		{
			try
			{
				// Export and Import take this same lock; the setters and Serialize do not.
				lock(GetSynchronizeLock())
				{
					Boolean bSetStartElement = true;
					spME.BeginComplexElement(bstrSubElementName, 
											 bSetStartElement);

					// The operand is written as a reference with dependency type 1 and class ID
					// 36, not as the plain integer that Serialize writes.
					migration.MigrationReference loParent = new migration.MigrationReference();
					loParent.SetDependencyType(1);
					loParent.SetClassID(36);
					loParent.SetObjectID(m_lOperand);
					migration.MigrationHelpers.PXOBJECTREFERENCE_SAVE(spME, "ID", loParent);
 
					migration.MigrationHelpers.PXINT_SAVE(spME, "OP", m_lOperator);

					migration.MigrationHelpers.PXINT_SAVE(spME, "TYPE", m_lType);

					// The value is written as whatever object is held; m_lType plays no part in
					// how it is written.
					spME.WriteSimpleElement("VAL", m_vValue);
 
					spME.EndComplexElement(bstrSubElementName);				    
					
				}
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.Export", "spME", spME, "bstrSubElementName", bstrSubElementName);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}
		
		public virtual void Import(IPTMigrationElement spME, 
						   String bstrSubElementName)
		{
			try
			{
				lock(GetSynchronizeLock())
				{
					// Passes false where Export passes true when opening the same sub-element.
					Boolean bSetStartElement = false;
					spME.BeginComplexElement(bstrSubElementName, bSetStartElement);

					// Only the object ID of the stored reference is kept; its dependency type and
					// class ID are not checked.
					migration.MigrationReference loMReference = migration.MigrationHelpers.PXOBJECTREFERENCE_LOAD(spME, "ID");
					m_lOperand = loMReference.GetObjectID();

					// Fields are assigned directly, so SetOperator's 1 to 19 range and the dirty
					// flag do not apply to imported values; a missing OP or TYPE falls back to 1.
					m_lOperator = migration.MigrationHelpers.PXINT_LOAD(spME, "OP", 1);

					m_lType = migration.MigrationHelpers.PXINT_LOAD(spME, "TYPE", 1);

					m_vValue = spME.ReadSimpleElementAsObject("VAL");

					spME.EndComplexElement(bstrSubElementName);
				    
					
				}
			} 
			catch (Exception apEx) 
			{
                var msg = Global.DescribeFuncForError(apEx, "PTPropertyFilterStatement.Import", "spME", spME, "bstrSubElementName", bstrSubElementName);
	            logger.Warn(apEx, msg);

	            throw XPException.GetInstance(msg, apEx);
			}
		}


		#endregion

		/// <summary>
		/// Unlike Export and Import, this runs without the synchronize lock and without the
		/// log-and-wrap handler, so any exception from the bag reaches the caller unchanged.
		/// </summary>
		public override void Serialize(IXPPropertyBag spBag, 
									   Boolean bStoring )
		{
			if(bStoring)
			{
				// The operand goes in as a plain integer under the same ID key that the migration
				// format uses for a reference.
				PXINT_SAVE(spBag, "ID", m_lOperand);

				PXINT_SAVE(spBag, "OP", m_lOperator);

				PXINT_SAVE(spBag, "TYPE", m_lType);

				spBag.Write("VAL", m_vValue);
			}
			else
			{
				// Missing keys load as operand 0, operator 1 and type 1, the same values the
				// constructor sets.
				m_lOperand	= (int) PXINT_LOAD(spBag, "ID", 0);

				m_lOperator	= (int) PXINT_LOAD(spBag, "OP", 1);

				m_lType		= (int) PXINT_LOAD(spBag, "TYPE", 1);

				m_vValue	= spBag.ReadAsObject("VAL");
		
			}
		}
	}
}
