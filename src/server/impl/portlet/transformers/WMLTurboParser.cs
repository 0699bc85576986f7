using System;

namespace com.dalrilia.server.impl.portlet.transformers
{
	#region Using Directives

	using com.dalrilia.openkernel.http;
	using com.dalrilia.openlog;
	using com.dalrilia.openfoundation.util;
	using com.dalrilia.server.impl.core;
	using com.dalrilia.server.impl.core.common;
	using com.dalrilia.server.impl.portlet.providers;

	#endregion

	/// <summary>
	/// This splits WML into MarkupFragments. Plain text passes through, and the values of href on a
	/// and go, src on img, onpick on option, and ontimer, onenterforward and onenterbackward on
	/// card and template are handed to TurboParser.ProcessURL for rewriting.
	/// </summary>
	public class WMLTurboParser : ITransformer
	{
		#region Transformer methods and state

		/// <summary>
		/// This wires the 127 static states into one character-driven automaton. Each Set call
		/// takes the explicit transitions plus the default state used for any other character. Only
		/// char 32 counts as whitespace, so a tab or newline between a tag name and its attributes
		/// sends the tag to state 2 and its addresses are not rewritten. For example,
		/// "&lt;a\thref=x&gt;" is left as is.
		/// </summary>
		private WMLTurboParser()
		{
			// State 0 - ground state.
			s0.Set(new FSMTransition[]{
				new FSMTransition('<',s1)}, s0);

			// State 1 - starting a tag.
			s1.Set(new FSMTransition[]{
				new FSMTransition('>',s0),
				new FSMTransition('a',s3),
				new FSMTransition('g',s4),
				new FSMTransition('t',s6),
				new FSMTransition('c',s14),
				new FSMTransition('o',s18),
				new FSMTransition('i',s24),
				new FSMTransition('"',s27),
				new FSMTransition((char)39,s28),
				new FSMTransition((char)32,s1)}, s2);

			// State 2 - inside a tag.
			s2.Set(new FSMTransition[]{
				new FSMTransition('>',s0),
				new FSMTransition('"',s27),
				new FSMTransition((char)39,s28)}, s2);

			// State 3 - Starting A tag
			s3.Set(new FSMTransition[]{
				new FSMTransition((char)32,s29),
				new FSMTransition('>',s0)}, s2);

			// State 4 - starting G  tag - must check _o
			s4.Set(new FSMTransition[]{
				new FSMTransition('o',s5),
				new FSMTransition('>',s0)}, s2);

			// State 5 - check for GO
			s5.Set(new FSMTransition[]{
				new FSMTransition((char)32,s29),
				new FSMTransition('>',s0)}, s2);

			// State 6 - check for T
			s6.Set(new FSMTransition[]{
				new FSMTransition('e',s7),
				new FSMTransition('>',s0)}, s2);

			// State 7 - check for TE
			s7.Set(new FSMTransition[]{
				new FSMTransition('m',s8),
				new FSMTransition('>',s0)}, s2);

			// State 8 - check for TEM
			s8.Set(new FSMTransition[]{
				new FSMTransition('p',s9),
				new FSMTransition('>',s0)}, s2);

			// State 9 - check for TEMP
			s9.Set(new FSMTransition[]{
				new FSMTransition('l',s10),
				new FSMTransition('>',s0)}, s2);

			// State 10 - check for TEMPL
			s10.Set(new FSMTransition[]{
				new FSMTransition('a',s11),
				new FSMTransition('>',s0)}, s2);

			// State 11 - check for TEMPLA
			s11.Set(new FSMTransition[]{
				new FSMTransition('t',s12),
				new FSMTransition('>',s0)}, s2);

			// State 12 - check for TEMPLAT
			s12.Set(new FSMTransition[]{
				new FSMTransition('e',s13),
				new FSMTransition('>',s0)}, s2);

			// State 13 - chceck for TEMPLATE
			s13.Set(new FSMTransition[]{
				new FSMTransition((char)32,s87),
				new FSMTransition('>',s0)}, s2);

			// State 14 - Starting a C tag - must check for CA
			s14.Set(new FSMTransition[]{
				new FSMTransition('a',s15),
				new FSMTransition('>',s0)}, s2);
			
			// State 15 - In a CA tag - must check for CAR
			s15.Set(new FSMTransition[]{
				new FSMTransition('r',s16),
				new FSMTransition('>',s0)}, s2);

			// State 16 - In a CAR tag - must check for card
			s16.Set(new FSMTransition[]{
				new FSMTransition('d',s17),
				new FSMTransition('>',s0)}, s2);

			// State 17 - In a card tag
			s17.Set(new FSMTransition[]{
				new FSMTransition((char)32,s87),
				new FSMTransition('>',s0)}, s2);

			// State 18 - A o tag - must check op
			s18.Set(new FSMTransition[]{
				new FSMTransition('p',s19),
				new FSMTransition('>',s0)}, s2);

			// State 19 - O P tag - must check for OPT
			s19.Set(new FSMTransition[]{
				new FSMTransition('t',s20),
				new FSMTransition('>',s0)}, s2);

			// State 20 - OPT: In Opt tag - must check for OPTI
			s20.Set(new FSMTransition[]{
				new FSMTransition('i',s21),
				new FSMTransition('>',s0)}, s2);

			// State 21 - OPTI: In Opt tag - must check for OPTIO
			s21.Set(new FSMTransition[]{
				new FSMTransition('o',s22),
				new FSMTransition('>',s0)}, s2);

			// State 22 - OPTIO: In Opt tag - must check for OPTION
			s22.Set(new FSMTransition[]{
				new FSMTransition('n',s23),
				new FSMTransition('>',s0)}, s2);

			// State 23 - In a OPTION tag
			s23.Set(new FSMTransition[]{
				new FSMTransition((char)32,s66),
				new FSMTransition('>',s0)}, s2);

			// State 24 - Starting an I tag - must check for IM
			s24.Set(new FSMTransition[]{
				new FSMTransition('m',s25),
				new FSMTransition('>',s0)}, s2);

			// State 25 - Starting an IM tag - must check for IMG
			s25.Set(new FSMTransition[]{
				new FSMTransition('g',s26),
				new FSMTransition('>',s0)}, s2);

			// State 26 - Starting an IMG tag - must wait for whitespace
			s26.Set(new FSMTransition[]{
				new FSMTransition((char)32,s48),
				new FSMTransition('>',s0)}, s2);

			// State 27 - Inside a double quoted string - wait for another quote
			s27.Set(new FSMTransition[]{
				new FSMTransition('"',s2)}, s27);

			// State 28 - Inside a single quoted string - wait for another quote
			s28.Set(new FSMTransition[]{
				new FSMTransition((char)39,s2)}, s28);

			// State 29 - Waiting for a = - look for H or >
			s29.Set(new FSMTransition[]{
				new FSMTransition((char)32,s29),
				new FSMTransition('h',s30),
				new FSMTransition('>',s0)}, s43);

			// State 30 - starting an H or - look for r or >
			s30.Set(new FSMTransition[]{
				new FSMTransition('r',s31),
				new FSMTransition('>',s0),
				new FSMTransition('=',s44)},s43);

			// State 31 - state after R - look for e or >
			s31.Set(new FSMTransition[]{
				new FSMTransition('e',s32),
				new FSMTransition('>',s0),
				new FSMTransition('=',s44)},s43);

			// State 32 - state after E - look for f or >
			s32.Set(new FSMTransition[]{
				new FSMTransition((char)102,s33),
				new FSMTransition('>',s0),
				new FSMTransition('=',s44)}, s43);

			// State 33 - state after F - look for whitespace, or = or >
			s33.Set(new FSMTransition[]{
				new FSMTransition((char)32,s33),
				new FSMTransition('>',s0),
				new FSMTransition('=',s34)},s43);

			// State 34 - state after the = - look for whitespace, a quote, or >
			s34.Set(new FSMTransition[]{
				new FSMTransition((char)32,s34),
				new FSMTransition('>',s0),
				new FSMTransition('"',s36),
				new FSMTransition((char)39,s38)},s35);

			// State 35 - After the = sign -grab everything (no whitespace) until you hit a > or end the fragment
			//and start processing the URL before you've found the end of the fragment.
			s35.Set(new FSMTransition[]{
				new FSMTransition('>',s0),
				new FSMTransition((char)32,s40)},s35);
			
			// State 36 - After the = and until another " - grab everything (even whitespace) -
			//and start processing the URL before you've found the end of the fragment.
			s36.Set(new FSMTransition[]{
				new FSMTransition('"',s40)},s37);
			
			// State 37 - After the = " - wait for another "
			s37.Set(new FSMTransition[]{
				new FSMTransition('"',s40)},s37);
			
			// State 38 - After the = and until another ' - grab everything (even whitespace) -
			//and start processing the URL before you've found the end of the fragment.
			s38.Set(new FSMTransition[]{
				new FSMTransition((char)39,s40)},s39);
			
			// State 39 - After the = and the ' - wait for another '
			s39.Set(new FSMTransition[]{
				new FSMTransition((char)39,s40)},s39);
			
			// State 40 - After the = the full string - reset and break state
			s40.Set(new FSMTransition[]{
				new FSMTransition((char)39,s41),
				new FSMTransition((char)34,s42),
				new FSMTransition('>',s0)}, s40);

			// State 41 - inside a single quoted string - wait for another '
			s41.Set(new FSMTransition[]{
				new FSMTransition((char)39,s40)}, s41);

			// State 42 - inside a double quoted string - wait for another "
			s42.Set(new FSMTransition[]{
				new FSMTransition((char)34,s40)}, s42);

			// State 43 - after the H - look for >
			s43.Set(new FSMTransition[]{
				new FSMTransition('>',s0),
				new FSMTransition('=',s44)}, s43);

			// State 44 - after the = - starting a quited string and start processing
			//URL after the opening qoute.
			s44.Set(new FSMTransition[]{
				new FSMTransition('"',s45),
				new FSMTransition((char)39,s46),
				new FSMTransition('>',s0)}, s47);

			// State 45 - within a quited string - wait for closing unescaped " 
			s45.Set(new FSMTransition[]{
				new FSMTransition('"',s29)}, s45);
			
			// State 46 - within a quited string - wait for closing unescaped ' 
			s46.Set(new FSMTransition[]{
				new FSMTransition((char)39,s29)}, s46);
			
			// State 47 - within a quited string - wait for whitespace to terminate
			s47.Set(new FSMTransition[]{
				new FSMTransition((char)32,s29),
				new FSMTransition('>',s0)}, s45);
			

			// State 48 - Waiting for a = - look for s or >
			s48.Set(new FSMTransition[]{
				new FSMTransition((char)32,s48),
				new FSMTransition('s',s49),
				new FSMTransition('>',s0)}, s61);

			// State 49 - starting an s or - look for r or >
			s49.Set(new FSMTransition[]{
				new FSMTransition('r',s50),
				new FSMTransition('>',s0),
				new FSMTransition('=',s62)},s61);

			// State 50 - state after r - look for c or >
			s50.Set(new FSMTransition[]{
				new FSMTransition('c',s51),
				new FSMTransition('>',s0),
				new FSMTransition('=',s62)},s61);

			// State 51 - state after c - look for whitespace, or = or >
			s51.Set(new FSMTransition[]{
				new FSMTransition((char)32,s51),
				new FSMTransition('>',s0),
				new FSMTransition('=',s52)},s61);

			// State 52 - state after the = - look for whitespace, a quote, or >
			s52.Set(new FSMTransition[]{
				new FSMTransition((char)32,s52),
				new FSMTransition('>',s0),
				new FSMTransition('"',s54),
				new FSMTransition((char)39,s56)},s53);

			// State 53 - After the = sign -grab everything (no whitespace) until you hit a > or end the fragment
			//and start processing the URL before you've found the end of the fragment.
			s53.Set(new FSMTransition[]{
				new FSMTransition('>',s0),
				new FSMTransition((char)32,s58)},s53);
			
			// State 54 - After the = and until another " - grab everything (even whitespace) -
			//and start processing the URL before you've found the end of the fragment.
			s54.Set(new FSMTransition[]{
				new FSMTransition('"',s58)},s55);
			
			// State 55 - After the = " - wait for another "
			s55.Set(new FSMTransition[]{
				new FSMTransition('"',s58)},s55);
			
			// State 56 - After the = and until another ' - grab everything (even whitespace) -
			//and start processing the URL before you've found the end of the fragment.
			s56.Set(new FSMTransition[]{
				new FSMTransition((char)39,s58)},s57);
			
			// State 57 - After the = and the ' - wait for another '
			s57.Set(new FSMTransition[]{
				new FSMTransition((char)39,s58)},s57);
			
			// State 58 - After the = the full string - reset and break state
			s58.Set(new FSMTransition[]{
				new FSMTransition((char)39,s59),
				new FSMTransition((char)34,s60),
				new FSMTransition('>',s0)}, s58);

			// State 59 - inside a single quoted string - wait for another '
			s59.Set(new FSMTransition[]{
				new FSMTransition((char)39,s58)}, s59);

			// State 60 - inside a double quoted string - wait for another "
			s60.Set(new FSMTransition[]{
				new FSMTransition((char)34,s58)}, s60);

			// State 61 - after the s - look for >
			s61.Set(new FSMTransition[]{
				new FSMTransition('>',s0),
				new FSMTransition('=',s62)}, s61);

			// State 62 - after the = - starting a quited string and start processing
			//URL after the opening qoute.
			s62.Set(new FSMTransition[]{
				new FSMTransition('"',s63),
				new FSMTransition((char)39,s64),
				new FSMTransition('>',s0)}, s65);

			// State 63 - within a quited string - wait for closing unescaped " 
			s63.Set(new FSMTransition[]{
				new FSMTransition('"',s48)}, s63);
			
			// State 64 - within a quited string - wait for closing unescaped ' 
			s64.Set(new FSMTransition[]{
				new FSMTransition((char)39,s48)}, s64);
			
			// State 65 - within a quited string - wait for whitespace to terminate
			s65.Set(new FSMTransition[]{
				new FSMTransition((char)32,s48),
				new FSMTransition('>',s0)}, s63);
			

                    
            // State 66 - Waiting for a = - look for o or >
            s66.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s66 ),
                    new FSMTransition( 'o', s67 ),
                    new FSMTransition( '>', s0 )
                }, s82 );

            // State 67 - starting an o or - look for n or >
            s67.Set( new FSMTransition[] {
                    new FSMTransition( 'n', s68 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s83 )
                }, s82 );

            // State 68 - state after n - look for p or >
            s68.Set( new FSMTransition[] {
                    new FSMTransition( 'p', s69 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s83 )
                }, s82 );

            // State 69 - state after p - look for i or >
            s69.Set( new FSMTransition[] {
                    new FSMTransition( 'i', s70 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s83 )
                }, s82 );

            // State 70 - state after i - look for c or >
            s70.Set( new FSMTransition[] {
                    new FSMTransition( 'c', s71 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s83 )
                }, s82 );

            // State 71 - state after c - look for k or >
            s71.Set( new FSMTransition[] {
                    new FSMTransition( 'k', s72 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s83 )
                }, s82 );
                        
            // State 72 - state after k - look for whitespace, = or >
            s72.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s72 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s73 )
                }, s82 );
                        
            // State 73 - state after the = - look for whitespace, a quote or >
            s73.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s73 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '"', s75 ),
                    new FSMTransition( (char)39, s77 )
                 }, s74);
            
            // State 74 - After the = sign -grab everything (no whitespace) until you hit a > or end the fragment
            //and start processing the URL before you've found the end of the fragment.
            s74.Set( new FSMTransition[] {
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( (char)32, s79 ) }, s74);
            
            // State 75 - After the '" string - grab everything (even whitespace) -
            //and start processing the URL before you've found the end of the fragment.
            s75.Set( new FSMTransition[] {
                    new FSMTransition( '"', s79 ) }, s76);
            
            // State 76 - After the '" - wait for another "
            s76.Set( new FSMTransition[] {
                    new FSMTransition( '"', s79 ) }, s76);
            
            // State 77 - After the ' string - grab everything (even whitespace) -
            //and start processing the URL before you've found the end of the fragment.
            s77.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s79 ) }, s78);


            // State 78 - After the ' - wait for another '
            s78.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s79 ) }, s78);

            // State 79 - After the = the full string - reset and break state
            s79.Set( new FSMTransition[] {
                new FSMTransition( (char)39, s80 ),
                new FSMTransition( (char)34, s81 ),
                new FSMTransition( '>', s0 ) }, s79);


            // State 80 - inside a single quoted string - wait for another '
            s80.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s79 ) }, s80);

            // State 81 - inside a double quoted string - wait for another "
            s81.Set( new FSMTransition[] {
                    new FSMTransition( (char)34, s79 ) }, s81);

            // State 82 - After the o, on etc.  - look for >
            s82.Set( new FSMTransition[] {
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s83)
                }, s82 );

            // State 83 - after the = - starting a quited string and start processing
            //URL after the opening qoute.
            s83.Set( new FSMTransition[] {
                    new FSMTransition( '"', s84 ),
                    new FSMTransition( (char)39, s85 ),
                    new FSMTransition( '>', s0 ) }, s86 );

            // State 84 - within a quited string - wait for closing unescaped " 
            s84.Set( new FSMTransition[] {
                    new FSMTransition( '"', s66 ) }, s84);
			
            // State 85 - within a quited string - wait for closing unescaped ' 
            s85.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s66 ) }, s85);
			
            // State 86 - within a quited string - wait for whitespace to terminate
            s86.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s66 ),
                    new FSMTransition( '>', s0 ) }, s86);


            // State 87 - Waiting for a = - look for o or >
            s87.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s87 ),
                    new FSMTransition( 'o', s88 ),
                    new FSMTransition( '>', s0 )
                }, s122 );

            // State 88 - state after o - look for n or >
            s88.Set( new FSMTransition[] {
                    new FSMTransition( 'n', s89 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 89 - state after on - look for t/e or >
            s89.Set( new FSMTransition[] {
                    new FSMTransition( 't', s90 ), 
                    new FSMTransition( 'e', s95 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 90 - state after ont - look for i or >
            s90.Set( new FSMTransition[] {
                    new FSMTransition( 'i', s91 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 91 - state after onti - look for m or >
            s91.Set( new FSMTransition[] {
                    new FSMTransition( 'm', s92 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 92 - state after ontim - look for e or >
            s92.Set( new FSMTransition[] {
                    new FSMTransition( 'e', s93 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
            
            // State 93 - state after ontime - look for r or >
            s93.Set( new FSMTransition[] {
                    new FSMTransition( 'r', s94 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 94 - state after ontimer - look for whitespace, = or >
            s94.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s94 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s115 )
                }, s122);

            // State 95 - state after one - look for n or >
            s95.Set( new FSMTransition[] {
                    new FSMTransition( 'n', s96 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 96 - state after onen - look for t or >
            s96.Set( new FSMTransition[] {
                    new FSMTransition( 't', s97 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 97 - state after onent - look for e or >
            s97.Set( new FSMTransition[] {
                    new FSMTransition( 'e', s98 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 98 - state after onente - look for r or >
            s98.Set( new FSMTransition[] {
                    new FSMTransition( 'r', s99 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);


            // State 99 - state after onenter - look for f/b or >
            s99.Set( new FSMTransition[] {
                    new FSMTransition( 'f', s100 ),
                    new FSMTransition( 'b', s107 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 100 - state after onenterf - look for o or >
            s100.Set( new FSMTransition[] {
                    new FSMTransition( 'o', s101 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 101 - state after onenterfo - look for r or >
            s101.Set( new FSMTransition[] {
                    new FSMTransition( 'r', s102 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 102 - state after onenterfor - look for w or >
            s102.Set( new FSMTransition[] {
                    new FSMTransition( 'w', s103 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 103 - state after onenterforw - look for a or >
            s103.Set( new FSMTransition[] {
                    new FSMTransition( 'a', s104 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
            // State 104 - state after onenterforwa - look for r or >
            s104.Set( new FSMTransition[] {
                    new FSMTransition( 'r', s105 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 105 - state after onenterforwar - look for d or >
            s105.Set( new FSMTransition[] {
                    new FSMTransition( 'd', s106 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
            // State 106 - state after onenterforward - look for whitespace, = or >
            s106.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s106 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s115 )
                }, s122);

            // State 107 - state after onenterb - look for a or >
            s107.Set( new FSMTransition[] {
                    new FSMTransition( 'a', s108 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 108 - state after onenterba - look for c or >
            s108.Set( new FSMTransition[] {
                    new FSMTransition( 'c', s109 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);

            // State 109 - state after onenterbac - look for k or >
            s109.Set( new FSMTransition[] {
                    new FSMTransition( 'k', s110 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
                        
            // State 110 - state after onenterback - look for w or >
            s110.Set( new FSMTransition[] {
                    new FSMTransition( 'w', s111 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
                        
            // State 111 - state after onenterbackw - look for a or >
            s111.Set( new FSMTransition[] {
                    new FSMTransition( 'a', s112 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
                        
            // State 112 - state after onenterbackwa - look for r or >
            s112.Set( new FSMTransition[] {
                    new FSMTransition( 'r', s113 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
                        
            // State 113 - state after onenterbackwar - look for d or >
            s113.Set( new FSMTransition[] {
                    new FSMTransition( 'd', s114 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123 )
                }, s122);
                        
            // State 114 - state after onenterbackward - look for whitespace, = or >
            s114.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s114 ), 
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s115 )
                }, s122);
                        
            // State 115 - state after the attribute name and = - look for whitespace, a quote, or >
            s115.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s115 ),
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '"', s117 ),
                    new FSMTransition( (char)39, s119 )
                 }, s116);
            
            // State 116 - After the = sign -grab everything (no whitespace) until you hit a > or end the fragment
            //and start processing the URL before you've found the end of the fragment.
            s116.Set( new FSMTransition[] {
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( (char)32, s121 ) }, s116);
            
            // State 117 - After the " - grab everything (even whitespace) -
            //and start processing the URL before you've found the end of the fragment.
            s117.Set( new FSMTransition[] {
                    new FSMTransition( '"', s121 ) }, s118);
            
            // State 118 - After the = and until another " - wait for another "
            s118.Set( new FSMTransition[] {
                    new FSMTransition( '"', s121 ) }, s118);
            
            // State 119 - After the ' - grab everything (even whitespace) -
            //and start processing the URL before you've found the end of the fragment.
            s119.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s121 ) }, s120);
            
            // State 120 - After the = and the ' - wait for another '
            s120.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s121 ) }, s120);
            
            // State 121 - After the = the full string - wait for whitespace and continue looking for other attributes
            s121.Set( new FSMTransition[] {
                    new FSMTransition( '>', s0 ) }, s87);
			
            // State 122 - After the o, on etc.  - look for >
            s122.Set( new FSMTransition[] {
                    new FSMTransition( '>', s0 ),
                    new FSMTransition( '=', s123),
                    new FSMTransition( '>', s0 )
                }, s122 );


            // State 123 - after the = - starting a quited string and start processing
            //URL after the opening qoute.
            s123.Set( new FSMTransition[] {
                    new FSMTransition( '"', s124 ),
                    new FSMTransition( (char)39, s125 ),
                    new FSMTransition( '>', s0 ) }, s126 );

            // State 124 - within a quited string - wait for closing unescaped " 
            s124.Set( new FSMTransition[] {
                    new FSMTransition( '"', s87 ) }, s124);
			
            // State 125 - within a quited string - wait for closing unescaped ' 
            s125.Set( new FSMTransition[] {
                    new FSMTransition( (char)39, s87 ) }, s125);
			
            // State 126 - within a quited string - wait for whitespace to terminate
            s126.Set( new FSMTransition[] {
                    new FSMTransition( (char)32, s87 ),
                    new FSMTransition( '>', s0 ) }, s126);

		}

		public virtual int GetType()
		{
			return 2;
		}

		/// <summary>
		/// Performs the Transformation
		/// Rewrites the URLs contained in WML elements.
		/// </summary>		
		public virtual XPArrayList Transform(string sMarkup, string sSourceURL, string sUniqueID, string sStartFunction, IOKRedirectSpace spRedirectSpace,
			IOKRedirectSpace spRefreshSpace)
		{
			XPArrayList resultAry = new XPArrayList();
           
			int length = sMarkup.Length;
			// The base path is XML-encoded because the rewritten address is written back into
			// markup, where the value must stay valid.
			string baseURLPath = Global.XMLEncode(CSPResponse.GetPathFromURL(sSourceURL, true), true);

			// All parse progress lives in these locals. The shared static state graph is only read
			// here, so each call starts again from the ground state s0.
			FSMState state = s0;
			int curStringStart = 0;
			bool parsingURL = false;

			int i = 0;
			for (; i < length; i++)
			{
				char ch = XPStringUtility.CharAt(sMarkup, i);
				// Matching is case-sensitive, so only lowercase tag and attribute names are
				// recognised. "<A HREF=...>" falls into the generic in-tag state 2 and its address
				// passes through unchanged.
				state = state.NextStateCaseSensitive(ch);
				// These are the first states reached inside a value that will be rewritten:
				// unquoted (35, 53, 74, 116) and the character after an opening quote (37, 39, 55,
				// 57, 76, 78, 118, 120). A quote itself leads to 36/38/54/56/75/77/117/119, which
				// are not in this list, so the quote stays in the passthrough text and the address
				// starts after it.
				if (state == s35 || state == s37 || state == s39
                    || state == s53 || state == s55 || state == s57
                    || state == s74 || state == s76 || state == s78
                    || state == s116 || state == s118 || state == s120)
				{
					// This guard makes sure only the first character of a value opens a new
					// fragment. Later characters stay in the same capturing state and must not
					// split the text again.
					if (false == parsingURL)
					{
						// This emits everything since the last split, up to where the address
						// starts, as unchanged markup. The fragments must be added in document
						// order because the result is the markup reassembled piece by piece.
						resultAry.Add(new MarkupFragment(sMarkup,curStringStart,i));
						curStringStart = i;
						parsingURL = true;
					}
				}
				else if (state == s40 || state == s58 || state == s79 || state == s121
					|| (parsingURL && state == s0))
				{
					if (parsingURL)
					{
						// The value is trimmed before rewriting, so stray spaces inside quotes do
						// not reach ProcessURL.
						string url = XPStringUtility.Trim(XPStringUtility.Substring(sMarkup, curStringStart, i));
						// Only spRedirectSpace is passed on here. Relative addresses are resolved
						// against baseURLPath, the directory of the portlet's source URL.
						MarkupFragment frag = TurboParser.ProcessURL(url, baseURLPath, spRedirectSpace, null);
						// When ProcessURL returns null, curStringStart stays where it is. The
						// address text is then carried into the next passthrough fragment, so it
						// is emitted unchanged rather than dropped.
						if (null != frag)
						{
							resultAry.Add(frag);
							// The next passthrough fragment starts at the character that ended the
							// value, which keeps the closing quote or space in the output.
							curStringStart = i;
						}
						parsingURL = false;
					}
				}
			}

			// This flushes the remaining text after the last split. For empty markup the loop
			// never runs, i and curStringStart are both 0, and an empty list is returned. A null
			// sMarkup already fails at Length above.
			if (i > curStringStart) 
			{
				resultAry.Add(new MarkupFragment(sMarkup,curStringStart,i));
			}

			return resultAry;
		}
		#endregion


		#region Variables

		/// <summary>
		/// Each state is a single shared instance for the whole process. Transitions are compared
		/// by reference in Transform, so these objects must not be replaced after construction.
		/// </summary>
		static private readonly OpenLogger logger = OpenLogService.GetLogger(PortalLogComponents.Transformers, typeof(WMLTurboParser));

		static private readonly FSMState s0 = new FSMState();
		static private readonly FSMState s1 = new FSMState();
		static private readonly FSMState s2 = new FSMState();
		static private readonly FSMState s3 = new FSMState();
		static private readonly FSMState s4 = new FSMState();
		static private readonly FSMState s5 = new FSMState();
		static private readonly FSMState s6 = new FSMState();
		static private readonly FSMState s7 = new FSMState();
		static private readonly FSMState s8 = new FSMState();
		static private readonly FSMState s9 = new FSMState();
		static private readonly FSMState s10 = new FSMState();
		static private readonly FSMState s11 = new FSMState();
		static private readonly FSMState s12 = new FSMState();
		static private readonly FSMState s13 = new FSMState();
		static private readonly FSMState s14 = new FSMState();
		static private readonly FSMState s15 = new FSMState();
		static private readonly FSMState s16 = new FSMState();
		static private readonly FSMState s17 = new FSMState();
		static private readonly FSMState s18 = new FSMState();
		static private readonly FSMState s19 = new FSMState();
		static private readonly FSMState s20 = new FSMState();
		static private readonly FSMState s21 = new FSMState();
		static private readonly FSMState s22 = new FSMState();
		static private readonly FSMState s23 = new FSMState();
		static private readonly FSMState s24 = new FSMState();
		static private readonly FSMState s25 = new FSMState();
		static private readonly FSMState s26 = new FSMState();
		static private readonly FSMState s27 = new FSMState();
		static private readonly FSMState s28 = new FSMState();
		static private readonly FSMState s29 = new FSMState();
		static private readonly FSMState s30 = new FSMState();
		static private readonly FSMState s31 = new FSMState();
		static private readonly FSMState s32 = new FSMState();
		static private readonly FSMState s33 = new FSMState();
		static private readonly FSMState s34 = new FSMState();
		static private readonly FSMState s35 = new FSMState();
		static private readonly FSMState s36 = new FSMState();
		static private readonly FSMState s37 = new FSMState();
		static private readonly FSMState s38 = new FSMState();
		static private readonly FSMState s39 = new FSMState();
		static private readonly FSMState s40 = new FSMState();
		static private readonly FSMState s41 = new FSMState();
		static private readonly FSMState s42 = new FSMState();
		static private readonly FSMState s43 = new FSMState();
		static private readonly FSMState s44 = new FSMState();
		static private readonly FSMState s45 = new FSMState();
		static private readonly FSMState s46 = new FSMState();
		static private readonly FSMState s47 = new FSMState();
		static private readonly FSMState s48 = new FSMState();
		static private readonly FSMState s49 = new FSMState();
		static private readonly FSMState s50 = new FSMState();
		static private readonly FSMState s51 = new FSMState();
		static private readonly FSMState s52 = new FSMState();
		static private readonly FSMState s53 = new FSMState();
		static private readonly FSMState s54 = new FSMState();
		static private readonly FSMState s55 = new FSMState();
		static private readonly FSMState s56 = new FSMState();
		static private readonly FSMState s57 = new FSMState();
		static private readonly FSMState s58 = new FSMState();
		static private readonly FSMState s59 = new FSMState();
		static private readonly FSMState s60 = new FSMState();
		static private readonly FSMState s61 = new FSMState();
		static private readonly FSMState s62 = new FSMState();
		static private readonly FSMState s63 = new FSMState();
		static private readonly FSMState s64 = new FSMState();
		static private readonly FSMState s65 = new FSMState();
		static private readonly FSMState s66 = new FSMState();
		static private readonly FSMState s67 = new FSMState();
		static private readonly FSMState s68 = new FSMState();
		static private readonly FSMState s69 = new FSMState();
		static private readonly FSMState s70 = new FSMState();
		static private readonly FSMState s71 = new FSMState();
		static private readonly FSMState s72 = new FSMState();
		static private readonly FSMState s73 = new FSMState();
		static private readonly FSMState s74 = new FSMState();
		static private readonly FSMState s75 = new FSMState();
		static private readonly FSMState s76 = new FSMState();
		static private readonly FSMState s77 = new FSMState();
		static private readonly FSMState s78 = new FSMState();
		static private readonly FSMState s79 = new FSMState();
		static private readonly FSMState s80 = new FSMState();
		static private readonly FSMState s81 = new FSMState();
		static private readonly FSMState s82 = new FSMState();
		static private readonly FSMState s83 = new FSMState();
		static private readonly FSMState s84 = new FSMState();
		static private readonly FSMState s85 = new FSMState();
		static private readonly FSMState s86 = new FSMState();
		static private readonly FSMState s87 = new FSMState();
		static private readonly FSMState s88 = new FSMState();
		static private readonly FSMState s89 = new FSMState();
		static private readonly FSMState s90 = new FSMState();
		static private readonly FSMState s91 = new FSMState();
		static private readonly FSMState s92 = new FSMState();
		static private readonly FSMState s93 = new FSMState();
		static private readonly FSMState s94 = new FSMState();
		static private readonly FSMState s95 = new FSMState();
		static private readonly FSMState s96 = new FSMState();
		static private readonly FSMState s97 = new FSMState();
		static private readonly FSMState s98 = new FSMState();
		static private readonly FSMState s99 = new FSMState();
		static private readonly FSMState s100 = new FSMState();
		static private readonly FSMState s101 = new FSMState();
		static private readonly FSMState s102 = new FSMState();
		static private readonly FSMState s103 = new FSMState();
		static private readonly FSMState s104 = new FSMState();
		static private readonly FSMState s105 = new FSMState();
		static private readonly FSMState s106 = new FSMState();
		static private readonly FSMState s107 = new FSMState();
		static private readonly FSMState s108 = new FSMState();
		static private readonly FSMState s109 = new FSMState();
		static private readonly FSMState s110 = new FSMState();
		static private readonly FSMState s111 = new FSMState();
		static private readonly FSMState s112 = new FSMState();
		static private readonly FSMState s113 = new FSMState();
		static private readonly FSMState s114 = new FSMState();
		static private readonly FSMState s115 = new FSMState();
		static private readonly FSMState s116 = new FSMState();
		static private readonly FSMState s117 = new FSMState();
		static private readonly FSMState s118 = new FSMState();
		static private readonly FSMState s119 = new FSMState();
		static private readonly FSMState s120 = new FSMState();
		static private readonly FSMState s121 = new FSMState();
		static private readonly FSMState s122 = new FSMState();
		static private readonly FSMState s123 = new FSMState();
		static private readonly FSMState s124 = new FSMState();
		static private readonly FSMState s125 = new FSMState();
		static private readonly FSMState s126 = new FSMState();

		/// <summary>
		/// This must stay declared after s0–s126. Static initializers run in textual order, so if
		/// it moved above them the constructor would wire null references.
		/// </summary>
		static public readonly WMLTurboParser m_parser = new WMLTurboParser();
		#endregion Variables
	}
}
