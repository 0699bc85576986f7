using System;

namespace com.dalrilia.server
{
	/// <summary>
	/// Ids are powers of two, so they can be combined as flags; the next one is 16.
	/// </summary>
	public sealed class PT_SERVER_CONFIG_SETTINGID
	{
		/// <summary>
		/// SettingID specifying the ID of the Server Config Setting.
		/// </summary>
		public const Int32 PT_SERVERCONFIG_ID = 1;
		/// <summary>
		/// SettingID specifying whether or not the ServerConfig setting is Cacheable.
		/// </summary>
		public const Int32 PT_SERVERCONFIG_ISCACHEABLEID = 2;
		/// <summary>
		/// SettingID specifying the type for the value of the ServerConfig setting. 
		/// </summary>
		public const Int32 PT_SERVERCONFIG_VALUETYPEID = 4;
		/// <summary>
		/// SettingID specifying the value of the ServerConfig setting. 
		/// </summary>
		public const Int32 PT_SERVERCONFIG_VALUEID = 8;
	}
}
