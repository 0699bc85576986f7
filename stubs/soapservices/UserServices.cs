// Stand-in for the remote user services that auth and profile sources call (src/server/impl/users/providers): the
// authentication web service (AWSProvider, urn:dalrilia-com:AWService: Initialize, Authenticate) and the
// profile web service (PRIVOMEXProvider, urn:dalrilia-com:ProfileSourceProvider: Initialize, AttachToUser,
// GetUserSignature, GetUserProperties, GetGlobalSignature, Shutdown). Both are sign-in and directory servers
// outside this tree; these handlers answer from two files of the data folder:
//   users.txt           one user a line: NAME<TAB>PASSWORD[<TAB>STATE], STATE one of locked, expired,
//                       passwordexpired, mustchange (the account's state in the directory);
//   userproperties.txt  one property a line: NAME<TAB>ATTRIBUTE<TAB>VALUE.
// Lines starting with # are comments; names compare without case, passwords exactly.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Xml;

namespace soapservices
{
	internal static class UserFiles
	{
		/// <summary>The tab-separated lines of a data file (none when it is missing).</summary>
		internal static List<string[]> Read(string dataDir, string file)
		{
			string path = Path.Combine(dataDir, file);
			if (!File.Exists(path))
				return new List<string[]>();
			return File.ReadAllLines(path).Where(l => l.Trim().Length > 0 && !l.StartsWith("#"))
				.Select(l => l.Split('\t')).ToList();
		}

		internal static bool Same(string a, string b)
		{
			return string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
		}

		internal static string Hash(IEnumerable<string> lines)
		{
			using (SHA1 sha = SHA1.Create())
				return BitConverter.ToString(sha.ComputeHash(Encoding.UTF8.GetBytes(string.Join("\n", lines)))).Replace("-", "");
		}
	}

	/// <summary>The authentication web service: checks user names and passwords against users.txt.</summary>
	public sealed class AWService : IService
	{
		// The provider's RAP fault codes.
		private const int InvalidUserNamePassword = -102, PasswordExpired = -103, PasswordMustChange = -104,
			AccountLocked = -108, AccountExpired = -109;

		public string Name { get { return "AWService"; } }

		public void Call(SoapCall call)
		{
			switch (call.Method)
			{
				case "Initialize":
					// 0 tells the provider the service can't work with its settings: here, without users.
					call.Return("return", File.Exists(Path.Combine(call.DataDir, "users.txt")) ? "1" : "0");
					break;
				case "Authenticate":
					// An empty return is success; a failure is <Fault>n</Fault> in the returned text.
					int fault = Authenticate(call.DataDir, call.Param("Username"), call.Param("Password") ?? "");
					call.Return("return", fault == 0 ? "" : "<Fault>" + fault + "</Fault>");
					break;
				default:
					throw new SoapFault("SOAP-ENV:Client", "AWService has no method " + call.Method);
			}
		}

		private static int Authenticate(string dataDir, string user, string password)
		{
			string[] row = UserFiles.Read(dataDir, "users.txt").FirstOrDefault(r => UserFiles.Same(r[0], user));
			if (row == null || row.Length < 2 || row[1] != password)
				return InvalidUserNamePassword;
			switch (row.Length > 2 ? row[2].Trim().ToLowerInvariant() : "")
			{
				case "locked": return AccountLocked;
				case "expired": return AccountExpired;
				case "passwordexpired": return PasswordExpired;
				case "mustchange": return PasswordMustChange;
				default: return 0;
			}
		}
	}

	/// <summary>
	/// The profile web service: the properties of users.txt's users from userproperties.txt. The provider
	/// attaches to one user, then asks for that user's signature and properties; the attached user and the
	/// attribute list Initialize names are kept until the next Initialize, AttachToUser or Shutdown.
	/// </summary>
	public sealed class ProfileSourceProvider : IService
	{
		private readonly object sync = new object();
		private string[] wanted;
		private string attached;

		public string Name { get { return "ProfileSourceProvider"; } }

		public void Call(SoapCall call)
		{
			lock (sync)
			{
				switch (call.Method)
				{
					case "Initialize":
						XmlElement list = call.Element("PropertyList");
						wanted = list == null ? new string[0] : list.ChildNodes.OfType<XmlElement>().Select(e => e.InnerText).ToArray();
						attached = null;
						break;
					case "AttachToUser":
						// 0 attached, 1 no such user; the unique name is tried first, then the login name.
						attached = new[] { call.Param("UniqueName"), call.Param("LoginName") }
							.FirstOrDefault(n => !string.IsNullOrEmpty(n) && UserFiles.Read(call.DataDir, "users.txt").Any(r => UserFiles.Same(r[0], n)));
						call.Return("return", attached == null ? "1" : "0");
						break;
					case "GetUserSignature":
						// Changes whenever the user's properties change.
						call.Return("return", UserFiles.Hash(Properties(call.DataDir).Select(p => p[1] + "\t" + p[2])));
						break;
					case "GetUserProperties":
						call.Reply.Append("<return>");
						foreach (string[] p in Properties(call.DataDir))
							call.NamedValue(p[1], p[2]);
						call.Reply.Append("</return>");
						break;
					case "GetGlobalSignature":
						call.Return("return", UserFiles.Hash(UserFiles.Read(call.DataDir, "userproperties.txt").Select(r => string.Join("\t", r))));
						break;
					case "Shutdown":
						wanted = null;
						attached = null;
						break;
					default:
						throw new SoapFault("SOAP-ENV:Client", "ProfileSourceProvider has no method " + call.Method);
				}
			}
		}

		/// <summary>The attached user's properties, those Initialize asked for when it named any.</summary>
		private IEnumerable<string[]> Properties(string dataDir)
		{
			if (attached == null)
				throw new SoapFault("SOAP-ENV:Client", "No user is attached");
			return UserFiles.Read(dataDir, "userproperties.txt")
				.Where(r => r.Length >= 3 && UserFiles.Same(r[0], attached))
				.Where(r => wanted == null || wanted.Length == 0 || wanted.Any(w => UserFiles.Same(w, r[1])));
		}
	}
}
