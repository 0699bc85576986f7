using System;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.analytics.openusage.impl {
/// <summary>
/// Keeps the number only as text. The text from a string is stored as given, without being parsed
/// or checked.
/// </summary>
public class ASFloat {
	private String floatNumber;
	/**
	 * Constructs an ASFloat
	 * @param {float} flt - the floating point number represented as ASFloat
	 */
	public ASFloat(float flt) {
		floatNumber = "" + flt;
	}
	/**
	 * constructs an ASFloat
	 * @param {String} flt - the floating point number represented as an ASFloat
	 */
	public ASFloat(String flt) {
		floatNumber = flt;
	}
	/**
	 * Overrides the Object ToString method
	 * @return String - the floating point number as a string
	 */
	public override String ToString() {
		return "" + floatNumber;
	}

}
}
