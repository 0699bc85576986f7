/*
 * Wraps a condition operand with a type code: 1 keeps the value as given, 2 converts it to an
 * integer, and 3 splits a dotted string into four parts. GetValueAsString turns each kind back
 * into text, so a type-3 value rejoins its parts with dots.
 */
using com.dalrilia.openfoundation.util;
using com.dalrilia.server.condition;
using com.dalrilia.server.impl.core;
using System;
namespace com.dalrilia.server.impl.condition
{
	public class ConditionValue : IValue
	{
		private object m_objValue = null;
		private int m_nValueType = -1;
		public ConditionValue(object objValue, int nValueType, bool bConvert)
		{
			this.m_nValueType = nValueType;
			// With bConvert false, the value and type are stored unchecked, so an unknown type
			// only fails later in GetValueAsString.
			if (bConvert)
			{
				switch (nValueType)
				{
				case 2:
					this.m_objValue = XPConvert.ToInteger(objValue);
					break;
				case 1:
					this.m_objValue = objValue;
					break;
				case 3:
				{
					string[] array = new string[4];
					XPStringTokenizer xPStringTokenizer = new XPStringTokenizer((string)objValue, ".", false);
					// Exactly four tokens are read whatever the input holds: "a.b.c.d" becomes [a,
					// b, c, d].
					for (int i = 0; i < array.Length; i++)
					{
						array[i] = xPStringTokenizer.GetNextToken();
					}
					this.m_objValue = array;
					break;
				}
				default:
					PTBase.ThrowExceptionStatic("Error: Invalid Condition Value Type: " + XPConvert.ToString(nValueType), -2147205114);
					break;
				}
			}
			else
			{
				this.m_objValue = objValue;
			}
		}
		public virtual int GetType()
		{
			return this.m_nValueType;
		}
		public virtual void SetType(int nValueType)
		{
			this.m_nValueType = nValueType;
		}
		public virtual object GetValue()
		{
			return this.m_objValue;
		}
		public virtual void SetValue(object objValue)
		{
			this.m_objValue = objValue;
		}
		public virtual string GetValueAsString()
		{
			// A null value gives an empty string before the type is looked at.
			if (null == this.m_objValue)
			{
				return "";
			}
			switch (this.m_nValueType)
			{
			case 2:
				return XPConvert.ToString(this.m_objValue);
			case 1:
				return (string)this.m_objValue;
			case 3:
			{
				XPStringBuilder xPStringBuilder = new XPStringBuilder(50);
				object[] array = (object[])this.m_objValue;
				for (int i = 0; i < array.Length; i++)
				{
					if (0 != i)
					{
						xPStringBuilder.Append(".");
					}
					xPStringBuilder.Append(array[i]);
				}
				return xPStringBuilder.ToString();
			}
			}
			PTBase.ThrowExceptionStatic("Error: Invalid Condition Value Type: " + XPConvert.ToString(this.m_nValueType), -2147205114);
			return null;
		}
	}
}
