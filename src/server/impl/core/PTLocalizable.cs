using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.util;
using com.dalrilia.openkernel.log;
using com.dalrilia.openkernel.db;
using com.dalrilia.openfoundation;
using com.dalrilia.openlog;

namespace com.dalrilia.server.impl.core
{
	/// <summary>
	/// Holds the name, description and primary language of an object together with their localized variants.
	/// </summary>
	public class PTLocalizable : PTBase, IPTLocalizable
	{
        /// <summary>
		/// Hold the cache.  Used for things like changing the primary
		/// language of an object with respect to the cache.
		/// </summary>
		private InternalSession m_internalSession;
        
		/// <summary>
		/// Fixed at construction. When false, the localized getters fall back to the plain name and
		/// description, and the localized setters throw.
		/// </summary>
		private bool m_supportsLocalization;
		/// <summary>
		/// Set only when SetIsLocalized really changes the flag. Storing with localization turned
		/// off uses it to delete all cached translations. It is never reset in this class.
		/// </summary>
		private bool m_isLocalizedChanged;

		private int m_classID;
		private string m_name = "";
		private string m_description = "";
		private string m_primaryLanguage = "EN";
		protected bool m_isLocalized = false;

		/// <summary>
		/// True once a pending translation array has been staged, through SetLocalizedNames or
		/// SetLocalizedDescriptions or SetPrimaryLang. While true, reads use the staged array
		/// instead of the shared cache, even when that array is null.
		/// </summary>
		protected bool m_isNewLocalizedDescriptionsSet;
		protected bool m_isNewLocalizedNamesSet;

		/// <summary>
		/// Pending translations as two parallel columns: [0][i] is a language code and [1][i] is
		/// the text in that language. A successful store clears it.
		/// </summary>
		protected object[][] m_newLocalizedNames;
		protected object[][] m_newLocalizedDescriptions;

		/// <summary>
		/// Hold a var to remember the context in case
		/// you need to modify the name or description
		/// </summary>
		private IPTServerContext m_serverContext;

		/// <summary>
		/// Column names used when serializing to a property bag
		/// </summary>
		private string m_nameColumn = null;
		private string m_descriptionColumn = null;
		private string m_isLocalizedColumn = null;
		private string m_langColumn = null;

		/// <summary>
		/// When true, the object has no description. Descriptions are then neither stored nor
		/// loaded, their getters return null and their setters do nothing.
		/// </summary>
		private bool m_bNoDescription = true;

        /// <summary>
        /// Constructor.  Use the default column names of NAME, DESCRIPTION,
        /// ISLOCALIZED, and LANG for the name of the columns in the database
        /// </summary>
        /// <param name="internalSession">Package private</param>
        /// <param name="classID">Package private</param>
        /// <param name="serverContext">Package private</param>
        /// <param name="supportsLocalization">Package private</param>
        public PTLocalizable(InternalSession internalSession, int classID, IPTServerContext serverContext, bool supportsLocalization)
		{
            this.m_internalSession = internalSession;
			this.m_classID = classID;
			this.m_serverContext = serverContext;
			this.m_supportsLocalization = supportsLocalization;
			
			this.m_nameColumn = "NAME";
			this.m_descriptionColumn = "DESCRIPTION";
			this.m_isLocalizedColumn = "ISLOCALIZED";
			this.m_langColumn = "LANG";
			this.m_bNoDescription = false;
			this.m_primaryLanguage = GetDefaultPrimaryLanguage(internalSession);   
		}

        /// <summary>
        /// Constructor.  Pass in custom db column names
        /// </summary>
        /// <param name="internalSession">Package private</param>
        /// <param name="classID">Package private</param>
        /// <param name="serverContext">Package private</param>
        /// <param name="supportsLocalization">Package private</param>
        /// <param name="strNameColumn">Package private</param>
        /// <param name="strDescriptionColumn">Package private</param>
        /// <param name="strIsLocalizedColumn">Package private</param>
        /// <param name="strLangColumn">Package private</param>
        public PTLocalizable(InternalSession internalSession, int classID, IPTServerContext serverContext, bool supportsLocalization
			, string strNameColumn, string strDescriptionColumn, string strIsLocalizedColumn, string strLangColumn)
		{
            this.m_internalSession = internalSession;
			this.m_classID = classID;
			this.m_serverContext = serverContext;
			this.m_supportsLocalization = supportsLocalization;

			this.m_nameColumn = strNameColumn;
			this.m_descriptionColumn = strDescriptionColumn;
			this.m_isLocalizedColumn =  strIsLocalizedColumn;
			this.m_langColumn = strLangColumn;
			// A null or empty description column name leaves the object without a description.
			if(m_descriptionColumn != null && !("".Equals( m_descriptionColumn )))
				this.m_bNoDescription = false;
			this.m_primaryLanguage = GetDefaultPrimaryLanguage(internalSession);   
		}

		#region IPTUnknown Members

        /// <summary>
        /// Virtual method to make serialization possible for this object.
        /// </summary>
        /// <param name="bag">A property bag to store to or load from</param>
        /// <param name="storing">If storing is true, then this object will be stored into the property bag.  If storing is false, then this object will be loaded with whatever data was in the property bag.</param>
        public virtual void Serialize(IXPPropertyBag bag, bool storing)
        {
			if(storing)
			{
				// Plain fields are written first, then the cached translations are changed to
				// match. The save goes ahead even without a session; translation changes are
				// skipped in that case.
				PTBasePersist.PXSTRING_SAVE(bag, this.m_nameColumn, this.m_name);
				if(!m_bNoDescription)
					PTBasePersist.PXSTRING_SAVE(bag, this.m_descriptionColumn, this.m_description);
				PTBasePersist.PXINT_SAVE(bag, this.m_isLocalizedColumn, this.m_isLocalized ? 1 : 0);
				PTBasePersist.PXSTRING_SAVE(bag, this.m_langColumn, this.m_primaryLanguage);

				if(this.GetSupportsLocalization())
				{
					InternalSession internalSession = this.m_internalSession;
					if(null != internalSession)
					{
						// String type 0 is names and 1 is descriptions; the cache is keyed by
						// class ID, object ID and this type.
						StoreLocalizedStringChangesStatic(this, 
							0, this.m_isNewLocalizedNamesSet, this.m_newLocalizedNames, 
							this.m_isLocalized, this.m_isLocalizedChanged, 
							internalSession, this.m_classID, m_serverContext.GetObjectID());

                        if (!m_bNoDescription)
                        {
                            StoreLocalizedStringChangesStatic(this,
                                1, this.m_isNewLocalizedDescriptionsSet, this.m_newLocalizedDescriptions,
                                this.m_isLocalized, this.m_isLocalizedChanged,
                                internalSession, this.m_classID, m_serverContext.GetObjectID());
                        }
                    }
				}
			}
			else
			{
				this.m_name = PTBasePersist.PXSTRING_LOAD(bag, this.m_nameColumn, "");
				if(!m_bNoDescription)
					this.m_description = PTBasePersist.PXSTRING_LOAD(bag, this.m_descriptionColumn, "");
				this.m_isLocalized = PTBasePersist.PXINT_LOAD(bag, this.m_isLocalizedColumn, 0) != 0;
				// When the bag has no language, "EN" is used, not the session default chosen in
				// the constructor.
				this.m_primaryLanguage = PTBasePersist.PXSTRING_LOAD(bag, this.m_langColumn, "EN");
			}
		}
		#endregion		

        /// <summary>
        /// Returns the Name of this object.  All objects can have an internal Name, even if they do not have an internal description.
        /// </summary>
        /// <returns></returns>
        public virtual string GetName()
        {
            return this.m_name;
        }

        /// <summary>
        /// Sets the Name for this object.  All objects can have an internal Name, even if they do not have an internal description.
        /// </summary>
        /// <param name="name">The name to set to this object.</param>
        public virtual void SetName(string name)
        {
            // A name must have 1 to 255 characters; null and empty are rejected. The description
            // allows null and empty but also has a limit of 255.
            if (null == name || 0 == name.Length || name.Length > 255)
            {
                throw ThrowException("Error in PTLocalizable::SetName. Invalid name.",
                    -2147024809);
            }

            this.m_name = name;
        }

        /// <summary>
        /// Returns the description of this object.  Not all objects have a description, so for those objects, this function returns null.
        /// </summary>
        /// <returns></returns>
        public virtual string GetDescription()
        {
            if (!m_bNoDescription)
            {
                return this.m_description;
            }
            return null;
        }

        /// <summary>
        /// Sets the description of this object.  Not all objects have a description, so for those objects, this function does nothing.
        /// </summary>
        /// <param name="description">The description to set to this object.</param>
        public virtual void SetDescription(string description)
        {
            if (!m_bNoDescription)
            {
                if (null != description && description.Length > 255)
                {
                    throw ThrowException("Error in PTLocalizable::SetDescription. Description too long.",
                    	-2147024809);
                }
                this.m_description = description;
            }
        }

        /// <summary>
        /// Returns the 2 dimensional object array containing the localized versions of this object's Name.
        /// Array contains 2 1-dimensional arrays.  The first 1 dimensional array contains the language code, the
        /// second 1 dimensional array contains the localized variant of the Name. The primary language (and string)
        /// is contained in GetPrimaryLanguage, and GetName functions, not this one.
        /// </summary>
        /// <returns></returns>
        public virtual object[][] GetLocalizedNames()
        {
            if (!this.GetSupportsLocalization())
            {
                throw ThrowException("This object does not support localization", -2147467263);
            }
            return GetLocalizedStringsStatic(0, 
                m_isNewLocalizedNamesSet, m_newLocalizedNames,
                m_isLocalized, m_internalSession, m_classID, m_serverContext.GetObjectID());
        }
        /// <summary>
        /// Sets the localized versions of this object's Names.
        /// Array param contains 2 1-dimensional arrays.  The first 1 dimensional array contains the language code, the
        /// second 1 dimensional array contains the localized variant of the name.  You should not pass the primary 
        /// language (and string) in this array.  The primary language is set through the SetPrimaryLanguage, and SetName functions.
        /// You may delete localized names for this object by removing the language from the list (ie, delete all entries that have this language code
        /// in the first 1 dimensional array).
        /// </summary>
        /// <param name="localizedNames">The new list of localized names for this object.</param>
        public virtual void SetLocalizedNames(object[][] localizedNames)
        {
            if (!this.GetSupportsLocalization())
            {
                throw ThrowException("This object does not support localization", -2147467263);
            }
            SetLocalizedStringsStatic(this, localizedNames, this.m_primaryLanguage, 0);
        }

        /// <summary>
        /// Returns the localized version of the Name for this object, depending on the internal language of the session that is looking at this object.
        /// If an internal language has not been set for this object, then it returns the Name at GetName.
        /// </summary>
        /// <returns></returns>
        public virtual string GetLocalizedName()
        {
            if (!this.GetSupportsLocalization())
            {
                return this.m_name;
            }
            return GetLocalizedStringStatic(0, 
                m_isNewLocalizedNamesSet, m_newLocalizedNames,
                m_isLocalized, m_internalSession, m_classID, m_serverContext.GetObjectID(),
                this.m_primaryLanguage, this.m_name);
        }

        /// <summary>
        /// Returns the 2 dimensional object array containing the localized versions of this object's Description.
        /// Array contains 2 1-dimensional arrays.  The first 1 dimensional array contains the language code, the
        /// second 1 dimensional array contains the localized variant of the Description. The primary language (and string)
        /// is contained in GetPrimaryLanguage, and GetDescription functions, not this one.
        /// </summary>
        /// <returns></returns>
        public virtual object[][] GetLocalizedDescriptions()
        {
            if (!m_bNoDescription)
            {
                if (!this.GetSupportsLocalization())
                {
                    throw ThrowException("This object does not support localization", -2147467263);
                }
                return GetLocalizedStringsStatic(1, 
                    m_isNewLocalizedDescriptionsSet, m_newLocalizedDescriptions,
                    m_isLocalized, m_internalSession, m_classID, m_serverContext.GetObjectID());
            }
            return null;
        }
        /// <summary>
        /// Sets the localized versions of this object's Descriptions.
        /// Array param contains 2 1-dimensional arrays.  The first 1 dimensional array contains the language code, the
        /// second 1 dimensional array contains the localized variant of the description.  You should not pass the primary 
        /// language (and string) in this array.  The primary language is set through the SetPrimaryLanguage, and SetDescription functions.
        /// You may delete localized descriptions for this object by removing the language from the list (ie, delete all entries that have this language code
        /// in the first 1 dimensional array).
        /// </summary>
        /// <param name="localizedDescriptions">The new list of localized descriptions for this object.</param>
        public virtual void SetLocalizedDescriptions(object[][] localizedDescriptions)
        {
            if (!m_bNoDescription)
            {
                if (!this.GetSupportsLocalization())
                {
                    throw ThrowException("This object does not support localization", -2147467263);
                }
                SetLocalizedStringsStatic(this, localizedDescriptions, this.m_primaryLanguage, 1);
            }
        }

        /// <summary>
        /// Returns the localized version of the Description for this object, depending on the internal language of the session that is looking at this object.
        /// If an internal language has not been set for this object, then it returns the Description at GetDescription.
        /// </summary>
        /// <returns></returns>
        public virtual string GetLocalizedDescription()
        {
            if (!m_bNoDescription)
            {
                if (!this.GetSupportsLocalization())
                {
                    return this.m_description;
                }
                //else try to get the localized descriptions
                return GetLocalizedStringStatic(1, 
                    m_isNewLocalizedDescriptionsSet, m_newLocalizedDescriptions,
                    m_isLocalized, m_internalSession, m_classID, m_serverContext.GetObjectID(),
                    this.m_primaryLanguage, this.m_description);
            }
            return null;
        }

        /// <summary>
        /// Checks the is localized property of this object.  If it is set to true then the descriptions and names are stored localized by language.  If it is
        /// false then the string entered in the SetName or SetDescription method will be used.  This function returns true only if GetSupportsLocalization returns
        /// true and the property value is true as well.
        /// </summary>
        /// <returns></returns>
        public virtual bool GetIsLocalized()
        {
            if (!this.GetSupportsLocalization() || !this.m_isLocalized)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the is localized property of this object.  If it is set to true then the descriptions and names are stored localized by language.  If it is
        /// false then the string entered in the SetName or SetDescription method will be used.  If the underlying object 
        /// does not support localization then the function throws an exception.
        /// </summary>
        /// <param name="isLocalized">A boolean to indicate whether the descriptions and names should be stored localized by language on the object.</param>
        public virtual void SetIsLocalized(bool isLocalized)
        {
            if (!this.GetSupportsLocalization())
            {
                throw ThrowException("This object does not support localization", -2147467263);
            }
            // Setting the flag to its current value returns early, so m_isLocalizedChanged goes
            // true only on a real change.
            if ((isLocalized && this.m_isLocalized) || (!isLocalized && !this.m_isLocalized))
            {
                return;
            }
            this.m_isLocalized = isLocalized;
            this.m_isLocalizedChanged = true;
        }

        /// <summary>
        /// Gets the the primary language of this object.  This is the language in which this object's name and description are set by default
        /// previously.
        /// </summary>
        /// <returns></returns>
        public virtual string GetPrimaryLang()
        {
            return this.m_primaryLanguage;
        }
        /// <summary>
        /// Sets the primary language.  You need to write out all your localized strings first for this object
        /// using SetLocalized[Name|Description], GetLocalized[Name|Description] will take the primary language
        /// appropriately - because then will be using the setters and getter. If you have a gap between getting
        /// and setting, you might find a state where there is garbage in your session-cache.  This will not happen
        /// unless you read from your localized name before setting, but try to be safe and do all your setting then
        /// getting with localized names.
        /// </summary>
        /// <param name="newPrimaryLang">The new primary language for this object.</param>
        public virtual void SetPrimaryLang(string newPrimaryLang)
        {
            if (null == (object)newPrimaryLang)
            {
                throw ThrowException("ERROR in SetPrimaryLang, a NULL string was passed in",
                    -2147024809);
            }
            int strLen = newPrimaryLang.Length;
            if (strLen > 10)
            {
                throw ThrowException("ERROR in SetPrimaryLang, string passed in was too long (" 
                    + newPrimaryLang.Length + " characters.)  Maximum allowed string is " 
                    + 10 + " characters.",
                    -2147024809);
            }
            // The 10-character limit matches the one SetLocalizedStringsStatic applies to each
            // translation language.
            if (0 >= strLen)
            {
                throw ThrowException("ERROR in SetPrimaryLang, string passed in was the zero length string.  The primary language may not be the zero "
                    + "length string.", -2147024809);
            }

            // The new primary language must not remain as a translation. If nothing is staged yet,
            // the cached translations are copied into the staged array so the entry can be removed
            // from them; the next store then deletes it from the cache too.
            this.m_primaryLanguage = newPrimaryLang;

            if (!this.m_isNewLocalizedNamesSet)
            {
                this.m_newLocalizedNames =
					PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(this.m_internalSession,
					this.m_classID, this.m_serverContext.GetObjectID(), 0);
                this.m_isNewLocalizedNamesSet = true;
            }
            RemoveLangStatic(this, this.m_newLocalizedNames, this.m_primaryLanguage, 0);

            if (!this.m_bNoDescription)
            {
                if (!this.m_isNewLocalizedDescriptionsSet)
                {
                    this.m_newLocalizedDescriptions =
					PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(this.m_internalSession,
						this.m_classID, this.m_serverContext.GetObjectID(), 1);
                    this.m_isNewLocalizedDescriptionsSet = true;
                }
                RemoveLangStatic(this, this.m_newLocalizedDescriptions, this.m_primaryLanguage, 1);
            }
        }

        /// <summary>
        /// Returns true if this object supports localization.
        /// </summary>
        /// <returns></returns>
        public virtual bool GetSupportsLocalization()
        {
            return m_supportsLocalization;
        }

        /// <summary>
        /// Stores the changes to a PTLocalizable object.  Look at code for more description.
        /// Package-private
        /// </summary>
        /// <param name="localizableObject">The PTLocalizable object</param>
        /// <param name="stringType">an int constant representing the type of string (name or description)</param>
        /// <param name="newArrayIsSet">boolean to represent whether the localized string array has been set by the user.</param>
        /// <param name="newLocalizedStrings">The array passed in by the user representing the changes the user has made since the last store.</param>
        /// <param name="isLocalized">The new value of the is localized flag</param>
        /// <param name="isLocalizedChanged">True if the value of isLocalized has changed since the last store.</param>
        /// <param name="internalSession">The internal session object.</param>
        /// <param name="classID">The object's class ID</param>
        /// <param name="objectID">The object's object ID</param>
        private static void StoreLocalizedStringChangesStatic(
        	PTLocalizable localizableObject,
			int stringType,
			bool newArrayIsSet, object[][] newLocalizedStrings,
			bool isLocalized, bool isLocalizedChanged,
			InternalSession internalSession, int classID, int objectID)
        {
            // A staged array makes the cache match it exactly: every staged string is written, and
            // every cached language missing from it is deleted. A staged null array therefore
            // deletes every translation.
            if (isLocalized &&
                newArrayIsSet)
            {
                //this is where we need to compare the changes to the array to
                //the cache and insert/update/remove strings from the database
                XPHashtable htNew = new XPHashtable();

                if (null != newLocalizedStrings)
                {
                    // Row 0 sets the length; row 1 must be at least as long or the read fails.
                    int newLength = newLocalizedStrings[0].Length;
                    for (int i = 0; i < newLength; ++i)
                    {
                        string language = (string)newLocalizedStrings[0][i];
                        string localizedString = (string)newLocalizedStrings[1][i];

                        PTLocalizedStrings.g_cacheLocalizedStrings.SetString(
							internalSession, classID, objectID, stringType, language, localizedString);

                        //part 2 - build a hashtable of all languages we just inserted
                        language = XPStringUtility.ToLowerCase(language);
						htNew.
                            PutElement(language, "");
                    }
                }

                //part 3 - go through a previous cache - check to see which ones are 
                //NOT in the new hashtable, if its not there - remove it.
				object[][] ptlsArray =
				PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(
					internalSession, classID, objectID, stringType);

				if (null != ptlsArray)
                {
					int len = ptlsArray[0].Length;
                    for (int i = 0; i < len; ++i)
                    {
						string language = (string)ptlsArray[0][i];
                        language = XPStringUtility.ToLowerCase(language);
                        if (!htNew.ContainsKey(language))
                        {
                            PTLocalizedStrings.g_cacheLocalizedStrings.DeleteString(internalSession, classID, objectID, stringType, language);
                        }
                    }
                }

				//it's OUR responsibility to clear out the array after a save
				switch (stringType)
				{
					case 0:
						localizableObject.m_isNewLocalizedNamesSet = false;
						localizableObject.m_newLocalizedNames = null;
						break;
					case 1:
						localizableObject.m_isNewLocalizedDescriptionsSet = false;
						localizableObject.m_newLocalizedDescriptions = null;
						break;
				}

			}
            else if (!isLocalized && isLocalizedChanged)
            {
				object[][] ptlsArray =
				PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(
					internalSession, classID, objectID, stringType);
            
				if (null != ptlsArray)
                {
					int len = ptlsArray[0].Length;
					for (int i = 0; i < len; ++i)
                    {
						string language = (string)ptlsArray[0][i];

						PTLocalizedStrings.g_cacheLocalizedStrings.DeleteString(
							internalSession, classID, objectID, stringType, language);
                    }
                }
            }
        }

        /// <summary>
        /// Returns the localized strings of the given type, or null if the object is not localized.
        /// </summary>
        /// <param name="stringType">A number to mean either 0 for "Name" or 1 for "Description" to indicate which column to search in</param>
        /// <param name="newArrayIsSet">True if the array passed in is a valid array to get the localized strings from, false otherwise</param>
        /// <param name="newLocalizedStrings">The array passed in</param>
        /// <param name="isLocalized">True if the object has localized strings, false if it contains plain strings</param>
        /// <param name="internalSession"></param>
        /// <param name="classID"></param>
        /// <param name="objectID"></param>
        /// <returns></returns>
        private static object[][] GetLocalizedStringsStatic(
			int stringType,
			bool newArrayIsSet, object[][] newLocalizedStrings,
			bool isLocalized,
			InternalSession internalSession, int classID, int objectID)
        {
			if (!isLocalized)
			{
				return null;
			}

			// A staged array wins over the cache, even when it is null, so a staged removal of all
			// translations reads back as null.
			if (newArrayIsSet)
			{
				return newLocalizedStrings;
			}

			return
				PTLocalizedStrings.g_cacheLocalizedStrings.LookupAllStrings(
					internalSession, classID, objectID, stringType);

		}

        /// <summary>
        /// Sets the localized string arrays.
        /// </summary>
        /// <param name="localizableObject">The PTLocalizable object.</param>
        /// <param name="localizedStrings">The new array containing the localized strings for this object.  See PTLocalizable.SetLocalizedNames for information on the array format.</param>
        /// <param name="primaryLang">The primary language of this object.</param>
        /// <param name="stringType">Indicates whether you want to store the localized names or descriptions (0 for Name, 1 for Description)</param>
        private static void SetLocalizedStringsStatic(
        	PTLocalizable localizableObject, object[][] localizedStrings, string primaryLang, int stringType)
        {
            //ok, if we're passed in null, it's easy, throw us into not set, with a null array.
            if (null == localizedStrings)
            {
                // A null array stages "no translations". The next store then deletes all of them,
                // as long as the object is localized.
                switch (stringType)
                {
                    case 0:
                        localizableObject.m_isNewLocalizedNamesSet = true;
                        localizableObject.m_newLocalizedNames = null;
                        break;
                    case 1:
                        localizableObject.m_isNewLocalizedDescriptionsSet = true;
                        localizableObject.m_newLocalizedDescriptions = null;
                        break;
                }
                return;
            }

            //different verification code to ensure its safe, so we can be fast-path store        
            //map localized variant to a hashtable - assert they're not setting the ptable
            if (2 != localizedStrings.Length)
            {
                throw PTBase.ThrowExceptionStatic("ERROR in PTLocalizable::ValidateLocalizedStringsStatic, passed in array doesn't have "
                    + 2 + " columns.", -2147024809);
            }

            XPHashtable htLangs = new XPHashtable();

            int languages = localizedStrings[0].Length;

            //for each language
            for (int i = 0; i < languages; ++i)
            {

                string language = (string)localizedStrings[0][i];

                if (10 < language.Length)
                {
                    throw PTBase.ThrowExceptionStatic("ERROR in PTLocalizable::ValidateLocalizedStringsStatic, passed in array contains language " 
                        + language 
                        + " which exceeds maximum allowed length of " 
                        + 10 
                        + " characters.", -2147024809);
                }

                // The duplicate check is case-sensitive, so "de" and "DE" both pass here. The
                // store then lower-cases them, and they end up writing to the same cache entry.
                if (htLangs.ContainsKey(language))
                {
                    throw PTBase.ThrowExceptionStatic(
                        "ERROR in PTLocalizable::ValidateLocalizedStringsStatic, passed in array repeats the " 
                        + language 
                        + " language.",
                        -2147024809);
                }

                //add the new language key
                htLangs.PutElement(language, "");

                string localizedString = (string) localizedStrings[1][i];
                if (localizedString.Length > 255)
                {
                    throw PTBase.ThrowExceptionStatic("ERROR in PTLocalizable::ValidateLocalizedStringsStatic, string " 
                        + localizedString 
                        + " is too long.  Maximum name is " 
                        + 255 
                        + " characters.", -2147024809);
                }

                // Setting translations also turns localization on for the object.
                if (XPStringUtility.EqualsIgnoreCase(primaryLang, language))
                {
                    throw PTBase.ThrowExceptionStatic(
                        "ERROR in PTLocalizable::ValidateLocalizedStringsStatic, string "
                        + localizedString 
                        + " in language " 
                        + language 
                        + " conflicts with the primary string.  You may not set a localized string to the primary language of the object.  Set the Name or Description directly.",
                        -2147024809);
                }

            }
            //set the local bits
			switch (stringType)
			{
				case 0:
					localizableObject.m_isNewLocalizedNamesSet = true;
					localizableObject.m_newLocalizedNames = localizedStrings;
					break;
				case 1:
					localizableObject.m_isNewLocalizedDescriptionsSet = true;
					localizableObject.m_newLocalizedDescriptions = localizedStrings;
					break;
			}
			localizableObject.m_isLocalized = true;
        }

        /// <summary>
        /// Gets the localized string array based on the language of the user's session.
        /// </summary>
        /// <param name="stringType">Indicates whether to use names or descriptions (0 for Name, 1 for Description)</param>
        /// <param name="newArrayIsSet">True if the object is set to use the array provided by the user, false if not.</param>
        /// <param name="newLocalizedStrings">The array provided by the user to override the cache, if applicable</param>
        /// <param name="isLocalized">True if this object supports localization, false if not</param>
        /// <param name="internalSession">the internal session, contains the language for the object</param>
        /// <param name="classID">The object's class ID</param>
        /// <param name="objectID">The object's object ID</param>
        /// <param name="primaryLang">The primary language of the object.</param>
        /// <param name="primaryValue">The string to use as the default value if no localized strings exist.</param>
        /// <returns></returns>
        private static string GetLocalizedStringStatic(
			int stringType,
			bool newArrayIsSet, object[][] newLocalizedStrings,
			bool isLocalized,
			InternalSession internalSession, int classID, int objectID,
			string primaryLang, string primaryValue)
		{
			String language = internalSession.GetIntlLanguage();

			// When the session uses the primary language, or the object is not localized, the
			// primary value is always returned. A staged array is searched ignoring case; if the
			// language is not found, the result also falls back to the primary value.
			if (isLocalized && !XPStringUtility.EqualsIgnoreCase(
					language, primaryLang))
			{
				if (newArrayIsSet)
				{
					if (null != newLocalizedStrings)
					{
						int len = newLocalizedStrings[0].Length;
						for (int i = 0; i < len; ++i)
						{
							string currLang = (string)newLocalizedStrings[0][i];
							if (XPStringUtility.EqualsIgnoreCase(language, currLang))
							{
								return (string)newLocalizedStrings[1][i];
							}
						}
					}
				}
				else
				{
					String newString =
						PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(
							internalSession, classID, objectID, stringType, language);

					if (null != newString)
					{
						return newString;
					}
				}
			}
			return primaryValue;
		}    

        /// <summary>
        /// Remove language from a localized objects.  This function is called during SetPrimaryLang.  It ensures that localized strings do not conflict with the primary language of an object.
        /// </summary>
        /// <param name="localizableObject">The ptlocalizable object</param>
        /// <param name="localizedStrings">The array representing the FULL localized string array for a specific string type</param>
        /// <param name="language">The language we want to get rid of</param>
        /// <param name="stringType">The stringtype in question (0, name, 1, desciprtion)</param>
        private static void RemoveLangStatic(
        	PTLocalizable localizableObject, object[][] localizedStrings, string language, int stringType)
		{
            if (null == localizedStrings)
            {
                return;
            }
            int languages = localizedStrings[0].Length;
            int whereToRemove = -1;
            //for each language
            for (int i = 0; i < languages; ++i)
            {
                string lang = (string)localizedStrings[0][i];
                if (XPStringUtility.EqualsIgnoreCase(language, lang))
                {
                    whereToRemove = i;
                    break;
                }
            }
            
            //the new primary language is in the array
            if (-1 != whereToRemove)
            {
            	// The matching column is removed from both the language row and the text row, so
            	// the two stay aligned. The shortened copy then replaces the staged field for this
            	// type.
            	XPArrayList[] listLangs = Global.ConvertTo2DArrayWithDynamicRows(localizedStrings);

				for (int i = 0; i < listLangs.Length; ++i)
				{
					listLangs[i].RemoveAt(whereToRemove);
				}

				localizedStrings = Global.ConvertFrom2DArrayWithDynamicRows(listLangs);

                switch (stringType)
                {
                    case 0:
                        localizableObject.m_newLocalizedNames = localizedStrings;
                        break;
                    case 1:
                        localizableObject.m_newLocalizedDescriptions = localizedStrings;
                        break;
                }
            }
        }

        /// <summary>
        /// Internal function that is exposed to classes that can't access the potentially abstract methods (like 
        /// those objects in the impl.infodb package)
        /// </summary>
        /// <param name="classID">The object's class id</param>
        /// <param name="objectID">The object's object id</param>
        /// <param name="stringType">The indicator of names or description (0 for name, 1 for description)</param>
        /// <param name="isLocalized">True if the object supports localization, false if not</param>
        /// <param name="internalSession">The information about the locale of the object (2 letter language code).</param>
        /// <param name="primaryValue">The name of descrpition of the object which is the default value to use when no locale strings can be found.</param>
        /// <returns></returns>
        private static string GetLocalizedStringFromCacheStatic(
			int classID, int objectID, int stringType,
			bool isLocalized, InternalSession internalSession,
			string primaryValue)
		{
            string language = internalSession.GetIntlLanguage();

            if (isLocalized)
            {
                // The cache is queried with a null session, and there is no check that the session
                // language differs from the primary one.
                string newString = PTLocalizedStrings.g_cacheLocalizedStrings.LookupString(null, classID, objectID, stringType, language);

                if (null != newString)
                {
                    return newString;
                }
            }
            return primaryValue;
        }

        /// <summary>
        /// Defaults the primary language in this object to whatever
        /// this session tells us is the default
        /// </summary>
        /// <param name="internalSession"></param>
        /// <returns>the default language for the properties in this object (the language of the session)</returns>
        private static string GetDefaultPrimaryLanguage(InternalSession internalSession)
        {
            String defaultPrimaryLang = null;
            
            if (null != internalSession)
            {
                defaultPrimaryLang = internalSession.GetIntlLanguage();
            }
            
            if (null == (object)defaultPrimaryLang)
            {
                return "EN";
            }
            
            // Example: "de" gives "DE", and "en-us" gives "EN". Codes starting with "zh" keep the
            // full upper-cased value, so "zh-tw" gives "ZH-TW" and Chinese variants stay apart. A
            // null, empty or 1-character language gives "EN".
            if (2 == defaultPrimaryLang.Length)
            {
                return XPStringUtility.ToUpperCase(defaultPrimaryLang);
            }

            if (2 < defaultPrimaryLang.Length)
            {
                string candidateString = XPStringUtility.Substring(defaultPrimaryLang, 0, 2);
                if (0 == XPStringUtility.CompareIgnoreCase(candidateString, "zh"))
                {
                    return XPStringUtility.ToUpperCase(defaultPrimaryLang);
                }
                else
                {
                    return XPStringUtility.ToUpperCase(candidateString);
                }
            }
            return "EN";
        }

        /// <summary>
        /// internal function that gets the localized name without calling getName
        /// Package Private
        /// </summary>
        /// <param name="classID">The object's class id</param>
        /// <param name="objectID">The object's object id</param>
        /// <param name="isLocalized">True if the object supports localization, false if not</param>
        /// <param name="primaryName">The name of the object which is the default value to use when no locale strings can be found.</param>
        /// <param name="internalSession">The information about the locale of the object (2 letter language code).</param>
        public static string GetLocalizedNameFromCacheStatic(
            int classID, int objectID,
            bool isLocalized, InternalSession internalSession,
            string primaryName)
		{
			return GetLocalizedStringFromCacheStatic(
				classID, objectID, 0, isLocalized, internalSession, primaryName);
		}
        /// <summary>
        /// internal function that gets the localized description without calling description
        /// Package Private
        /// </summary>
        /// <param name="classID">The object's class id</param>
        /// <param name="objectID">The object's object id</param>
        /// <param name="isLocalized">True if the object supports localization, false if not</param>
        /// <param name="primaryDescription">The name of description of the object which is the default value to use when no locale strings can be found.</param>
        /// <param name="internalSession">The information about the locale of the object (2 letter language code).</param>
        public static string GetLocalizedDescriptionFromCacheStatic(
            int classID, int objectID,
            bool isLocalized, InternalSession internalSession,
            string primaryDescription)
		{
            return GetLocalizedStringFromCacheStatic(
				classID, objectID, 1, isLocalized, internalSession, primaryDescription);
		}
	}
}
