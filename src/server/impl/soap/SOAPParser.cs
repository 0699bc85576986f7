/*
 * Reads a SOAP envelope into a DOM and extracts typed values from it. LoadFromFile or LoadBinary
 * must run first: they locate Body, turn a leading Fault into an exception, and make the first
 * element under Body both the method node and the active node. SelectNode and SelectNextSibling
 * move the shared m_ActiveNode cursor, and GetXML, GetAttribute and ParseXMLContentAsType read
 * relative to it. Name lookups ignore prefixes and follow href references to id-bearing elements
 * directly under Body.
 */
namespace com.dalrilia.server.impl.soap
{
	using System;
	using XPDocument = com.dalrilia.openfoundation.xml.dom.XPDocument;
	using XPNode = com.dalrilia.openfoundation.xml.dom.XPNode;
	using XPBuilder = com.dalrilia.openfoundation.xml.dom.XPBuilder;
	using XPException = com.dalrilia.openfoundation.util.XPException;

	public class SOAPParser
	{
		private const int PT_PROPERTYBAG_LOCALE = 1033;
		/// <summary>
		/// Length of the count and position arrays; slot DIM_ROW holds rows and DIM_COL holds
		/// columns, and a one-dimensional array is sized by DIM_COL alone.
		/// </summary>
		private const int c_lMaxArrayDims = 2;

		// indices used in arrays
		private const int DIM_ROW = 0;
		private const int DIM_COL = 1;

		/// <summary>
		/// Set by the loaders; the empty-envelope guard in the reader methods tests only this
		/// field.
		/// </summary>
		protected XPDocument m_XMLDoc;
		/// <summary>
		/// Cursor for relative reads; a load sets it to the method element, and after that only
		/// SelectNode and SelectNextSibling move it.
		/// </summary>
		protected XPNode m_ActiveNode = null;
		/// <summary>
		/// Search scope for href targets: only its direct children are checked.
		/// </summary>
		protected XPNode m_SOAPBody;
		protected XPNode m_SOAPMethod;
		protected System.String m_bstrtMethodName;

		/// <summary>
		/// Returns 0 when elemNode has no arrayType attribute or the attribute has no '['.
		/// Otherwise it returns 1, sets iElements[DIM_ROW] to 0 and sets iElements[DIM_COL] to the
		/// bracketed length. For 'xsd:string[3]' on an element with three child elements, that
		/// gives 1 and 3. 'xsd:int[2,3]' throws, as does a length that is negative, fails
		/// XPConvert.ToInteger or exceeds the count of element children.
		/// </summary>
		internal virtual int GetArrayDims(XPNode elemNode, int[] iElements)
		{
			int dims = 0;
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			System.String arrType;
			if (null == (arrType = GetAttributeValue(elemNode, "arrayType")))
			{
				/* element isn't an array */
			}
			else
			{
				int p1 = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(arrType,'[');
				if (-1 == p1)
				{
					return dims; // not an array
				}
				int p2 = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(arrType,',',p1);
				int p3 = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(arrType,']',p1);
				System.String buf = "";
				// A comma counts as a second dimension only if it comes before the first ']'.
				if (-1 == p2 || p2 > p3)
				{
					dims = 1;
					buf = com.dalrilia.openfoundation.util.XPStringUtility.Substring(arrType, p1+1, p3);
					iElements[DIM_ROW] = 0;
				}
				else
				{
					throw new OpenSoapException("Error in GetArrayDims parsing '" + arrType + "', only 1D arrays are supported.");
				}
				buf = com.dalrilia.openfoundation.util.XPStringUtility.Trim(buf);
				try
				{
					iElements[DIM_COL] = com.dalrilia.openfoundation.util.XPConvert.ToInteger(buf);
				}
				catch (XPException e)
				{
					throw new OpenSoapException("Error in GetArrayDims parsing 1st dimension '" + buf + "' in '" + arrType + "', expected a number.", e);
				}
				int nChildren = 0;
				XPNode child = elemNode.GetFirstChild();
				while (null != child)
				{
					if (XPNodeTypes.ELEMENT_NODE == child.GetNodeType())
					{
						nChildren++;
					}
					child = child.GetNextSibling();
				}
				if (iElements[DIM_COL] < 0 || iElements[DIM_COL] > nChildren)
				{
					throw new OpenSoapException("Error in GetArrayDims: 1st dimension '" + buf + "' in '" + arrType + "' does not match the " + nChildren + " elements present.");
				}
			}
			return dims;
		}

		/// <summary>
		/// Returns null for an element with no children, such as &lt;x/&gt;. Otherwise its first
		/// child must be a text node, or the call throws, and that text goes through ChangeType.
		/// Later text nodes are not read, and a vt that ChangeType does not handle also gives null.
		/// </summary>
		internal virtual System.Object GetXMLText(XPNode elemNode, int type)
		{
			System.String strV = "";
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			// return default if the node isn't valid
			if (elemNode.HasChildNodes())
			{
				// get the raw text
				XPNode tn = elemNode.GetFirstChild();
				if (XPNodeTypes.TEXT_NODE != tn.GetNodeType())
				{
					System.String name;
					name = tn.GetNodeName();
					throw new OpenSoapException("Error in SOAPParser::GetXMLText: Invalid XML element type (" + tn.GetNodeType() + ") in tag <" + name + ">.");
				}
				strV = tn.GetNodeValue();
				// and return it as a type
				return ChangeType(strV, type);
			}
			return null;
		}

		/// <summary>
		/// Serializes the named child of the active node with convertDOMToString, after following
		/// any href; an empty name serializes the active node itself.
		/// </summary>
		internal virtual System.String GetXML(System.String strName)
		{
			XPNode node = GetElementByName(m_ActiveNode, strName);
			return convertDOMToString(node);
		}

		internal virtual System.Object ParseXMLContentAsType(System.String Name, int vt)
		{
			return ParseXMLContentAsType(Name, vt, null);
		}

		// For 2-D arrays, also pass the column names in pasColumns
		internal virtual System.Object ParseXMLContentAsType(System.String elementName, int vt, System.String[] pasColumns)
		{
			// Reads the named child of the active node. With the 0x8 bit of vt set, it builds an
			// array from the child's element children; otherwise it returns one value from
			// GetXMLText.
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			XPNode node = GetElementByName(m_ActiveNode, elementName);

			// deal with arrays
			// clear the array bit to get the underlying type, assume only simple arrays
			// and get the dimensions
			// NOTE: Hack!  The passed type to the array may be "ambiguous".  VARIANT|ARRAY is what SOAP calls a
			// string array, but it also happens to be what MIDL calls an array of void*.  For VARIANT|ARRAY,
			// we assume an array of strings.
			if ((vt & 0x8) != 0)
			{
				// The remaining bits are the item type passed to GetXMLText for every item.
				vt &= ~0x8;
				System.Object arr;
				int[] iElements = new int[c_lMaxArrayDims];
				// 0 means no arrayType was given, so the length becomes the count of element
				// children: three <item> children give 3.
				int nDims = GetArrayDims(node, iElements);
				XPNode curel;
				if (0 == nDims)
				{
					nDims = 1;
					iElements[DIM_COL] = 0;
					curel = node.GetFirstChild();
					while (null != curel)
					{
						if (XPNodeTypes.ELEMENT_NODE == curel.GetNodeType())
						{
							iElements[DIM_COL]++;
						}
						curel = curel.GetNextSibling();
					}
				}
				// No items, whether declared or counted, returns null rather than an empty array.
				if (0 == iElements[DIM_COL])
				{
					return null;
				}
				// With column names, every child element is one row and every name is one column.
				// For example, three children and {"id","name"} give a 3 by 2 table indexed as
				// rows[i][column].
				if (null != pasColumns)
				{
					iElements[DIM_ROW] = iElements[DIM_COL];
					iElements[DIM_COL] = pasColumns.Length;
					nDims = 2;
				}
				// get memory for the array and a tracking array
				if (2 == nDims)
				{
					object[][] tmp = new object[iElements[DIM_ROW]][];
					for (int i = 0; i < iElements[DIM_ROW]; i++)
					{
						tmp[i] = new object[iElements[DIM_COL]]; //SAFEARRAY(VARIANT*)
					}
					arr = tmp;
				}
				else
				{
					arr = new object[iElements[DIM_COL]]; //SAFEARRAY(VARIANT)
				}
				// Write position; the single-column path advances DIM_COL per item and carries
				// into DIM_ROW when it reaches the length.
				int[] iPos = new int[c_lMaxArrayDims];
				iPos[DIM_ROW] = 0;
				iPos[DIM_COL] = 0;
				curel = node.GetFirstChild();
				while (null != curel)
				{
					if (XPNodeTypes.ELEMENT_NODE == curel.GetNodeType())
					{
						XPNode tmp = GetElementByRef(curel);
						// In the single-column path the row count is 0, so DIM_ROW reaches 1 only
						// after the last slot fills, and the next element child throws; in the
						// column path it throws once every row is used. Together with the check in
						// GetArrayDims, a declared length must equal the number of element
						// children: 'xsd:string[2]' with three children throws on the third.
						if (0 < iPos[DIM_ROW] && iPos[DIM_ROW] >= iElements[DIM_ROW])
						{
							throw new OpenSoapException("Error in ParseXMLContentAsType: number of elements of '" + elementName + "'exceeded stated dimensions.");
						}
						if (null != pasColumns)
						{
							for (int i = 0; i < pasColumns.Length; i++)
							{
								System.String colname = pasColumns[i];
								System.Object val;
								// An attribute of the row element with the column's name wins and
								// is kept as a raw string. Otherwise a child element of that name
								// is read with vt, and if that child is absent the call throws.
								System.String attval = GetAttributeValue(tmp, colname);
								if (null != attval)
								{
									val = (System.Object) attval;
								}
								else
								{
									XPNode subel = GetElementByName(tmp, colname);
									val = GetXMLText(subel, vt);
								}
								iPos[DIM_COL] = i;
								if (2 == nDims)
								{
									((object[][])arr)[iPos[DIM_ROW]][i] = val;
								}
								else
								{
									((object[]) arr)[i] = val;
								}
							}
							iPos[DIM_ROW]++;
						}
						else
						{
							System.Object val = GetXMLText(tmp, vt);

							if (2 == nDims)
							{
								((object[][])arr)[iPos[DIM_ROW]][iPos[DIM_COL]] = val;
							}
							else
							{
								((object[]) arr)[iPos[DIM_COL]] = val;
							}
							iPos[DIM_COL]++;
							if (iPos[DIM_COL] >= iElements[DIM_COL])
							{
								iPos[DIM_COL] = 0;
								iPos[DIM_ROW]++;
							}
						}
					}
					curel = curel.GetNextSibling();
				}
				// A second pass copies the slots into typed arrays. When vt is 2, each slot goes
				// through XPConvert.ToInteger into int[] or int[][]. For any other vt, each slot
				// is cast to string, so items must come back from GetXMLText as strings or null.
				if (vt == 2)
				{
					if (2 == nDims) // must convert array elements to proper type - VT_I4, VT_BSTR, etc
					{
						int[][] tmp = new int[iElements[DIM_ROW]][];
						for (int i = 0; i < iElements[DIM_ROW]; i++)
						{
							tmp[i] = new int[iElements[DIM_COL]]; //SAFEARRAY(VARIANT*)
						}
						for (int i = 0; i < iElements[DIM_ROW]; i++)
						{
							for (int j = 0; j < iElements[DIM_COL]; j++)
							{
								tmp[i][j] = com.dalrilia.openfoundation.util.XPConvert.ToInteger(((object[][])arr)[i][j]);
							}
						}
						arr = tmp;
					}
					else
					{
						int[] tmp = new int[iElements[DIM_COL]];
						for (int j = 0; j < iElements[DIM_COL]; j++)
						{
							tmp[j] = com.dalrilia.openfoundation.util.XPConvert.ToInteger(((object[])arr)[j]);
						}
						arr = tmp;
					}
				}
				else
				{
					if (2 == nDims)
					{
						System.String[][] tmp = new System.String[iElements[DIM_ROW]][];
						for (int i = 0; i < iElements[DIM_ROW]; i++)
						{
							tmp[i] = new System.String[iElements[DIM_COL]]; //SAFEARRAY(VARIANT*)
						}
						for (int i = 0; i < iElements[DIM_ROW]; i++)
						{
							for (int j = 0; j < iElements[DIM_COL]; j++)
							{
								tmp[i][j] = (System.String)((object[][])arr)[i][j];
							}
						}
						arr = tmp;
					}
					else
					{
						System.String[] tmp = new System.String[iElements[DIM_COL]];
						for (int j = 0; j < iElements[DIM_COL]; j++)
						{
							tmp[j] = (System.String)((object[]) arr)[j];
						}
						arr = tmp;
					}
				}
				return arr;
				/* if not an array, just return the element's text */
			}
			else
			{
				return GetXMLText(node, vt);
			}
		}

		/// <summary>
		/// Returns the first element child of node whose name without its prefix equals strName
		/// case-sensitively, resolved through href; 'SOAP-ENV:Body' matches "Body". An empty
		/// strName returns node itself, and no match throws, so the result is never null.
		/// </summary>
		internal virtual XPNode GetElementByName(XPNode node, System.String strName)
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			if (strName.Length == 0)
			{
				return node;
			}
			XPNode curnode = node.GetFirstChild();
			while (null != curnode)
			{
				if (XPNodeTypes.ELEMENT_NODE == curnode.GetNodeType())
				{
					System.String name = curnode.GetNodeName();
					if (IsEqualIgnoringPrefix(name, strName))
					{
						return GetElementByRef(curnode);
					}
				}
				curnode = curnode.GetNextSibling();
			}
			throw new OpenSoapException("Error in GetElementByName: element named " + strName + " not found.");
		}

		/// <summary>
		/// Checks only the direct element children of node for an id attribute, with any prefix,
		/// that exactly equals lpctstrID; no match throws.
		/// </summary>
		internal virtual XPNode GetElementByID(XPNode node, System.String lpctstrID)
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			XPNode curnode = node.GetFirstChild();
			while (null != curnode)
			{
				if (XPNodeTypes.ELEMENT_NODE == curnode.GetNodeType())
				{
					System.String id;
					if (null != (id = GetAttributeValue(curnode, "id")))
					{
						if (id.Equals(lpctstrID))
						{
							return curnode;
						}
					}
				}
				curnode = curnode.GetNextSibling();
			}
			throw new OpenSoapException("Error in GetElementByID: element with ID " + lpctstrID + " not found.");
		}

		/// <summary>
		/// Without an href attribute, node is returned as is. Otherwise the first character of href
		/// is dropped, so "#ref-1" gives "ref-1", and that id is looked up among Body's children.
		/// </summary>
		internal virtual XPNode GetElementByRef(XPNode node)
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			System.String href;
			if (null == (href = GetAttributeValue(node, "href")))
			{
				return node;
			}
			return GetElementByID(m_SOAPBody, com.dalrilia.openfoundation.util.XPStringUtility.Substring(href, 1));
		}

		/// <summary>
		/// Returns the value of the first attribute, in map order, whose name without its prefix
		/// equals name, so "xsi:type" matches "type"; returns null when none matches.
		/// </summary>
		internal virtual System.String GetAttributeValue(XPNode node, System.String name)
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			com.dalrilia.openfoundation.xml.dom.XPNamedNodeMap attribs = node.GetAttributes();
			for (int i = 0; i < attribs.GetLength(); i++)
			{
				XPNode p = attribs.Item(i);
				System.String attname = p.GetNodeName();
				if (IsEqualIgnoringPrefix(attname, name))
				{
					return p.GetNodeValue();
				}
			}
      return null;
		}

		/// <summary>
		/// Text after the first colon, or the whole name if there is no colon: "a:b:c" gives "b:c".
		/// </summary>
		internal virtual System.String StripPrefix(System.String dstrName)
		{
			int iIndex = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(dstrName,':');
			if (iIndex != -1)
			{
				return com.dalrilia.openfoundation.util.XPStringUtility.Substring(dstrName, iIndex + 1);
			}
			return dstrName;
		}

		/// <summary>
		/// Text before the first colon; null when there is no colon or it is the first character,
		/// so ":x" gives null here but "x" from StripPrefix.
		/// </summary>
		internal virtual System.String GetPrefix(System.String dstrName)
		{
			int iIndex = com.dalrilia.openfoundation.util.XPStringUtility.IndexOf(dstrName,':');
			if (iIndex > 0)
			{
				return com.dalrilia.openfoundation.util.XPStringUtility.Substring(dstrName, 0, iIndex);
			}
			return null;
		}

		internal virtual bool IsEqualIgnoringPrefix(System.String dstrName, System.String lpcstrName)
		{
			System.String stripped = StripPrefix(dstrName);
      return stripped.Equals(lpcstrName);
		}

		internal virtual void LoadFromFile(System.String strFileName)
		{
			m_XMLDoc = XPBuilder.LoadDocument(strFileName);
			LoadInternal();
		}


		internal virtual void LoadBinary(byte[] pXML)
		{
			m_XMLDoc = XPBuilder.LoadDocumentFromByteArray(pXML);
			LoadInternal();
		}


		/// <summary>
		/// Requires a root named Envelope with a Body child. It skips any text under Body and makes
		/// the first element there the method node, the cursor and the method name. If that element
		/// is a Fault, its faultcode and faultstring children are read and thrown as an
		/// OpenSoapException; a missing one throws its own not-found error instead.
		/// </summary>
		private void LoadInternal()
		{
			com.dalrilia.openfoundation.xml.dom.XPElement root = m_XMLDoc.GetDocumentElement();
			if (null == root || !IsEqualIgnoringPrefix(root.GetNodeName(), "Envelope"))
			{
				throw new OpenSoapException("Error in LoadBinary: cannot find SOAP Envelope element.");
			}
			m_SOAPBody = GetElementByName(root, "Body");
			if (null == m_SOAPBody)
			{
				throw new OpenSoapException("Error in LoadBinary: cannot find SOAP Body element.");
			}
				// while the first element isn't a node, go on
			bool bF = false;
			XPNode curnode = m_SOAPBody.GetFirstChild();
			while (null != curnode)
			{
				if (XPNodeTypes.ELEMENT_NODE == curnode.GetNodeType())
				{
					System.String name = StripPrefix(curnode.GetNodeName());
					if (name.Equals("Fault"))
					{
						XPNode faultnode = GetElementByName(curnode, "faultcode");
						System.String faultcode = (System.String) GetXMLText(faultnode, (int)VT_TYPE.VmTypeEnum.VT_BSTR);
						int i = 0;
						System.String strippedfaultcode = StripPrefix(faultcode);
						for (i = 0; i < SOAPConst.strFaultTypes.Length; i++)
						{
							if (com.dalrilia.openfoundation.util.XPStringUtility.EqualsIgnoreCase(strippedfaultcode, SOAPConst.strFaultTypes[i]))
							{
								break;
							}
						}
						XPNode statusnode = GetElementByName(curnode, "faultstring");
						System.String faultstring = (System.String) GetXMLText(statusnode, (int)VT_TYPE.VmTypeEnum.VT_BSTR);
						System.String strDetail;
						try
						{
							XPNode detailnode = GetElementByName(curnode, "detail");
							strDetail = detailnode.ToString();
						}
						catch (Exception)
						{
							strDetail = "<detail> not present";
						}
						throw new OpenSoapException("SOAP fault: faultcode='" + faultcode + "' faultstring='" + faultstring + "'");
					}
					bF = true;
					m_bstrtMethodName = name;
					m_SOAPMethod = m_ActiveNode = curnode;
					break;
				}
				curnode = curnode.GetNextSibling();
			}
			if (!bF)
			{
				throw new OpenSoapException("Error in LoadBinary: found no elements under the SOAP Body element.");
			}
		}

		internal virtual System.String GetMethodName()
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			return m_bstrtMethodName;
		}

		/// <summary>
		/// Namespace URI bound to the method element's prefix, looked up only in an xmlns attribute
		/// on that element. &lt;m:Add xmlns:m="urn:calc"&gt; gives "urn:calc", while no prefix, or
		/// a prefix declared on an ancestor, gives null.
		/// </summary>
		internal virtual System.String GetNamespace()
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			System.String ret = null;
			System.String nsname;
			if (null != (nsname = GetPrefix(m_SOAPMethod.GetNodeName())))
			{
				nsname = "xmlns:" + nsname;
				XPNode nsnode = m_SOAPMethod.GetAttributes().GetNamedItem(nsname);
				if (null != nsnode)
				{
					ret = nsnode.GetNodeValue();
				}
			}
			return ret;
		}

		/// <summary>
		/// Same lookup as GetAttributeValue on the active node, but a missing attribute throws.
		/// </summary>
		internal virtual System.String GetAttribute(System.String bstrName)
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			System.String att;
			if (null == (att = GetAttributeValue(m_ActiveNode, bstrName)))
			{
				System.String bstrNodeName;
				bstrNodeName = m_ActiveNode.GetNodeName();
				throw new OpenSoapException("Error in GetAttribute, no attribute named '" + bstrName + "' of node '" + bstrNodeName + "'");
			}
			return att;
		}

		/// <summary>
		/// Null or empty returns to the method element, ".." goes to the parent, and any other name
		/// goes to that child, following href. Returns the new node's full, prefixed name; a failed
		/// move throws and leaves the cursor unchanged.
		/// </summary>
		internal virtual System.String SelectNode(System.String sName)
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
      if (sName == null || sName.Length == 0)
      {
        m_ActiveNode = m_SOAPMethod;
      }
      else if (sName.Equals(".."))
      {
				XPNode p = m_ActiveNode.GetParentNode();
				if (null == p)
				{
					throw new OpenSoapException("Error in SelectNode('..'), parent node not found.");
				}
				m_ActiveNode = p;
			}
			else
			{
				m_ActiveNode = GetElementByName(m_ActiveNode, sName);
			}
			return m_ActiveNode.GetNodeName();
		}

		/// <summary>
		/// Steps to the next sibling of any node type, including whitespace text, and returns its
		/// name; after the last sibling it returns an empty string and does not move.
		/// </summary>
		internal virtual System.String SelectNextSibling()
		{
			if (null == m_XMLDoc)
			{
				throw new OpenSoapException("Cannot parse empty envelope.");
			}
			XPNode p = m_ActiveNode.GetNextSibling();
			if (null == p)
			{
				return "";
			}
			m_ActiveNode = p;
			return m_ActiveNode.GetNodeName();
		}

		// Conversion Routines:


		internal static System.Object ChangeType(System.String vtVal, int vt)
		{
			// Three target types are handled: string as is, date via XPDateFormat, and integer via
			// XPConvert; any other vt returns null.
			if ((int)VT_TYPE.VmTypeEnum.VT_BSTR == vt)
			{
				return vtVal;
			}
			else if ((int)VT_TYPE.VmTypeEnum.VT_DATE == vt)
			{
				com.dalrilia.openfoundation.util.XPDateTime d;
				com.dalrilia.openfoundation.util.XPDateFormat dateFormatVT_DATE = com.dalrilia.openfoundation.util.XPDateFormat.GetDateInstance(2);
				d = dateFormatVT_DATE.Parse(vtVal);
				return d;
			}
			else if ((int)VT_TYPE.VmTypeEnum.VT_I4 == vt)
			{
				int I4val = com.dalrilia.openfoundation.util.XPConvert.ToInteger(vtVal);
				return I4val;
			}
			return null;
		}

		/// <summary>
		/// Rebuilds markup recursively: attributes and text are escaped, and childless elements
		/// close with '/&gt;'. CDATA content is written escaped, without a CDATA wrapper; entity
		/// references and documents emit only their children, and comments or other node types emit
		/// nothing. Each recursive call has its own catch, so an exception in one subtree empties
		/// only that subtree's output.
		/// </summary>
		internal static System.String convertDOMToString(XPNode curNode)
		{
			try
			{
				com.dalrilia.openfoundation.util.XPStringBuilder result = new com.dalrilia.openfoundation.util.XPStringBuilder();
				System.String name = curNode.GetNodeName();
				System.String value_ = curNode.GetNodeValue();
				switch (curNode.GetNodeType())
				{
					case (short) XPNodeTypes.ELEMENT_NODE: 
					{
						result.Append('<').Append(name);
						com.dalrilia.openfoundation.xml.dom.XPNamedNodeMap c = curNode.GetAttributes();
						int cLen = c.GetLength();
						for (int i = 0; i < cLen; i++)
						{
							result.Append(convertDOMToString(c.Item(i)));
						}
						if (curNode.HasChildNodes())
						{
							result.Append('>');
							XPNode child = curNode.GetFirstChild();
							while (null != child)
							{
								result.Append(convertDOMToString(child));
								child = child.GetNextSibling();
							}
							result.Append("</").Append(name).Append('>');
						}
						else
						{
							result.Append("/>");
						}
						break;
					}

					case (short) XPNodeTypes.ATTRIBUTE_NODE: 
					{
						result.Append(' ').Append(name).Append("=\"");
						outputSafeXMLText(result, value_);
						result.Append("\"");
						break;
					}

					case (short) XPNodeTypes.TEXT_NODE: 
					{
						outputSafeXMLText(result, value_);
						break;
					}

					case (short) XPNodeTypes.CDATA_SECTION_NODE: 
					case (short) XPNodeTypes.ENTITY_REFERENCE_NODE: 
					case (short) XPNodeTypes.DOCUMENT_NODE: 
					{
						if (XPNodeTypes.CDATA_SECTION_NODE == curNode.GetNodeType())
						{
							outputSafeXMLText(result, value_);
						}
						XPNode child = curNode.GetFirstChild();
						while (null != child)
						{
							result.Append(convertDOMToString(child));
							child = child.GetNextSibling();
						}
						break;
					}
				}
				return result.ToString();
			}
			catch (System.Exception)
			{
				return "";
			}
		}

    /// <summary>
    /// Escapes &amp;, &lt;, &gt; and double quotes, which covers text and the double-quoted
    /// attribute values written above: 'a&lt;b &amp; "c"' becomes 'a&amp;lt;b &amp;amp;
    /// &amp;quot;c&amp;quot;'. dstrToWrite must not be null.
    /// </summary>
    internal static void outputSafeXMLText(com.dalrilia.openfoundation.util.XPStringBuilder dstrOutput, System.String dstrToWrite)
    {
      char ch;
      for (int i = 0; i < dstrToWrite.Length; i++)
      {
        switch (ch=com.dalrilia.openfoundation.util.XPStringUtility.CharAt(dstrToWrite,i))
        {
          case '&':
            dstrOutput.Append("&amp;");
            break;
          case '<':
            dstrOutput.Append("&lt;");
            break;
          case '>':
            dstrOutput.Append("&gt;");
            break;
          case '\"':
            dstrOutput.Append("&quot;");
            break;
          default:
            dstrOutput.Append(ch);
            break;
        }
      }
    }
	}
}
