/*
 * Integer codes for the OR, AND and NOT operators, with -1 as INVALID; m_operatorEnums lists all
 * three valid codes in order, matching NUMTYPES.
 */
using System.Xml.Serialization;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server.condition
{
	public class OperatorEnum
	{
		public const int INVALID = - 1;
		public const int OR = 1;
		public const int AND = 2;
		public const int NOT = 3;
		public const int NUMTYPES = 3;

		public static readonly int[]m_operatorEnums = {OR, AND, NOT};
    }
}
