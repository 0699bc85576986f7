/*
 * Holds named values in a hashtable: strings, ints, doubles, XPDateTime, one- and two-dimensional
 * Object arrays and nested bags. It converts the whole tree to and from a compact UTF-8 XML byte
 * array. SaveToXML walks the tree with WriteXMLNode, which recurses into nested bags and hands
 * leaf values to WriteXMLPrimitive. LoadFromXML streams the bytes back through LoadXMLNode, which
 * uses a stack of bags to track nesting and fills each array as its elements arrive. Array
 * positions travel as comma-joined index strings, built by GetIndicesAsString and parsed by
 * GetIndicesAsArray.
 */
using System;
using System.Text;
using System.Xml;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.sharedcache;

namespace com.dalrilia.openkernel.impl.sharedcache
{
	public class SCPropertyBag : ISCPropertyBag, IOKSharedCacheNode
	{
		/// <summary>
		/// These are the tag names for each value kind. LoadXMLNode compares element names against
		/// them, so the writer and the reader must keep using the same set.
		/// </summary>
		private const String STRING_ELEMENT	= "s";
		private const String INT_ELEMENT	= "i";
		private const String DOUBLE_ELEMENT	= "d";	
		private const String DATETIME_ELEMENT	= "t";
		private const String ARRAY_ELEMENT		= "a"; 
		private const String PROPBAG_ELEMENT	= "p";
		
		/// <summary>
		/// Holds the entry's key, or, for an array element, its index string. ARRAY_COUNT_ATTRIBUTE
		/// holds an array's dimensions, such as "5" or "2,3".
		/// </summary>
		private const String NAME_ATTRIBUTE	= "n";
		private const String ARRAY_COUNT_ATTRIBUTE	= "c";
		
		private const char ARRAY_INDEX_DELIM = ',';
		
		private XPHashtable m_hashtable;
		
		public SCPropertyBag()
		{
			try
			{
				m_hashtable = new XPHashtable();
			}
			catch( Exception e )
			{
				throw XPException.GetInstance( "Unable to create SCPropertyBag.", e );
			}
		}

		public void PutElement( String key, String _value )
		{
			AssertValueIsNotNull( _value );
		  	m_hashtable.PutElement( key, _value );
		}

		/// <summary>
		/// Value types cannot be null, so the int and double overloads skip the null check.
		/// </summary>
		public void PutElement( String key, int _value )
		{
		  	m_hashtable.PutElement( key, _value );
		}

		public void PutElement( String key, double _value )
		{
		  	m_hashtable.PutElement( key, _value );	
		}

		public void PutElement( String key, XPDateTime _value )
		{
			AssertValueIsNotNull( _value );
		  	m_hashtable.PutElement( key, _value );
		}

		public void PutElement( String key, Object[] _value )
		{
			AssertValueIsNotNull( _value );
		  	m_hashtable.PutElement( key, _value );
		}

		public void PutElement( String key, Object[][] _value )
		{
			AssertValueIsNotNull( _value );
		  	m_hashtable.PutElement( key, _value );
		}

		public void PutElement( String key, ISCPropertyBag _value )
		{
			AssertValueIsNotNull( _value );
		 	m_hashtable.PutElement( key, _value );
		}
		
		public void PutElement( String key, Object _value )
		{	
			AssertValueIsNotNull( _value );
			m_hashtable.PutElement( key, _value );
		}

		public String GetElementAsString( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return XPConvert.ToString( _value );
		}

		public int GetElementAsInt( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return XPConvert.ToInteger( _value );
		}

		public double GetElementAsDouble( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return XPConvert.ToDouble( _value );
		}
	
		/// <summary>
		/// These casts return null for a missing key and throw InvalidCastException when the stored
		/// value is of another kind.
		/// </summary>
		public XPDateTime GetElementAsDateTime( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return (XPDateTime)_value;
		}
		
		public Object[] GetElementAsArrayID( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return (Object[])_value;
		}

		public Object[][] GetElementAsArray2D( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return (Object[][])_value;
		}
		
	
		public ISCPropertyBag GetElementAsISCPropertyBag( String key )
		{
		  Object _value	= m_hashtable.GetElement( key );
		  return (ISCPropertyBag)_value;
		}

		public Object GetElement( String key )
		{
			return m_hashtable.GetElement( key );
		}

		public void RemoveElement( String key )
		{
			m_hashtable.RemoveElement( key );
		}

		public void Clear()
		{
			m_hashtable.Clear();
		}

		private void AssertValueIsNotNull( Object _value )
		{
			if( null == _value )
			{
				throw new XPNullPointerException( "SCPropertyBag.PutElement(): Null is not a valid value and cannot be added to the property bag." );
			}
		}

		public IXPEnumerator GetKeys()
		{
			return m_hashtable.GetKeys();
		}

		public IXPEnumerator GetElements()
		{
			return m_hashtable.GetElements();
		}
		
		/// <summary>
		/// Searches depth-first: each key of this bag is compared, and any nested bag is searched
		/// before moving to the next key. A match at any depth returns true.
		/// </summary>
		public bool ContainsKey( String key )
		{
			IXPEnumerator enm = GetKeys();
			while (enm.MoveNext()) 
			{
				Object nextKey = enm.GetCurrent();
				if (nextKey.Equals(key)) 
				{
					return true;
				}
				Object nextValue = GetElement((String) nextKey);
				if (nextValue is ISCPropertyBag) 
				{
					if (((ISCPropertyBag) nextValue).ContainsKey(key)) return true;
				}
			}
			return false;
		}
		
		public bool ContainsValue( Object cacheValue )
		{
			// Direct values are checked first in a single call; nested bags are searched
			// recursively only when that fails.
			if (m_hashtable.ContainsValue(cacheValue))
				return true;

			IXPEnumerator enm = GetElements();
			while (enm.MoveNext()) 
			{
				Object nextValue = enm.GetCurrent();
				if (nextValue is ISCPropertyBag) 
				{
					ISCPropertyBag bag = (ISCPropertyBag) nextValue;
					bool containsValue = bag.ContainsValue(cacheValue);
					if (containsValue) return true;
				}
			}

			return false;
		}
		
		public int GetSize()
		{
			return m_hashtable.GetSize();
		}

		public bool IsEmpty()
		{
			return (m_hashtable.GetSize() == 0);
		}

		public byte[] SaveToXML()
		{
			System.IO.MemoryStream temp = null;
			XmlTextWriter xmlWriter = null;

			try
			{
				temp = new System.IO.MemoryStream();
				xmlWriter = new XmlTextWriter( temp, System.Text.Encoding.UTF8 );
				// The root is passed with a null name, so it becomes an unnamed p element, which
				// LoadXMLNode later reads past.
				xmlWriter.WriteStartDocument( /* standalone */ true );
				WriteXMLNode( xmlWriter, null, this );
				xmlWriter.WriteEndDocument();
				xmlWriter.Close();
				// Close flushes the writer into the memory stream, so the bytes are taken only
				// after it.
				return temp.ToArray();
			}
			catch( Exception e )
			{
				throw XPException.GetInstance( "SCPropertyBag.SaveToXML: Unable to save to XML.", e );
			}
			finally
			{
				if( xmlWriter != null )
				{
					xmlWriter.Close();
				}
					
				if( temp != null )
				{
					temp.Close();
				}
			}
		}

		public void LoadFromXML( byte[] xmlBytes )
		{
			System.IO.MemoryStream temp = null;
			XmlTextReader xmlReader = null;

			try
			{
				temp	 = new System.IO.MemoryStream( xmlBytes );
				xmlReader	 = new XmlTextReader( temp );
				// A document that carries a DTD makes the reader throw, which is reported as
				// XPException. With no resolver, no external resource is fetched.
				xmlReader.DtdProcessing	 = DtdProcessing.Prohibit;
				xmlReader.XmlResolver	 = null;
				LoadXMLNode( xmlReader, this );
			}
			catch( Exception e )
			{
				throw XPException.GetInstance( "SCPropertyBag.LoadFromXML: Unable to load from XML.", e );
			}
			finally
			{
				if( xmlReader != null )
				{
					xmlReader.Close();
				}
					
				if( temp != null )
				{
					temp.Close();
				}
			}
		}


		/// <summary>
		/// Rebuilds entries into currentNode from a flat stream of reader nodes. xmlElement
		/// remembers the last opened element so that a following text node knows its type.
		/// doingArray and arrayObj send values into the most recently opened array instead of the
		/// current bag.
		/// </summary>
		protected void LoadXMLNode( XmlTextReader xmlReader, ISCPropertyBag currentNode )
		{
			String xmlElement	= null;
			String label		= null;
			System.Collections.Stack stack	= new System.Collections.Stack();
			
			bool doingArray	= false;
			Object arrayObj		= null;
			
			try
			{
				// These two reads pass over the XML declaration and the root p element as
				// SaveToXML writes them, so the root's children load straight into currentNode.
				xmlReader.Read();
				xmlReader.Read();
			
				while( xmlReader.Read() )
				{
					String name	= xmlReader.Name;
				
					switch( xmlReader.NodeType )
					{
						case XmlNodeType.Element:
					
							xmlElement	= name;
							// Read before MoveToAttribute, because once the reader sits on an
							// attribute, IsEmptyElement no longer describes the element. The
							// element name was captured earlier for the same reason.
							bool isEmptyElement	= xmlReader.IsEmptyElement;
							
							xmlReader.MoveToAttribute( NAME_ATTRIBUTE );
							label	= xmlReader.Value;
							
							// An empty string element produces no text node, so the entry is first
							// set to String.Empty; a following text node overwrites it.
							if( STRING_ELEMENT.Equals( xmlElement ) )
							{
								if( doingArray )
								{
									PutValueInArray( arrayObj, GetIndicesAsArray( label ), String.Empty );
								}
								else
								{
									((IOKSharedCacheNode)currentNode).PutElement( label, String.Empty );
								}
							}
						
							if( ARRAY_ELEMENT.Equals( xmlElement ) )
							{
								// An empty array element has no end tag, so doingArray stays false
								// and no later value is sent into it.
								doingArray = !isEmptyElement;
								arrayObj = null;
							
								xmlReader.MoveToAttribute( ARRAY_COUNT_ATTRIBUTE );
							
								int[] indices	= GetIndicesAsArray( xmlReader.Value );
				
								// Example: c="2,3" builds a jagged array of 2 rows, each 3 long.
								// The array is stored under its label now and filled in place as
								// its elements are read.
								if( indices.Length == 1 )
								{
									int length	= indices[0];
									arrayObj	= new Object[length];
								}
								else if( indices.Length == 2 )
								{
									int rows	= indices[0];
									int columns	= indices[1];
									arrayObj	= new Object[rows][];
								
									for( int i = 0; i < ((Object[])arrayObj).Length; i++ )
									{
										((Object[])arrayObj)[i]	= new Object[columns];
									}
								}

								if( arrayObj != null )
								{
									((IOKSharedCacheNode)currentNode).PutElement( label, arrayObj );
								}
							}
							else if( PROPBAG_ELEMENT.Equals( xmlElement ) )
							{
								ISCPropertyBag child	= new SCPropertyBag();
								currentNode.PutElement( label, child );
								
								// An empty p element yields no EndElement, so it is pushed only
								// when it has content; otherwise no end tag would ever pop it.
								if( !isEmptyElement )
								{
									stack.Push( currentNode ); 
									currentNode	= child;
								}
							}
				
							break;
				
						case XmlNodeType.Text:
						// The whitespace node types are included so that a string value made only
						// of spaces is still read.
						case XmlNodeType.Whitespace:
						case XmlNodeType.SignificantWhitespace:
		
							Object _value	= null;
							
							if( STRING_ELEMENT.Equals( xmlElement ) )
							{
								_value	= xmlReader.Value;
							}
							else if( INT_ELEMENT.Equals( xmlElement ) )
							{
								_value	= XPConvert.ToInteger( xmlReader.Value );
							}
							else if( DOUBLE_ELEMENT.Equals( xmlElement ) )
							{
								_value	= XPConvert.ToDouble( xmlReader.Value );
							}
							else if( DATETIME_ELEMENT.Equals( xmlElement ) )
							{
								long millisecs	= XPConvert.ToLong( xmlReader.Value );
								_value	= new XPDateTime( millisecs );
							}

							if( _value != null )
							{
								if( doingArray )
								{
									int[] index	= GetIndicesAsArray( label );
									PutValueInArray( arrayObj, index, _value );
								}
								else
								{
									((IOKSharedCacheNode)currentNode).PutElement( label, _value );
								}
							}

							break;
				
						case XmlNodeType.EndElement:
							// Reset so that whitespace after an end tag is not taken as a value of
							// the element just closed.
							xmlElement	= null;
		
							if( ARRAY_ELEMENT.Equals( xmlReader.Name ) )
							{
								doingArray	= false;
							}
							
							if( PROPBAG_ELEMENT.Equals( xmlReader.Name ) )
							{
								// The root p's end tag finds an empty stack and leaves currentNode
								// as it is.
								if( stack.Count != 0 )
								{
									currentNode	= (ISCPropertyBag)stack.Pop();
								}
							}
							break;
					}
				}
			}
			catch( Exception e )
			{
				throw XPException.GetInstance( "SCPropertyBag.LoadXMLNode: Unable to load XML.", e );
			}
		}

		/// <summary>
		/// The number of indices picks the shape: [4] stores into a one-dimensional array, and
		/// [1,2] stores into row 1, column 2 of a jagged one. Any other count stores nothing.
		/// </summary>
		private void PutValueInArray( Object _array, int[] arrayIndices, Object _value )
		{
			if( arrayIndices.Length == 1 )
			{
				int index	= arrayIndices[0];
				Object[] array	= (Object[])_array;
				array[index]	= _value;
			}
			else if( arrayIndices.Length == 2 )
			{
				int index1	= arrayIndices[0];
				int index2	= arrayIndices[1];
				Object[][] array	= (Object[][])_array;
				array[index1][index2]	= _value;
			}
		}

		/// <summary>
		/// Example: {1,2} gives "1,2" and {4} gives "4". The array must hold at least one index.
		/// </summary>
		private String GetIndicesAsString( int[] indices )
		{
			StringBuilder sbIndices	= new StringBuilder();
		
			for( int i = 0; i < indices.Length - 1; i++ )
			{
				sbIndices.Append( XPConvert.ToString( indices[i] ) );
				sbIndices.Append( ARRAY_INDEX_DELIM );
			}
			sbIndices.Append( indices[ indices.Length - 1 ] );
			
			return sbIndices.ToString();
		}


		private int[] GetIndicesAsArray( String indices )
		{
			String[] stringIndices	= indices.Split( new char[] {ARRAY_INDEX_DELIM} );
			int[] indicesArray	= new int[ stringIndices.Length ];

			for( int i = 0; i < indicesArray.Length; i++ )
			{
				indicesArray[i]	= XPConvert.ToInteger( stringIndices[i] );
			}

			return indicesArray;
		}
		
		/// <summary>
		/// Writes one typed element with the value as text, with XPDateTime written as
		/// milliseconds. Null and any other type write nothing, so such array slots reload as null.
		/// </summary>
		protected void WriteXMLPrimitive( XmlTextWriter xmlWriter, String name, Object _value )
		{
			if( _value is String )
			{
				xmlWriter.WriteStartElement( STRING_ELEMENT );
				xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				xmlWriter.WriteString( (String)_value );
				xmlWriter.WriteEndElement();
			}
			else if( _value is int )
			{
				xmlWriter.WriteStartElement( INT_ELEMENT );
				xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				xmlWriter.WriteString( XPConvert.ToString( (int)_value ) );
				xmlWriter.WriteEndElement();
			}
			else if( _value is double )
			{
				xmlWriter.WriteStartElement( DOUBLE_ELEMENT );
				xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				xmlWriter.WriteString( XPConvert.ToString( (double)_value ) );
				xmlWriter.WriteEndElement();
			}
			else if( _value is XPDateTime )
			{
				xmlWriter.WriteStartElement( DATETIME_ELEMENT );
				xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				long datetime	= ((XPDateTime)_value).GetTimeInMilliSeconds();
				xmlWriter.WriteString( XPConvert.ToString( datetime ) );
				xmlWriter.WriteEndElement();
			}
		}

		protected void WriteXMLNode( XmlTextWriter xmlWriter, String name, Object _value )
		{
			// Checked before Object[] because, through array covariance, a jagged Object[][] is
			// also an Object[].
			if( _value is Object[][] )
			{
				Object[][] array2D	= (Object[][])_value;
				int rows	= array2D.Length;
				int columns	= 0;
				// The written column count is the longest row: rows of lengths 2 and 3 give
				// c="2,3", and on reload both rows get 3 slots.
				for( int i = 0; i < rows; i++ )
				{
					columns	= Math.Max( columns, array2D[i].Length );
				}
				
				xmlWriter.WriteStartElement( ARRAY_ELEMENT );
				xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				xmlWriter.WriteAttributeString( ARRAY_COUNT_ATTRIBUTE, GetIndicesAsString( new int[] {rows, columns} ) );

				for( int i = 0; i < rows; i++ )
				{
					for( int j = 0; j < array2D[i].Length; j++ )
					{
						// Array slots go only through WriteXMLPrimitive, so a nested array or bag
						// inside an array is not written.
						WriteXMLPrimitive( xmlWriter, GetIndicesAsString( new int[] {i,j} ), array2D[i][j] );
					}
				}
				xmlWriter.WriteEndElement();
			}
			else if( _value is Object[] )
			{
				Object[] array	= (Object[])_value;
				int length	= array.Length;
				
				xmlWriter.WriteStartElement( ARRAY_ELEMENT );
				xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				xmlWriter.WriteAttributeString( ARRAY_COUNT_ATTRIBUTE, XPConvert.ToString( length ) );

				for( int j = 0; j < length; j++ )
				{
					WriteXMLPrimitive( xmlWriter, GetIndicesAsString( new int[] {j} ), array[j] );
				}
				xmlWriter.WriteEndElement();
			}
			else if( _value is ISCPropertyBag )
			{
				xmlWriter.WriteStartElement( PROPBAG_ELEMENT );
				
				// SaveToXML passes a null name for the root, so the root p element is written
				// without the name attribute.
				if( name != null )
				{
					xmlWriter.WriteAttributeString( NAME_ATTRIBUTE, name );
				}

				ISCPropertyBag pb	= (ISCPropertyBag)_value;
				IXPEnumerator e	= pb.GetKeys();

				while( e.MoveNext() )
				{
					String key	= (String)e.GetCurrent();
					Object _value2	= pb.GetElement( key );
					this.WriteXMLNode( xmlWriter, key, _value2 );
				}

				xmlWriter.WriteEndElement();
			}
			else
			{
				WriteXMLPrimitive( xmlWriter, name, _value );
			}
		}
	}
}
