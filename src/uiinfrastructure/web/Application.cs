using System;
using System.Collections;
using System.Timers;

using com.dalrilia.uiinfrastructure.web;
using com.dalrilia.uiinfrastructure.util;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.log;

namespace com.dalrilia.uiinfrastructure.web
{
	/// <summary><p>
    /// Title: IApplication</p>
    /// <p>Description: An application provides all the necessary state information
    /// representing a web application. The state is gathered
    /// from configuration information provided via a
    /// variable package list. Each page desiring application 
    /// level information must retrieve the application via ApplicationManager.GetApplication().</p>
    /// <p>Application provides the base implementation of the IApplication interface.</p>
    /// </summary>
	public class Application : IApplication
	{
        private CachingManager m_CachingManager = new CachingManager();
        private VarPackManager m_VarPackManager = null;
        private Hashtable m_SubApplications= new Hashtable( 10);
        private bool m_IsInitialized = false;

        /// <summary>
        /// Primary constructor for the Application.  Reads VarPack data from XML and
        /// uses reflection to instantiate VarPacks contained in XML file.
        /// </summary>
        /// <param name="xmlVarPackFile">The location of the XML file explaining which VarPacks should
        /// be read in.
        /// </param>
        /// <param name="libraryPath">The libary against which the classes listed in the XML VarPackFile
        /// will be reflected
        /// </param>
        public Application( string xmlVarPackFile, string libraryPath )
        {
            // Set before loading because VarPackInit clears it when any var pack fails with an
            // XPException.
            m_IsInitialized = true;
            m_VarPackManager = new VarPackManager();
            // A virtual call from the constructor: a subclass override runs before the subclass
            // constructor body.
            VarPackInit( m_VarPackManager, xmlVarPackFile, libraryPath);
        }

        /// <summary>
        /// constructor created for subapplication, which actually simply creates a
        /// new application with the old VarPack Manager.
        /// </summary>
        protected Application( VarPackManager varPackManager)
        {
            // A sub application shares the parent's var pack manager and loads no packs of its
            // own, but gets its own caching manager.
            m_VarPackManager = varPackManager;
            m_IsInitialized = true;

        }

        protected virtual void VarPackInit( VarPackManager varPackManager, 
            string xmlVarPackFile, 
            string libraryPath ) {

            // A null or empty file name loads nothing and still leaves the application
            // initialized.
            if( xmlVarPackFile != null && !xmlVarPackFile.Equals( "" ) ) {
                try {
                    object []objects = XPDynamicDiscovery.GetInstancesFromXML( xmlVarPackFile,
                        libraryPath);
                    if( objects != null ) {
                        for( int ii = 0; ii < objects.Length; ii++ ) {
                            IVarPack entry = (IVarPack)objects[ii];
                            // Each pack is loaded with a null config path before it is registered,
                            // so a pack that fails to load is never added.
                            entry.LoadVarPack( null );
                            m_VarPackManager.AddVariablePackage( entry );
                        }
                    } else {
                        throw new XPException( "Application unable to load VarPack specified in file "+
                            xmlVarPackFile+" from library path "+libraryPath+"." );
                    }
                }
                catch ( XPException ) {
                    // Only XPException marks the application uninitialized; other exceptions, such
                    // as a failed cast to IVarPack, reach the caller.
                    m_IsInitialized = false;
                }
            }
        }

        public virtual bool IsInitialized() {
            return m_IsInitialized;
        }
		
        public virtual CachingManager GetCachingManager() {
            return m_CachingManager;
        }

        public virtual VarPackManager GetVarPackManager() {
            return m_VarPackManager;
        }

        public virtual IApplication GetSubApplication( string key) {
            lock(m_SubApplications) {
                Application subApplication = (Application)m_SubApplications[key];
                if( subApplication == null ) {
                    // Created on first request under the lock, so concurrent callers with the same
                    // key get the same instance.
                    subApplication = new Application(m_VarPackManager);

                    m_SubApplications[key] = subApplication;
                }
                return subApplication;
            }
        }

        public virtual bool ContainsSubApplication(string key) {
            // Read without the lock that guards additions and removals.
            return m_SubApplications.ContainsKey( key );
        }

        public virtual void RemoveSubApplication( String subApplicationName ) {
            lock(m_SubApplications) {
                m_SubApplications.Remove(subApplicationName);
            }
        }
	}
}
