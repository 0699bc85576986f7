using System;
using System.Collections;
using System.Timers;

using com.dalrilia.uiinfrastructure.web;
using com.dalrilia.uiinfrastructure.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.log;

namespace com.dalrilia.uiinfrastructure.web
{
	/// <summary>
	/// <p>Title: ApplicationManager</p>
    /// <p>Description: Manages the registered applications</p>
	/// </summary>
    public class ApplicationManager : IApplicationManager
    {
        //---------------------------Fields---------------------------------------
        private static IApplicationManager instance = null;
        private Hashtable m_Applications = null;

        //---------------------------Constructors---------------------------------
        ///<summary>
        ///Constructor to initialize the hashtable
        ///</summary>
        public ApplicationManager() {
            m_Applications = new Hashtable(10);
        }

        //---------------------------Methods--------------------------------------
        /// <summary>
        /// Accessor for singleton instance.
        /// </summary>
        /// <returns>the static instance of the ApplicationManager.</returns>
        public static IApplicationManager GetInstance() {
            // Not locked: two first callers could each create an instance. Creating the real
            // instance also blocks any later SetTestInstance.
            if( null == instance ) {
                bIsProduction = true;
                instance = new ApplicationManager();
            }
            return instance;
        }
   
        /// <summary>
        /// Accessor method for an IApplication object identified by the input name.
        /// </summary>
        /// <param name="name">The attribute name</param>
        /// <returns>an IApplication object based on name</returns>
        public IApplication GetApplication(String name) {
            //if name is null or "" return Application with blank key
            if( null == name ) {
                // A null name maps to the empty key, so null and "" name the same application.
                name = "";
            }
            Application app = (Application) m_Applications[name];

            // An application that failed to initialize stays in the table, and this overload keeps
            // throwing for it.
            if( app != null && app.IsInitialized() ) {
                return app;
            }

            // This overload never creates an application; it must first be made by the
            // three-argument GetApplication.
            throw new ApplicationFailedToInitializeException(
                "Application failed to load or was not properly initialized by " +
                "calling GetApplication(String, String) first." ) ;
        }

        /// <summary>
        /// Gets the application with the specified name.  If an application with
        /// the specified name exists, it is returned. If it does not, a new
        /// Application object is created and the XML var pack defined in 
        /// the xmlVarPackFile is loaded.
        /// Note that I have tried to ensure that access is thread-safe
        /// </summary>
        /// <param name="name">The application name</param>
        /// <param name="xmlVarPackFile">The classes defined in this file will be loaded into the application</param>
        /// <param name="libraryPath">This is the library against which the classes in xmlVarPackFile will be reflected</param>
        /// <returns>An IApplication</returns>
        /// <exception cref="com.dalrilia.openfoundation.util.XPException">This will be thrown if the Application
        /// could not be properly initiated based on the xmlVarPackFile</exception>
        public virtual IApplication GetApplication( String name, String xmlVarPackFile,
            String libraryPath) {

            //if name is null or "" return primary Application with blank key
            if( null == name ) {
                name = "";
            }
            // Unlocked fast path; the lookup is repeated under the lock before anything is
            // created.
            Application app = (Application) m_Applications[name];
            if( app != null && app.IsInitialized() ) {
                return app;
            }

            lock(m_Applications) {
                app = (Application) m_Applications[name];
                if(app == null) {
                    // A failed application is still stored, so later calls with other file paths
                    // get the same failed instance and do not retry.
                    app = new Application(xmlVarPackFile, libraryPath);
                    m_Applications[name] = app;
                }
            }
            
            // Checked outside the lock and for every caller, not only the one that created the
            // application.
            if(!app.IsInitialized()) {
				throw new ApplicationFailedToInitializeException(
					"Application failed to load all the Var packs");
            }
			return app;
        }
		/// <summary>
		/// This is for testing purpose</summary>
		/// <param name="testApplicationManager">a test application manager</param>
		public static void SetTestInstance(IApplicationManager testApplicationManager)
		{
			// Must be called before the first GetInstance; after that it throws.
			if(bIsProduction)
			{
				string messageString = "Can't override ApplicationManager instance for testing... ApplicationManager has already been initialized.";
				throw new XPException(messageString);
			}
			instance = testApplicationManager;
		}
		//---------------------------Inner Classes/Interfaces-------------------------
        public class ApplicationFailedToInitializeException : XPException {
            /// <summary>
            /// Constructor simply passes the exception message to the XPException super constructor.
            /// </summary>
            /// <param name="s">Descriptive exception information</param>
            public ApplicationFailedToInitializeException( String s ) : base( s ) {}
        }

        //---------------------------Private Fields-------------------------------
        private static bool bIsProduction = false;
    }
}
