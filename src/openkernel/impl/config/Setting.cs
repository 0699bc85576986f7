/*
 * Holds one typed configuration value, tagged by an integer data-type code that decides which
 * field is live and which getter may read it. Each setValue overload or setEncryptedValue stores
 * the value and sets the code; each getter first checks that some value was set, then checks the
 * code, and throws OKConfigIllegalAccessException on a mismatch. Encrypted strings are kept as
 * ciphertext in the same field as plain strings, told apart only by the code. Renaming the setting
 * also asks its owning Component to update its index.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openfoundation.security;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;

namespace com.dalrilia.openkernel.impl.config
{
    public class Setting : ConfigElement, IOKSetting
    {
        /// <summary>
        /// Owning component, set through setComponent; setName uses it to reindex, and a null owner
        /// means no reindexing.
        /// </summary>
        private Component m_component;

        /// <summary>
        /// Codes used below: -1 means no value yet, 0 is bool, 1 is int, 2 is float, 3 is plain
        /// string, 4 is date, 5 is encrypted string. Only the field matching the current code is
        /// meaningful, because an earlier value of another type stays in its field after the type
        /// changes.
        /// </summary>
        private int m_nDataType;
        private bool m_bValue;
        private int m_nValue;
        private float m_fValue;
        private String m_sValue;
        private XPDateTime m_dValue;

        /// <summary>
        /// Message texts and the cipher key used only inside this class.
        /// </summary>
        private class SETTING
        {
            public const String MSG_ILLEGAL_ACCESS_BOOL = "This setting does not contain boolean data.";
            public const String MSG_ILLEGAL_ACCESS_INT = "This setting does not contain integer data.";
            public const String MSG_ILLEGAL_ACCESS_FLOAT = "This setting does not contain float data.";
            public const String MSG_ILLEGAL_ACCESS_STRING = "This setting does not contain string data.";
            public const String MSG_ILLEGAL_ACCESS_ENCRYPTEDSTRING = "This setting does not contain encrypted string data.";
            public const String MSG_ILLEGAL_ACCESS_DATE = "This setting does not contain date data.";
            /// <summary>
            /// The setting's name is put in front of this text, so it reads as, for example,
            /// "timeout: settings cannot be set with 'null'."
            /// </summary>
            public const String MSG_NULL_VALUE = ": settings cannot be set with 'null'.";
            public const String MSG_UNINITIALIZED = "This setting has not been initialized with data.";
            /// <summary>
            /// The logger gets the value as argument 0 and the name as argument 1, so the
            /// placeholders run in reverse order of the arguments.
            /// </summary>
            public const String MSG_LOG_SET_VALUE = "Setting {1} set to {0}";
            public const String MSG_LOG_READ_DATATYPE = "Read data type {0} for setting {1}";
            public const String MSG_LOG_READ_VALUE_BOOLEAN = "Setting {1} read as {0} (boolean)";
            public const String MSG_LOG_READ_VALUE_INTEGER = "Setting {1} read as {0} (integer)";
            public const String MSG_LOG_READ_VALUE_FLOAT = "Setting {1} read as {0} (float)";
            public const String MSG_LOG_READ_VALUE_STRING = "Setting {1} read as {0} (string)";
            public const String MSG_LOG_READ_VALUE_ENCRYPTEDSTRING = "Setting {1} read as {0} (encrypted string)";
            public const String MSG_LOG_READ_VALUE_DATE = "Setting {1} read as {0} (date)";

            /// <summary>
            /// The same key is used by setValue(String, true) to encrypt and by getStringValue to
            /// decrypt, so both must keep using this one array.
            /// </summary>
            public static readonly Byte[] KEY_AES_128 = new Byte[] { 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00, 0x00 };

        }

        public Setting(ConfigLogger logger)
            : base(logger)
        {
            // Starts uninitialized so that every getter fails through testInitialized until a
            // setter has run.
            this.m_nDataType = -1;
        }

        public virtual int getDataType()
        {
            getLogger().Debug(SETTING.MSG_LOG_READ_DATATYPE, this.m_nDataType, this.m_sName);

            return this.m_nDataType;
        }
        public virtual IOKComponent getComponent()
        {
            return this.m_component;
        }
        /// <summary>
        /// The cast throws InvalidCastException for any IOKComponent that is not a Component; null
        /// passes and clears the owner.
        /// </summary>
        public virtual void setComponent(IOKComponent cOwner)
        {
            this.m_component = (Component)cOwner;
        }
        public virtual void setValue(bool value)
        {
            this.m_bValue = value;

            // Setting a bool on a setting that held an int changes the code from 1 to 0, so
            // getIntValue then throws while getBooleanValue succeeds.
            this.m_nDataType = 0;
            getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, value, this.m_sName);
        }
        public virtual void setValue(int value)
        {
            this.m_nValue = value;
            
            this.m_nDataType = 1;
            getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, value, this.m_sName);
        }
        public virtual void setValue(float value)
        {
            this.m_fValue = value;
            
            this.m_nDataType = 2;
            getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, value, this.m_sName);
        }
        public virtual void setValue(String value)
        {
            // Null is refused so that a string-typed setting always has a non-null value; the same
            // check guards the encrypted and date setters.
            if (null == value)
            {
                throw new OKConfigNullValueException(this.m_sName + SETTING.MSG_NULL_VALUE);
            }

            this.m_sValue = value;
            
            this.m_nDataType = 3;
            getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, value, this.m_sName);
        }
        public virtual void setValue(String value, Boolean bEncrypt)
        {
            if (null == value)
            {
                throw new OKConfigNullValueException(this.m_sName + SETTING.MSG_NULL_VALUE);
            }

            // With bEncrypt true the plain text is encrypted before storing and code 5 is set;
            // with false this behaves like setValue(String).
            if (bEncrypt)
            {
                XPAESCrypto cryptor = new XPAESCrypto(XPCryptoType.AES_128);
                this.m_sValue = cryptor.Encrypt(value, SETTING.KEY_AES_128);
                this.m_nDataType = 5;
            }
            else
            {
                this.m_sValue = value;
                this.m_nDataType = 3;
                getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, value, this.m_sName);
            }

        }
        /// <summary>
        /// Stores text that is already ciphertext unchanged and marks it as code 5, so
        /// getStringValue will later decrypt it with the class key.
        /// </summary>
        public virtual void setEncryptedValue(String sEncryptedValue)
        {
            if (null == sEncryptedValue)
            {
                throw new OKConfigNullValueException(this.m_sName + SETTING.MSG_NULL_VALUE);
            }

            this.m_sValue = sEncryptedValue;

            this.m_nDataType = 5;
            getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, sEncryptedValue, this.m_sName);
        }
        public virtual void setValue(XPDateTime value)
        {
            if (null == value)
            {
                throw new OKConfigNullValueException(this.m_sName + SETTING.MSG_NULL_VALUE);
            }
            
            this.m_dValue = value;
            
            this.m_nDataType = 4;
            getLogger().Debug(SETTING.MSG_LOG_SET_VALUE, value, this.m_sName);
        }
        /// <summary>
        /// Each typed getter follows the same pattern: an unset setting throws
        /// OKConfigUninitializedSettingException, a set value of another type throws
        /// OKConfigIllegalAccessException.
        /// </summary>
        public virtual Boolean getBooleanValue()
        {
            this.testInitialized();
            if (0 == this.m_nDataType)
            {
                getLogger().Debug(SETTING.MSG_LOG_READ_VALUE_BOOLEAN, this.m_bValue, this.m_sName);
                return this.m_bValue;
            }
            else
            {
                throw new OKConfigIllegalAccessException(SETTING.MSG_ILLEGAL_ACCESS_BOOL);
            }
        }
        public virtual int getIntValue()
        {
            this.testInitialized();
            if (1 == this.m_nDataType)
            {
                getLogger().Debug(SETTING.MSG_LOG_READ_VALUE_INTEGER, this.m_nValue, this.m_sName);
                return this.m_nValue;
            }
            else
            {
                throw new OKConfigIllegalAccessException(SETTING.MSG_ILLEGAL_ACCESS_INT);
            }
        }
        public virtual float getFloatValue()
        {
            this.testInitialized();
            if (2 == this.m_nDataType)
            {
                getLogger().Debug(SETTING.MSG_LOG_READ_VALUE_FLOAT, this.m_fValue, this.m_sName);
                return this.m_fValue;
            }
            else
            {
                throw new OKConfigIllegalAccessException(SETTING.MSG_ILLEGAL_ACCESS_FLOAT);
            }
        }
        /// <summary>
        /// Serves both string kinds: code 3 returns the stored text as is, code 5 decrypts the
        /// stored ciphertext and returns the plain text.
        /// </summary>
        public virtual String getStringValue()
        {
            this.testInitialized();

            switch(m_nDataType)
            {
                case 3:
                    getLogger().Debug(SETTING.MSG_LOG_READ_VALUE_STRING, this.m_sValue, this.m_sName);
                    return this.m_sValue;
                    
                case 5:
                    XPAESCrypto cryptor = new XPAESCrypto(XPCryptoType.AES_128);
                    return cryptor.Decrypt(this.m_sValue, SETTING.KEY_AES_128);

                default:
                    throw new OKConfigIllegalAccessException(SETTING.MSG_ILLEGAL_ACCESS_STRING);
            }
        }
        /// <summary>
        /// Returns the stored ciphertext without decrypting it; a plain string with code 3 is
        /// refused here.
        /// </summary>
        public virtual String getEncryptedStringValue()
        {
            this.testInitialized();
            if (5 == this.m_nDataType)
            {
                getLogger().Debug(SETTING.MSG_LOG_READ_VALUE_ENCRYPTEDSTRING, this.m_sValue, this.m_sName);
                return this.m_sValue;
            }
            else
            {
                throw new OKConfigIllegalAccessException(SETTING.MSG_ILLEGAL_ACCESS_ENCRYPTEDSTRING);
            }
        }
        public virtual XPDateTime getDateValue()
        {
            this.testInitialized();
            if (4 == this.m_nDataType)
            {
                getLogger().Debug(SETTING.MSG_LOG_READ_VALUE_DATE, this.m_dValue, this.m_sName);
                return this.m_dValue;
            }
            else
            {
                throw new OKConfigIllegalAccessException(SETTING.MSG_ILLEGAL_ACCESS_DATE);
            }
        }
        /// <summary>
        /// Shared first step of every typed getter, so the uninitialized check comes before the
        /// type check.
        /// </summary>
        private void testInitialized()
        {
            if (-1 == this.m_nDataType)
            {
                throw new OKConfigUninitializedSettingException(SETTING.MSG_UNINITIALIZED);
            }
        }
        /// <summary>
        /// The old name is saved before base.setName replaces it, because the owning component
        /// needs both the old and the new name to move its index entry.
        /// </summary>
        public override void setName(String sNameURN)
        {
            //Call method in component which handles index update
            String sOldName = this.m_sName;
            base.setName(sNameURN);
            if (null != this.m_component)
	  {	
                ((Component)m_component).reindexSetting(sOldName, sNameURN);
	  }
        }
    }
}
