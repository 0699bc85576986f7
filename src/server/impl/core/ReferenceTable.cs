/*
 * Maps HTML named character references to their numeric code points, with each name written
 * without the leading ampersand and trailing semicolon. The constructor fills one hashtable with
 * all the names, and Lookup reads it back, returning 0 for an unknown name. Nothing in the class
 * changes the table after construction, so one instance can be built once and queried repeatedly.
 */
namespace com.dalrilia.server.impl.core {
    using com.dalrilia.openfoundation.util;

    internal class ReferenceTable {
        /// <summary>
        /// These match the lengths of the keys stored below. The shortest names, such as "lt", "ne"
        /// and "pi", have two characters, and the longest, "thetasym", has eight. A name outside
        /// the range 2 to 8 can therefore never match.
        /// </summary>
        public const int c_iMinCharacterEntityLength = 2;
        public const int c_iMaxCharacterEntityLength = 8;
        /// <summary>
        /// Keyed by entity name, with each value stored as a boxed int code point. The table holds
        /// names that differ only in case, such as "Alpha" (913) and "alpha" (945), so both entries
        /// survive only if keys are compared by exact case.
        /// </summary>
        private XPHashtable m_hashRefs;

        /// <summary>
        /// Entries are inserted in groups rather than in code-point order. Order does not affect
        /// lookup, because each name is its own key.
        /// </summary>
        public ReferenceTable() {
            this.m_hashRefs = new XPHashtable();
            // Each code point from 160 through 255 gets exactly one name here, in unbroken
            // sequence from "nbsp" at 160 to "yuml" at 255, so this run covers every value in that
            // range.
            this.m_hashRefs.PutElement("nbsp", (object)160);
            this.m_hashRefs.PutElement("iexcl", (object)161);
            this.m_hashRefs.PutElement("cent", (object)162);
            this.m_hashRefs.PutElement("pound", (object)163);
            this.m_hashRefs.PutElement("curren", (object)164);
            this.m_hashRefs.PutElement("yen", (object)165);
            this.m_hashRefs.PutElement("brvbar", (object)166);
            this.m_hashRefs.PutElement("sect", (object)167);
            this.m_hashRefs.PutElement("uml", (object)168);
            this.m_hashRefs.PutElement("copy", (object)169);
            this.m_hashRefs.PutElement("ordf", (object)170);
            this.m_hashRefs.PutElement("laquo", (object)171);
            this.m_hashRefs.PutElement("not", (object)172);
            this.m_hashRefs.PutElement("shy", (object)173);
            this.m_hashRefs.PutElement("reg", (object)174);
            this.m_hashRefs.PutElement("macr", (object)175);
            this.m_hashRefs.PutElement("deg", (object)176);
            this.m_hashRefs.PutElement("plusmn", (object)177);
            this.m_hashRefs.PutElement("sup2", (object)178);
            this.m_hashRefs.PutElement("sup3", (object)179);
            this.m_hashRefs.PutElement("acute", (object)180);
            this.m_hashRefs.PutElement("micro", (object)181);
            this.m_hashRefs.PutElement("para", (object)182);
            this.m_hashRefs.PutElement("middot", (object)183);
            this.m_hashRefs.PutElement("cedil", (object)184);
            this.m_hashRefs.PutElement("sup1", (object)185);
            this.m_hashRefs.PutElement("ordm", (object)186);
            this.m_hashRefs.PutElement("raquo", (object)187);
            this.m_hashRefs.PutElement("frac14", (object)188);
            this.m_hashRefs.PutElement("frac12", (object)189);
            this.m_hashRefs.PutElement("frac34", (object)190);
            this.m_hashRefs.PutElement("iquest", (object)191);
            // Capital and lowercase accented letters lie 32 apart: "Agrave" is 192 and "agrave"
            // 224, and the pattern holds through "THORN"/"thorn" (222/254). "times" (215) and
            // "divide" (247) take the matching slots. The capital form of "yuml" is entered later
            // as "Yuml" with 376, outside this range.
            this.m_hashRefs.PutElement("Agrave", (object)192);
            this.m_hashRefs.PutElement("Aacute", (object)193);
            this.m_hashRefs.PutElement("Acirc", (object)194);
            this.m_hashRefs.PutElement("Atilde", (object)195);
            this.m_hashRefs.PutElement("Auml", (object)196);
            this.m_hashRefs.PutElement("Aring", (object)197);
            this.m_hashRefs.PutElement("AElig", (object)198);
            this.m_hashRefs.PutElement("Ccedil", (object)199);
            this.m_hashRefs.PutElement("Egrave", (object)200);
            this.m_hashRefs.PutElement("Eacute", (object)201);
            this.m_hashRefs.PutElement("Ecirc", (object)202);
            this.m_hashRefs.PutElement("Euml", (object)203);
            this.m_hashRefs.PutElement("Igrave", (object)204);
            this.m_hashRefs.PutElement("Iacute", (object)205);
            this.m_hashRefs.PutElement("Icirc", (object)206);
            this.m_hashRefs.PutElement("Iuml", (object)207);
            this.m_hashRefs.PutElement("ETH", (object)208);
            this.m_hashRefs.PutElement("Ntilde", (object)209);
            this.m_hashRefs.PutElement("Ograve", (object)210);
            this.m_hashRefs.PutElement("Oacute", (object)211);
            this.m_hashRefs.PutElement("Ocirc", (object)212);
            this.m_hashRefs.PutElement("Otilde", (object)213);
            this.m_hashRefs.PutElement("Ouml", (object)214);
            this.m_hashRefs.PutElement("times", (object)215);
            this.m_hashRefs.PutElement("Oslash", (object)216);
            this.m_hashRefs.PutElement("Ugrave", (object)217);
            this.m_hashRefs.PutElement("Uacute", (object)218);
            this.m_hashRefs.PutElement("Ucirc", (object)219);
            this.m_hashRefs.PutElement("Uuml", (object)220);
            this.m_hashRefs.PutElement("Yacute", (object)221);
            this.m_hashRefs.PutElement("THORN", (object)222);
            this.m_hashRefs.PutElement("szlig", (object)223);
            this.m_hashRefs.PutElement("agrave", (object)224);
            this.m_hashRefs.PutElement("aacute", (object)225);
            this.m_hashRefs.PutElement("acirc", (object)226);
            this.m_hashRefs.PutElement("atilde", (object)227);
            this.m_hashRefs.PutElement("auml", (object)228);
            this.m_hashRefs.PutElement("aring", (object)229);
            this.m_hashRefs.PutElement("aelig", (object)230);
            this.m_hashRefs.PutElement("ccedil", (object)231);
            this.m_hashRefs.PutElement("egrave", (object)232);
            this.m_hashRefs.PutElement("eacute", (object)233);
            this.m_hashRefs.PutElement("ecirc", (object)234);
            this.m_hashRefs.PutElement("euml", (object)235);
            this.m_hashRefs.PutElement("igrave", (object)236);
            this.m_hashRefs.PutElement("iacute", (object)237);
            this.m_hashRefs.PutElement("icirc", (object)238);
            this.m_hashRefs.PutElement("iuml", (object)239);
            this.m_hashRefs.PutElement("eth", (object)240);
            this.m_hashRefs.PutElement("ntilde", (object)241);
            this.m_hashRefs.PutElement("ograve", (object)242);
            this.m_hashRefs.PutElement("oacute", (object)243);
            this.m_hashRefs.PutElement("ocirc", (object)244);
            this.m_hashRefs.PutElement("otilde", (object)245);
            this.m_hashRefs.PutElement("ouml", (object)246);
            this.m_hashRefs.PutElement("divide", (object)247);
            this.m_hashRefs.PutElement("oslash", (object)248);
            this.m_hashRefs.PutElement("ugrave", (object)249);
            this.m_hashRefs.PutElement("uacute", (object)250);
            this.m_hashRefs.PutElement("ucirc", (object)251);
            this.m_hashRefs.PutElement("uuml", (object)252);
            this.m_hashRefs.PutElement("yacute", (object)253);
            this.m_hashRefs.PutElement("thorn", (object)254);
            this.m_hashRefs.PutElement("yuml", (object)255);
            // "fnof" stands alone between the Latin block and the Greek letters.
            this.m_hashRefs.PutElement("fnof", (object)402);
            // Capital Greek letters run from 913 to 937 with 930 absent, so "Sigma" is 931 rather
            // than directly following "Rho" (929). Each lowercase letter below is its capital plus
            // 32; for example, "Alpha" 913 becomes "alpha" 945.
            this.m_hashRefs.PutElement("Alpha", (object)913);
            this.m_hashRefs.PutElement("Beta", (object)914);
            this.m_hashRefs.PutElement("Gamma", (object)915);
            this.m_hashRefs.PutElement("Delta", (object)916);
            this.m_hashRefs.PutElement("Epsilon", (object)917);
            this.m_hashRefs.PutElement("Zeta", (object)918);
            this.m_hashRefs.PutElement("Eta", (object)919);
            this.m_hashRefs.PutElement("Theta", (object)920);
            this.m_hashRefs.PutElement("Iota", (object)921);
            this.m_hashRefs.PutElement("Kappa", (object)922);
            this.m_hashRefs.PutElement("Lambda", (object)923);
            this.m_hashRefs.PutElement("Mu", (object)924);
            this.m_hashRefs.PutElement("Nu", (object)925);
            this.m_hashRefs.PutElement("Xi", (object)926);
            this.m_hashRefs.PutElement("Omicron", (object)927);
            this.m_hashRefs.PutElement("Pi", (object)928);
            this.m_hashRefs.PutElement("Rho", (object)929);
            this.m_hashRefs.PutElement("Sigma", (object)931);
            this.m_hashRefs.PutElement("Tau", (object)932);
            this.m_hashRefs.PutElement("Upsilon", (object)933);
            this.m_hashRefs.PutElement("Phi", (object)934);
            this.m_hashRefs.PutElement("Chi", (object)935);
            this.m_hashRefs.PutElement("Psi", (object)936);
            this.m_hashRefs.PutElement("Omega", (object)937);
            this.m_hashRefs.PutElement("alpha", (object)945);
            this.m_hashRefs.PutElement("beta", (object)946);
            this.m_hashRefs.PutElement("gamma", (object)947);
            this.m_hashRefs.PutElement("delta", (object)948);
            this.m_hashRefs.PutElement("epsilon", (object)949);
            this.m_hashRefs.PutElement("zeta", (object)950);
            this.m_hashRefs.PutElement("eta", (object)951);
            this.m_hashRefs.PutElement("theta", (object)952);
            this.m_hashRefs.PutElement("iota", (object)953);
            this.m_hashRefs.PutElement("kappa", (object)954);
            this.m_hashRefs.PutElement("lambda", (object)955);
            this.m_hashRefs.PutElement("mu", (object)956);
            this.m_hashRefs.PutElement("nu", (object)957);
            this.m_hashRefs.PutElement("xi", (object)958);
            this.m_hashRefs.PutElement("omicron", (object)959);
            this.m_hashRefs.PutElement("pi", (object)960);
            this.m_hashRefs.PutElement("rho", (object)961);
            // "sigmaf" takes 962, the slot matching the absent capital 930, so the lowercase run
            // from 945 to 969 has no gap.
            this.m_hashRefs.PutElement("sigmaf", (object)962);
            this.m_hashRefs.PutElement("sigma", (object)963);
            this.m_hashRefs.PutElement("tau", (object)964);
            this.m_hashRefs.PutElement("upsilon", (object)965);
            this.m_hashRefs.PutElement("phi", (object)966);
            this.m_hashRefs.PutElement("chi", (object)967);
            this.m_hashRefs.PutElement("psi", (object)968);
            this.m_hashRefs.PutElement("omega", (object)969);
            // These three symbol variants sit just above the lowercase run and have no capital
            // partners.
            this.m_hashRefs.PutElement("thetasym", (object)977);
            this.m_hashRefs.PutElement("upsih", (object)978);
            this.m_hashRefs.PutElement("piv", (object)982);
            // Punctuation and letter-like symbols from the 8000s follow. "weierp" (8472) is
            // entered before "image" (8465), which is harmless because each put uses a separate
            // key.
            this.m_hashRefs.PutElement("bull", (object)8226);
            this.m_hashRefs.PutElement("hellip", (object)8230);
            this.m_hashRefs.PutElement("prime", (object)8242);
            this.m_hashRefs.PutElement("Prime", (object)8243);
            this.m_hashRefs.PutElement("oline", (object)8254);
            this.m_hashRefs.PutElement("frasl", (object)8260);
            this.m_hashRefs.PutElement("weierp", (object)8472);
            this.m_hashRefs.PutElement("image", (object)8465);
            this.m_hashRefs.PutElement("real", (object)8476);
            this.m_hashRefs.PutElement("trade", (object)8482);
            this.m_hashRefs.PutElement("alefsym", (object)8501);
            // Single arrows take 8592 to 8596 and double arrows take 8656 to 8660, both in the
            // order left, up, right, down, both. The paired names differ only in the case of the
            // second letter, as in "larr" and "lArr".
            this.m_hashRefs.PutElement("larr", (object)8592);
            this.m_hashRefs.PutElement("uarr", (object)8593);
            this.m_hashRefs.PutElement("rarr", (object)8594);
            this.m_hashRefs.PutElement("darr", (object)8595);
            this.m_hashRefs.PutElement("harr", (object)8596);
            this.m_hashRefs.PutElement("crarr", (object)8629);
            this.m_hashRefs.PutElement("lArr", (object)8656);
            this.m_hashRefs.PutElement("uArr", (object)8657);
            this.m_hashRefs.PutElement("rArr", (object)8658);
            this.m_hashRefs.PutElement("dArr", (object)8659);
            this.m_hashRefs.PutElement("hArr", (object)8660);
            // Mathematical operators from 8704 to 8901 come next. Several have two-letter names
            // ("ni", "ne", "le", "ge", "or") that set the minimum length constant.
            this.m_hashRefs.PutElement("forall", (object)8704);
            this.m_hashRefs.PutElement("part", (object)8706);
            this.m_hashRefs.PutElement("exist", (object)8707);
            this.m_hashRefs.PutElement("empty", (object)8709);
            this.m_hashRefs.PutElement("nabla", (object)8711);
            this.m_hashRefs.PutElement("isin", (object)8712);
            this.m_hashRefs.PutElement("notin", (object)8713);
            this.m_hashRefs.PutElement("ni", (object)8715);
            this.m_hashRefs.PutElement("prod", (object)8719);
            this.m_hashRefs.PutElement("sum", (object)8721);
            this.m_hashRefs.PutElement("minus", (object)8722);
            this.m_hashRefs.PutElement("lowast", (object)8727);
            this.m_hashRefs.PutElement("radic", (object)8730);
            this.m_hashRefs.PutElement("prop", (object)8733);
            this.m_hashRefs.PutElement("infin", (object)8734);
            this.m_hashRefs.PutElement("ang", (object)8736);
            this.m_hashRefs.PutElement("and", (object)8743);
            this.m_hashRefs.PutElement("or", (object)8744);
            this.m_hashRefs.PutElement("cap", (object)8745);
            this.m_hashRefs.PutElement("cup", (object)8746);
            this.m_hashRefs.PutElement("int", (object)8747);
            this.m_hashRefs.PutElement("there4", (object)8756);
            this.m_hashRefs.PutElement("sim", (object)8764);
            this.m_hashRefs.PutElement("cong", (object)8773);
            this.m_hashRefs.PutElement("asymp", (object)8776);
            this.m_hashRefs.PutElement("ne", (object)8800);
            this.m_hashRefs.PutElement("equiv", (object)8801);
            this.m_hashRefs.PutElement("le", (object)8804);
            this.m_hashRefs.PutElement("ge", (object)8805);
            this.m_hashRefs.PutElement("sub", (object)8834);
            this.m_hashRefs.PutElement("sup", (object)8835);
            this.m_hashRefs.PutElement("nsub", (object)8836);
            this.m_hashRefs.PutElement("sube", (object)8838);
            this.m_hashRefs.PutElement("supe", (object)8839);
            this.m_hashRefs.PutElement("oplus", (object)8853);
            this.m_hashRefs.PutElement("otimes", (object)8855);
            this.m_hashRefs.PutElement("perp", (object)8869);
            this.m_hashRefs.PutElement("sdot", (object)8901);
            // Ceiling, floor and angle bracket shapes, the lozenge and the four card suits close
            // the symbol group.
            this.m_hashRefs.PutElement("lceil", (object)8968);
            this.m_hashRefs.PutElement("rceil", (object)8969);
            this.m_hashRefs.PutElement("lfloor", (object)8970);
            this.m_hashRefs.PutElement("rfloor", (object)8971);
            this.m_hashRefs.PutElement("lang", (object)9001);
            this.m_hashRefs.PutElement("rang", (object)9002);
            this.m_hashRefs.PutElement("loz", (object)9674);
            this.m_hashRefs.PutElement("spades", (object)9824);
            this.m_hashRefs.PutElement("clubs", (object)9827);
            this.m_hashRefs.PutElement("hearts", (object)9829);
            this.m_hashRefs.PutElement("diams", (object)9830);
            // The four characters that markup reserves for its own syntax are entered here: "quot"
            // 34, "amp" 38, "lt" 60 and "gt" 62. With them in the table, Lookup("amp") returns 38
            // like any other name.
            this.m_hashRefs.PutElement("quot", (object)34);
            this.m_hashRefs.PutElement("amp", (object)38);
            this.m_hashRefs.PutElement("lt", (object)60);
            this.m_hashRefs.PutElement("gt", (object)62);
            // Remaining extended Latin letters and spacing marks. "Yuml" (376) is the capital
            // partner of "yuml" (255) from the first block.
            this.m_hashRefs.PutElement("OElig", (object)338);
            this.m_hashRefs.PutElement("oelig", (object)339);
            this.m_hashRefs.PutElement("Scaron", (object)352);
            this.m_hashRefs.PutElement("scaron", (object)353);
            this.m_hashRefs.PutElement("Yuml", (object)376);
            this.m_hashRefs.PutElement("circ", (object)710);
            this.m_hashRefs.PutElement("tilde", (object)732);
            // Spacing and zero-width formatting characters from 8194 to 8207 come first, then
            // dashes, quotation marks, daggers, per mille and single angle quotes up to 8250.
            this.m_hashRefs.PutElement("ensp", (object)8194);
            this.m_hashRefs.PutElement("emsp", (object)8195);
            this.m_hashRefs.PutElement("thinsp", (object)8201);
            this.m_hashRefs.PutElement("zwnj", (object)8204);
            this.m_hashRefs.PutElement("zwj", (object)8205);
            this.m_hashRefs.PutElement("lrm", (object)8206);
            this.m_hashRefs.PutElement("rlm", (object)8207);
            this.m_hashRefs.PutElement("ndash", (object)8211);
            this.m_hashRefs.PutElement("mdash", (object)8212);
            this.m_hashRefs.PutElement("lsquo", (object)8216);
            this.m_hashRefs.PutElement("rsquo", (object)8217);
            this.m_hashRefs.PutElement("sbquo", (object)8218);
            this.m_hashRefs.PutElement("ldquo", (object)8220);
            this.m_hashRefs.PutElement("rdquo", (object)8221);
            this.m_hashRefs.PutElement("bdquo", (object)8222);
            this.m_hashRefs.PutElement("dagger", (object)8224);
            this.m_hashRefs.PutElement("Dagger", (object)8225);
            this.m_hashRefs.PutElement("permil", (object)8240);
            this.m_hashRefs.PutElement("lsaquo", (object)8249);
            this.m_hashRefs.PutElement("rsaquo", (object)8250);
            // "euro" at 8364 is the last entry. A name added anywhere in this constructor must
            // stay within the two length constants above, or those bounds stop describing the
            // table.
            this.m_hashRefs.PutElement("euro", (object)8364);
        }
        /// <summary>
        /// Returns the code point for an exactly matching name and 0 for any name not in the table.
        /// Because no entry maps to 0, a zero result can only mean not found. For example, "euro"
        /// gives 8364, while "&amp;euro;" gives 0 because no key contains the ampersand or
        /// semicolon.
        /// </summary>
        public virtual int Lookup(string sReference) {
            object obj = this.m_hashRefs.GetElement(sReference);
            // The null check must run before the conversion, turning a miss into 0. A hit is
            // converted from the stored object back to an int.
            return null == obj ? 0 : XPConvert.ToInteger(obj);
        }
    }
}
