using System;
using XPDateTime = com.dalrilia.openfoundation.util.XPDateTime;
namespace com.dalrilia.openkernel.config
{
	/// <summary> This represents a configuration variable.
	/// <p>
	/// HINT: A setting stores a single piece of information to configure some aspect of the application or kernel.
	/// <p>
	/// <B> A setting may only be created in the context of a component. </B>
	/// *
	/// </summary>
	public interface IOKSetting
	{
		
		/// <summary> Gets the name for this setting.</summary>
		System.String getName();
		
		/// <summary> Sets the name for this setting.</summary>
		void  setName(System.String sNameURN);
		
		/// <summary> Gets the data type for this setting.</summary>
		int getDataType();
		
		/// <summary> @set the owning config object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of components and settings.
		/// </summary>
		void  setConfig(IOKConfig cOwner);
		
		/// <summary> @get the owning config object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of components and settings.
		/// </summary>
		IOKConfig getConfig();
		
		/// <summary> @get the owning component object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of components and settings.
		/// </summary>
		IOKComponent getComponent();
		
		/// <summary> @set the owning component.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of components and settings.
		/// </summary>
		void  setComponent(IOKComponent cOwner);
		
		/// <summary>Sets a boolean setting state.</summary>
		/// <param name="value">The value to which this setting will be set.
		/// </param>
		void  setValue(bool value);

		
		/// <summary>Sets a setting status.</summary>
		/// <param name="value">The value to which this setting will be set.
		/// </param>
		void  setValue(int value);

		
		/// <summary>Sets a float setting status.</summary>
		/// <param name="value">The value to which this setting will be set.
		/// </param>
		void  setValue(float value);

		
		/// <summary>Sets a String setting status.</summary>
		/// <param name="value">The value to which this setting will be set.
		/// </param>
		void  setValue(System.String value);

		
		/// <summary>Sets a Date setting status.</summary>
		/// <param name="value">The value to which this setting will be set.
		/// </param>
		void  setValue(XPDateTime value);

		
		/// <summary>Gets the boolean value for this setting.</summary>
		/// <returns> The boolean setting value.
		/// </returns>
		bool getBooleanValue();
		
		/// <summary>Gets the integer value for this setting.</summary>
		/// <returns> The integer setting value.
		/// </returns>
		int getIntValue();
		
		/// <summary>Gets the float value for this setting.</summary>
		/// <returns> The float setting value.
		/// </returns>
		float getFloatValue();
		
		/// <summary>Gets the String value for this setting.</summary>
		/// <returns> The String setting value.
		/// </returns>
		System.String getStringValue();

		/// <summary>Gets the Date value for this setting.</summary>
		/// <returns> The Date setting value.
		/// </returns>
		XPDateTime getDateValue();
	}
}
