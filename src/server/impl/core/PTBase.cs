using System;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openlog;
using com.dalrilia.server.marshalers;

namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Common base class for all objects in the system implementing IPTUnknown
	/// This provides a default for the QI method.
	/// </summary>
	public class PTBase : IPTUnknown 
	{
		/// <summary>General failure, as thrown by the server objects.</summary>
		public const int PT_E_GENERIC = PT_RESULTCODES.PT_E_FAIL;

		// default constructor
		public PTBase()
		{
		}

		/// <summary>
		/// Default query for interface implementation.
		/// Returns this object for any requested interface.
		/// </summary>
		/// <param name="strInterface">The interface to get</param>
		/// <returns>An object that implements IPTUnknown</returns>
		public virtual object GetInterfaces(string strInterface)
		{
			try
			{
				return this;
			}
			catch (Exception wrapee)
			{
				// The message names this method and the requested interface string, so the log
				// identifies the failing call.
				string message = Global.DescribeFuncForError( wrapee, "PTBase.GetInterfaces", "strInterface", strInterface );
				
				logger.Warn( wrapee, message );

				throw XPException.GetInstance( message, wrapee );
			}
		}

		/// <summary>
		/// Return an object on which to acquire a lock before
		/// calling any methods on this instance
		/// </summary>
		public virtual object GetSynchronizeLock()
		{
			// Returning the instance itself means callers lock on this object. A subclass can
			// override this to share one lock across several objects.
			return this;
		}

		#region *** Throw Exception Methods ***

		/// <summary>
		/// Provide a convenient way to log and throw a PTException
		/// </summary>
		public PTException ThrowException(string message, int errorCode)
		{
			PTException pte = new PTException(message, errorCode);
			// The warning is logged before the throw, so it is recorded even if a caller later
			// catches and discards the exception.
			logger.Warn( pte, "*** PTBase.ThrowException *** ({0}) {1}", XPConvert.ToString(errorCode), message );
			// The method always throws and never returns. The PTException return type lets callers
			// write "throw ThrowException(...)", so the compiler treats that path as ending there.
			throw pte;
		}

		/// <summary>
		/// Provide a convenient way to log and throw a PTException
		/// </summary>
		public PTException ThrowException(Exception e, string message, int errorCode)
		{
			PTException pte = new PTException(e, message, errorCode);
			logger.Warn( pte, "*** PTBase.ThrowException *** ({0}) {1}", XPConvert.ToString(errorCode), message );
			throw pte;
		}

		/// <summary>
		/// Provide a convenient way to log and throw a PTException
		/// </summary>
		public static PTException ThrowExceptionStatic(string message, int errorCode)
		{
			// This static form serves code with no PTBase instance. It logs through the same
			// class-wide logger, under a distinct tag.
			PTException pte = new PTException(message, errorCode);
			logger.Warn( pte, "*** PTBase.ThrowExceptionStatic *** ({0}) {1}", XPConvert.ToString(errorCode), message );
			throw pte;
		}

		/// <summary>
		/// Provide a convenient way to log and throw a PTException
		/// </summary>
		public static PTException ThrowExceptionStatic(Exception e, string message, int errorCode)
		{
			PTException pte = new PTException(e, message, errorCode);
			logger.Warn( pte, "*** PTBase.ThrowExceptionStatic *** ({0}) {1}", XPConvert.ToString(errorCode), message );
			throw pte;
		}

		#endregion

		// ---- Member variables ----

		/// <summary>
		/// Default Logger
		/// </summary>
		static readonly OpenLogger logger = OpenLogService.GetLogger( PortalLogComponents.Core, typeof(PTBase) );
	}
}
