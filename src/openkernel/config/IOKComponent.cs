using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
namespace com.dalrilia.openkernel.config
{
	/// <summary> Provides direct programmatic access to persistent settings that control
	/// the configuration of Portal SDK components.
	/// <p>
	/// HINT: A config settings component represents a related group of config
	/// settings.
	/// <p>
	/// <B>Any number of settings may be associated with a component. A component may only be created
	/// in the context of another component.</B>
	/// *
	/// </summary>
	public interface IOKComponent
	{
		/// <summary> Returns the name for this component.</summary>
		System.String getName();
		
		/// <summary> Sets the name for this component.</summary>
		void  setName(System.String sNameURN);
		
		/// <summary> Returns the type for this component.</summary>
		System.String getType();
		
		/// <summary> Sets the type for this component.</summary>
		void  setType(System.String sComponentTypeURN);
		
		/// <summary> Returns the array of subscribers for this Component.
		/// @return  array of <tt>IOKContext</tt> - never null.
		/// </summary>
		IOKContext[] getSubscribers();
		
		/// <summary> @get the owning config object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of components and settings.
		/// </summary>
		IOKConfig getConfig();
		
		/// <summary> set the owning config object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of components and settings.
		/// </summary>
		void  setConfig(IOKConfig cOwner);
		
		/// <summary> add a new subscriber to this component.</summary>
		void  addSubscriber(IOKContext aSubscriber);
		
		/// <summary> remove a subscriber from this component.</summary>
		void  removeSubscriber(IOKContext aSubscriber);

		/// <summary>
		/// Get the specified setting.
		/// </summary>
		/// <param name="sSettingURN">The URN for the setting.</param>
		/// <returns>The Setting associated with this component.</returns>
		IOKSetting getSetting(string sSettingURN);

		/// <summary>
		/// Query all settings in this component.
		/// </summary>
		/// <returns>Returns an array of <code>IOKSetting</code> objects.</returns>
		IOKSetting[] querySettings();

		/// <summary>
		/// Create a setting for this component.
		/// </summary>
		/// <param name="sSettingURN">The name for the new setting.</param>
		/// <returns>Either an existing setting or a new setting that was created.</returns>
		/// <exception cref="com.dalrilia.openkernel.exceptions.OKSettingsException">Thrown when an error occurs.</exception>
		IOKSetting createSetting(string sSettingURN);

		/// <summary>
		/// Delete a setting that belongs to this component.
		/// </summary>
		/// <param name="sSettingURN">The URN for the setting.</param>
		void  deleteSetting(System.String sSettingURN);
		
		/// <summary> Determine if the specified setting exists.</summary>
		bool settingExists(System.String sSettingURN);
		
		/// <summary>A BOOL Setting value.</summary>
		/// <param name="sSettingURN">- the URN of an existing Setting for this Component.
		/// </param>
		bool getSettingValue(System.String sSettingURN, bool bDefault);
		
		/// <summary>An int Setting value.</summary>
		/// <param name="sSettingURN">- the URN of an existing Setting for this Component.
		/// </param>
		int getSettingValue(System.String sSettingURN, int nDefault);
		
		/// <summary>An float Setting value.</summary>
		/// <param name="sSettingURN">- the URN of an existing Setting for this Component.
		/// </param>
		float getSettingValue(System.String sSettingURN, float fDefault);
		
		/// <summary>A String Setting value.</summary>
		/// <param name="sSettingURN">- the URN of an existing Setting for this Component.
		/// </param>
		System.String getSettingValue(System.String sSettingURN, System.String sDefault);
		
		/// <summary>A Date Setting value.</summary>
		/// <param name="sSettingURN">- the URN of an existing Setting for this Component.
		/// </param>
		XPDateTime getSettingValue(System.String sSettingURN, XPDateTime dtDefault);
	}
}
