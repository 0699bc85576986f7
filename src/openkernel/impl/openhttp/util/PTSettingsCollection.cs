using System										;

using IXPDictionary					= com.dalrilia.openfoundation.util.IXPDictionary						;
using IXPDictionaryEnumerator		= com.dalrilia.openfoundation.util.IXPDictionaryEnumerator				;
using IXPEnumerator					= com.dalrilia.openfoundation.util.IXPEnumerator						;
using XPSortedDictionary			= com.dalrilia.openfoundation.util.XPSortedDictionary					;
using XPStringBuilder				= com.dalrilia.openfoundation.util.XPStringBuilder						;
using IOKHttpHeaders				= com.dalrilia.openkernel.http.IOKHttpHeaders							;
using PTOpenHttpBaseObject			= com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpBaseObject		;
using PTOpenHttpService				= com.dalrilia.openkernel.impl.openhttp.core.PTOpenHttpService			;


namespace com.dalrilia.openkernel.impl.openhttp.util
{
	/// <summary>
	/// An abstraction that allows setting of headers used in a 
	/// special way for Setting Mutations - allowing a collection
	/// to update / key setting mutation headers out of Set-Header 
	/// entries.
	/// </summary>

	public class PTSettingsCollection : PTOpenHttpBaseObject
	{
	        /// <summary>
	        /// This always holds a sorted dictionary after construction, so the header string lists
	        /// pairs in key order.
	        /// </summary>
	        private IXPDictionary 		m_dictNameValuePairs 		= null;
        /// <summary>
        /// This stays null until the first update that has a non-null enumerator, so
        /// GetUpdatedNameValuePairs can return null.
        /// </summary>
        private IXPDictionary 		m_dictUpdatedNameValuePairs	= null;
        private System.String 		m_strCollectionName			= null;
        private System.String 		m_strMutatorHeaderName		= null;

        public PTSettingsCollection(PTOpenHttpService service, String collectionName, String mutatorHeaderName, IXPDictionary nameValuePairs) : base(service)
        {
            m_strCollectionName		= collectionName;
            m_strMutatorHeaderName	= mutatorHeaderName;

            m_dictUpdatedNameValuePairs	= null;

            SetNameValuePairs(nameValuePairs);
        }




        /// <summary>Return the Dictionary that contains the name-value pairs of this collection.
        /// </summary>
        /// <returns>the IXPDictionary that represents all the name-value pairs of this collection.
        /// </returns>
        public virtual IXPDictionary GetNameValuePairs()
        {
            return m_dictNameValuePairs;
        }

        /// <summary>
        /// The pairs are copied into a new dictionary, so later changes to the caller's dictionary
        /// do not reach this collection. Pairs with a null key or a null value are dropped.
        /// </summary>
        public virtual void SetNameValuePairs(IXPDictionary nameValuePairs)
        {
			m_dictNameValuePairs = new XPSortedDictionary();

			if (null != nameValuePairs && nameValuePairs.GetSize() > 0)
			{

				// copyinto the dictionary
				IXPEnumerator keysEnum = nameValuePairs.GetKeys(); 

				while (keysEnum.MoveNext())
				{
					Object key		= keysEnum.GetCurrent();
					Object value	= nameValuePairs.GetElement(keysEnum.GetCurrent());
						
					if (null != key && null != value)
					{
						m_dictNameValuePairs.PutElement(key, value);							
					}
				}
			}
        }


        /// <returns>the string that, when passed to a setting-header, would have
        /// the code re-create the state this object is in, containing the name
        /// value pairs.
        /// </returns>
        public virtual String GetHeaderValueRepresentation()
        {
			XPStringBuilder sb =  new XPStringBuilder();
			
			bool isFirstItem = true;

			IXPDictionaryEnumerator namesValEnum = m_dictNameValuePairs.GetEnumerator();

			while (namesValEnum.MoveNext())
			{
				String strName	= (String)namesValEnum.GetCurrentDictionaryEntry().GetKey();
				String strValue = (String)namesValEnum.GetCurrentDictionaryEntry().GetValue();
				
				if (!isFirstItem)
					sb.Append(",");
				
				sb.Append(strName);
				sb.Append("=");
				sb.Append(strValue);

				isFirstItem = false;			
			}
			
			return sb.ToString();
        }


        /// <summary>Given a set of NAME=VALUE pairs, updates/overwrites the matching
        /// entries of this collection and records them as updated.
        /// enumNameValues can be null - returns 0.
        /// </summary>
        /// <param name="enumNameValues">an IXPDictionaryEnumerator containing the name and value pairs. MAY BE NULL.
        /// </param>
        /// <returns> the number of pairs you updated.  
        /// </returns>
        public virtual int UpdateNameValuePairs(IXPDictionaryEnumerator enumNameValues)
        {
            int nUpdatedItems = 0;

	        if (null == enumNameValues)
	        {
		        // If you updated nothing, nUpdatedItems will be zero that is what we want.
		        return 0;
	        }

			if (null == m_dictUpdatedNameValuePairs)
			{
				m_dictUpdatedNameValuePairs	= new XPSortedDictionary();
			}

			while (enumNameValues.MoveNext())
			{
				String strName	= (String)enumNameValues.GetCurrentDictionaryEntry().GetKey();
				String strValue = (String)enumNameValues.GetCurrentDictionaryEntry().GetValue();

				m_dictNameValuePairs.PutElement(strName, strValue);
				
				m_dictUpdatedNameValuePairs.PutElement(strName, strValue);
				

				if (Config.HttpTraceBodyAndHeaders())
				{
					Logger.Debug("UpdateNameValuePairs() - Updating Name-Value [{0}, {1}]", strName, strValue);
				}

				++nUpdatedItems;				
			}

			return nUpdatedItems;
        }




        /// <summary>Updates the collection with the NAME=VALUE pairs found in the given headers,
        /// under the mutator header name and under the collection name.
        /// Returns 0 if no mutator header name is set.
        /// </summary>
        /// <param name="headers">a IOKHttpHeaders object containing the response headers.
        /// </param>
        /// <returns> the number of pairs updated.
        /// </returns>
        public virtual int UpdateNameValuePairs(IOKHttpHeaders headers)
        {
			if (null == m_strMutatorHeaderName)
			{
				return 0;
			}

			int nUpdatedItems = 0;

			// Read all setting headers from the mutation and handle them.
			nUpdatedItems = UpdateNameValuePairs(headers.GetAttributeNames(m_strMutatorHeaderName));

			// Read all feedback items from the mutation .
			nUpdatedItems += UpdateNameValuePairs(headers.GetAttributeNames(m_strCollectionName));

			return nUpdatedItems;
        }



        public virtual IXPDictionary GetUpdatedNameValuePairs()
        {
	        return m_dictUpdatedNameValuePairs;
        }

        public virtual String GetCollectionName()
        {
            return m_strCollectionName;
        }

        public virtual void  SetCollectionName(System.String collectionName)
        {
            this.m_strCollectionName = collectionName;
        }
        
        public virtual System.String GetMutatorHeaderName()
        {
	        return m_strMutatorHeaderName;
        }
        
        public virtual void  SetMutatorHeaderName(System.String mutatorHeaderName)
        {
	        this.m_strMutatorHeaderName = mutatorHeaderName;
		}		
	}
}
