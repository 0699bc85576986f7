/*
 * Keeps IVarPack instances in a Hashtable keyed by each package's own ID, rejecting duplicates.
 */
using System.Collections;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.uiinfrastructure.web {
    
    
    public class VarPackManager {
        
        private Hashtable m_VariablePackages = new Hashtable(10);
        
        public VarPackManager() {
        }
        
        /// <summary>
        /// A duplicate ID throws XPException and leaves the existing package in place; a null ID
        /// makes the Hashtable throw ArgumentNullException.
        /// </summary>
        public virtual void AddVariablePackage(IVarPack varPack) {
            string key = varPack.GetVarPackID();
            if (!m_VariablePackages.ContainsKey(key)) {
                m_VariablePackages[key] = varPack;
            }
            else {
                throw new XPException(("Exception: The package you are trying to add (" 
                                + (key + ") already exists.")));
            }
            return;
        }
        
        /// <summary>
        /// Removing an unknown key does nothing.
        /// </summary>
        public virtual void RemoveVariablePackage(string key) {
            if (m_VariablePackages.ContainsKey(key)) {
                m_VariablePackages.Remove(key);
            }
            return;
        }
        
        /// <summary>
        /// Returns null for an unknown key.
        /// </summary>
        public virtual IVarPack GetVariablePackage(string key) {
            return ((IVarPack)(m_VariablePackages[key]));
        }

		public virtual bool HasVariablePackage(string key) {
			return m_VariablePackages.ContainsKey(key);
		}
		
        /// <summary>
        /// The enumerator runs over the live key collection, so adding or removing packages while
        /// it is in use makes it throw.
        /// </summary>
        public virtual IXPEnumerator GetKeys() {
            return new XPEnumerator(m_VariablePackages.Keys.GetEnumerator());
        }
    }
}
