/*
 * Holds one name and value pair for a dimension property. The constructor stores both as given,
 * with no null checks, and the two virtual getters return them unchanged.
 */
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.io;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.analytics.openusage.impl
{
    public class ASDimensionProperty
    {
        private string propertyName;
        private object propertyValue;
    
        public ASDimensionProperty(string propertyName, object propertyValue){
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
        }
    
        public virtual string getPropertyName(){
            return propertyName;
        }
    
        public virtual object getPropertyValue(){
            return propertyValue;
        }
    }
}
