/*
 * Issues and checks signed login tokens of the form userID|expirySeconds|MAC, where the MAC is
 * computed over the first two fields and their trailing delimiters. CreateToken and ValidateToken
 * both first call RefreshIfNecessary. That method rebuilds the MAC generator from a server
 * configuration seed once the last key is more than five minutes old. The generator is locked
 * while it computes. ValidateToken throws on a token it cannot parse, but returns false for an
 * expired token or a MAC mismatch.
 */
using System;

using com.dalrilia.openfoundation.security;
using com.dalrilia.openfoundation;
using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel;
using com.dalrilia.openkernel.log;
using com.dalrilia.server;

namespace com.dalrilia.server.impl.core 
{ 
	public class TokenUtility:PTBase 
	{ 
		private static String STR_TOKEN_DELIMITER = "|"; 
		/// <summary>
		/// 300,000 ms, which is five minutes between key rebuilds.
		/// </summary>
		private static long CPTTOKENUTILITY_DATABASE_KEY_TIMEOUT_MILLISECONDS = 300000;

		private XPMACGenerator m_MACGen;
		private XPDateTime m_dtLastKeySet;

		private static readonly com.dalrilia.openlog.OpenLogger logger = com.dalrilia.openlog.OpenLogService.GetLogger(PortalLogComponents.Core, typeof(TokenUtility));

		public TokenUtility() 
		{ 
			m_dtLastKeySet = Global.INVALID_DATE; 
		} 

		internal virtual String CreateToken(int lUserID, int lLifeTimeMinutes, InternalSession spIS) 
		{ 
			// Must run before the lock below, because it creates or renews m_MACGen, and locking a
			// null reference would throw.
			RefreshIfNecessary(spIS); 
			XPDateTime curTime = new XPDateTime();
			long lngCurTimeInSeconds = curTime.GetTimeInMilliSeconds()/1000; 
			// The 60L literal makes the product a long, so a large minute count does not overflow
			// int. Example: 30 minutes at a current time of 1,000,000 s gives an expiry of
			// 1,001,800 s, and for user 42 the signed text is 42|1001800|.
			long lngTokenDurationInSeconds = lLifeTimeMinutes*60L; 
			long lngExpirationInSeconds = lngCurTimeInSeconds + lngTokenDurationInSeconds; 
			String strResult;
		
			strResult = lUserID.ToString() + STR_TOKEN_DELIMITER + lngExpirationInSeconds + STR_TOKEN_DELIMITER;
			logger.Info("PTTokenUtility::CreateToken TOKENS: Creating token for: " + strResult); 
		
			lock(m_MACGen)
			{ 
				strResult = strResult + m_MACGen.GenerateMACBase64(strResult); 
			}
		
			return strResult; 
		}
	
		internal virtual bool ValidateToken(String strToken,InternalSession spIS) 
		{ 
			RefreshIfNecessary(spIS); 		
			//make sure the token breaks up correctly.
			XPStringTokenizer tokenizer = new XPStringTokenizer(strToken, STR_TOKEN_DELIMITER); 
			// Exactly three fields are required; a token with a missing or extra field is rejected
			// by exception before any MAC work.
			if(! (3 == tokenizer.GetTokenCount()))
			{
				throw ThrowException("PTTokenUtility::ValidateToken TOKENS: Could not read invalid token: " + strToken, unchecked((int)0x80070057));
			}

			//Make sure the UserID and Expiration fields of the token are good.
			//this could be the result of an ill formed token.
			int lngUserID = XPConvert.ToInteger(tokenizer.GetNextToken()); 
			long lngExpirationDate = XPConvert.ToLong(tokenizer.GetNextToken());  
			long lngExpirationDateInMilliSeconds = lngExpirationDate * 1000;
			String strMAC = tokenizer.GetNextToken(); 
			// A zero user ID, a non-positive expiry or an empty MAC is treated as malformed and
			// throws, unlike an expired token or a bad MAC, which return false.
			if(0 == lngUserID || (0 >= lngExpirationDateInMilliSeconds) || (strMAC.Length == 0))
			{
				throw ThrowException("PTTokenUtility::ValidateToken TOKENS: Could not read token: " + strToken, unchecked((int)0x80070057));
			}

			//See if the token has expired.
			XPDateTime curTime = new XPDateTime();
			if(curTime.GetTimeInMilliSeconds() > lngExpirationDateInMilliSeconds)
			{ 
				logger.Info("PTTokenUtility::ValidateToken TOKENS: INVALID TOKEN: This token has expired: " + strToken); 
				return false; 
			} 

			String strConcatenatedUserIDExpiration; 
			// Rebuilt in the same shape that CreateToken signed, trailing delimiter included, so
			// both sides compute the MAC over identical text.
			strConcatenatedUserIDExpiration = lngUserID + STR_TOKEN_DELIMITER + lngExpirationDate + STR_TOKEN_DELIMITER; 
		
			//calculate the mac and compare it to the mac in the token.
			String strCalculatedMAC; 
			lock(m_MACGen)
			{ 
				strCalculatedMAC = m_MACGen.GenerateMACBase64(strConcatenatedUserIDExpiration); 
			} 
		
			if(0 == XPStringUtility.Compare(strCalculatedMAC, strMAC))
			{ 
				logger.Info("PTTokenUtility::ValidateToken TOKENS: Login token validated: " + strConcatenatedUserIDExpiration); 
				return true; 
			}

			logger.Info("PTTokenUtility::ValidateToken TOKENS: INVALID TOKEN: This token has an invalid message authentication code: " + strToken);
			return false; 
		}

		/// <summary>
		/// Reads only the first field and checks neither the field count, the expiry nor the MAC.
		/// </summary>
		internal virtual int GetTokenUserID(String strToken) 
		{ 
			XPStringTokenizer tokenizer = new XPStringTokenizer(strToken, STR_TOKEN_DELIMITER); 
			return XPConvert.ToInteger(tokenizer.GetNextToken()); 
		} 

		private void ResetKeys(String strNewSeedKey) 
		{
			logger.Info("PTTokenUtility::ResetKeys Resetting key.");
			// The generator is fully initialised in a local before it is assigned, so other calls
			// never see a partly set up m_MACGen.
			m_dtLastKeySet = new XPDateTime(); 
			XPMACGenerator newMACGen = new XPMACGenerator(); 
			newMACGen.InitializeMACGenerator(strNewSeedKey); 
			m_MACGen = newMACGen; 
		} 	
		private void RefreshIfNecessary(InternalSession spIS) 
		{ 
			XPDateTime dtNow = new XPDateTime(); 
			// The age check and the reset run under the instance lock, so two callers cannot both
			// rebuild the key at once.
			lock(GetSynchronizeLock())
			{ 
				if(KeysNeedRefresh(dtNow))
				{
					ResetKeys(GetSeedKey(spIS)); 
				} 
			} 
		} 
	
		private bool KeysNeedRefresh(XPDateTime dtNow) 
		{
			if(dtNow.GetTimeInMilliSeconds() > (m_dtLastKeySet.GetTimeInMilliSeconds() + TokenUtility.CPTTOKENUTILITY_DATABASE_KEY_TIMEOUT_MILLISECONDS))
			{ 
				return true; 
			}else{
				return false; 
			} 
		} 
	
		private String GetSeedKey(InternalSession spIS) 
		{
			String strSeedKey = XPConvert.ToString(spIS.GetServerConfigParameter(65));
			return strSeedKey;
		}
	}
}
