/*
 * Singleton serializer that converts any object to bytes and back with .NET's BinaryFormatter over
 * a MemoryStream. A failure in either direction is rethrown as XPException with the original
 * exception attached, and the stream is closed in a finally block.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache.serialization;
using com.dalrilia.openkernel.impl.sharedcache.util;

namespace com.dalrilia.openkernel.impl.sharedcache.serialization
{
    /// <summary>
    /// Simple Serializer for serializing objects into a sharedcache and vice versa
    /// </summary>
    public class NativeSerializer : IOKSerializer
    {
        private static readonly NativeSerializer ourInstance = new NativeSerializer();

        public static NativeSerializer GetInstance()
        {
            return ourInstance;
        }

        private NativeSerializer()
        {
        }

        /// <summary>
        /// The value must be serializable by BinaryFormatter; ToArray copies the written bytes out
        /// before the finally block closes the stream.
        /// </summary>
        public virtual byte[] Serialize(Object val)
        {
            BinaryFormatter objectSerializer = null;
            MemoryStream byteOutputStream = null;
            try
            {
                objectSerializer = new BinaryFormatter();
                byteOutputStream = new MemoryStream();
                objectSerializer.Serialize(byteOutputStream, val);
                return byteOutputStream.ToArray();
            }
            catch (Exception e)
            {
                // Wraps any failure, for example a type not marked serializable, and puts the
                // value's string form into the error text.
                throw XPException.GetInstance("Error while serializing value (" + val + ") to byte array.", e);
            }
            finally
            {
                try
                {
                    if (byteOutputStream != null)
                    {
                        byteOutputStream.Close();
                    }
                }
                catch (Exception e)
                {
                    throw XPException.GetInstance("Cannot close output stream after serializing value (" + val + ").", e);
                }
            }
        }

        /// <summary>
        /// A null byte array makes the MemoryStream constructor throw inside the try, so it is also
        /// reported as XPException.
        /// </summary>
        public virtual Object Deserialize(byte[] bytes)
        {
            BinaryFormatter objectDeserializer = null;
            MemoryStream byteInputStream = null;
            try
            {
                objectDeserializer = new BinaryFormatter();
                byteInputStream = new MemoryStream(bytes);
                return objectDeserializer.Deserialize(byteInputStream);
            }
            catch (Exception e)
            {
                throw XPException.GetInstance("Error while de-serializing value from byte array.", e);
            }
            finally
            {
                try
                {
                    if (byteInputStream != null)
                    {
                        byteInputStream.Close();
                    }
                }
                catch (IOException e)
                {
                    throw XPException.GetInstance("Cannot close input stream after de-serialization.", e);
                }
            }
        }
    }
}
