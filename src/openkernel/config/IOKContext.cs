using System;

namespace com.dalrilia.openkernel.config
{
	/// <summary> Provides direct programmatic access to persistent settings that control
	/// the configuration of Portal SDK components. This is the heart of the Config 
	/// object in the OpenKernel. Config objects give you access to contexts, 
	/// OKContext objects give you access to components,
	/// OKComponent objects give you access to settings.
	/// 
	/// <p> HINT: components belonging to this context 
	/// represent different parts of the config 
	/// infrastructure. Some contexts are recognized as
	/// "system" objects and will be protected from misuse.
	/// You can add settings to an existing component or context, or create
	/// a whole new component.
	/// 
	/// <p> <B>OKContext objects may only be created in the context of an OKConfig,
	/// and are created by the OKConfig constructor. </B> 
	/// *
	/// 
	/// </summary>
	public interface IOKContext
	{
		// OKContext methods
		// Identity
		/// <summary> Returns the name for this context.</summary>
		System.String getName();
		
		/// <summary> Sets the name for this context.</summary>
		void  setName(System.String sNameURN);
		
		// Parent
		/// <summary> @set the owning config object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of contexts and settings.
		/// </summary>
		void  setConfig(IOKConfig cOwner);
		
		/// <summary> @get the owning config object.
		/// @design_note  this method is needed by the implementation to ensure
		/// the proper scope of contexts and settings.
		/// </summary>
		IOKConfig getConfig();
		
		// ** unique methods of Context (security) **
		// Forget managing subscribers...right now I only care about the list
		// of Components that my Context owns.
		/// <summary> subscribe a Component to this Context. Once a Component is subscribed
		/// to a Context, then it is "part of" that Context. Permission to subscribe
		/// Components is handled differently depending on what is being subscribed.
		/// For application developers, a limited set of Components can be subscribed
		/// by a Context to which they have permission to create. Some Components may
		/// be marked "protected" and automatically deny subscription. Other Components
		/// may be marked "private" which preclude any but the owner of the Context from
		/// subscribing the Component. Still others may permit dynamic subscription 
		/// if you can get your hands on a token that lets you subscribe the Component,
		/// any any Context can subscribe the Component.
		/// </summary>
		void  subscribe(IOKComponent cSubscription);
		
		/// <summary> unsubscribe a Component from this Context. See the above
		/// discussion of subscribe about permission to subscribe a Component.
		/// </summary>
		void  unsubscribe(IOKComponent cSubscription);
		
		/// <summary> unsubscribe all Component Subscriptions from this Context. This has
		/// the effect of killing the whole Context. The OKComponents that are subscribed
		/// to this Context will remain, but will no longer be managed by this
		/// context.
		/// </summary>
		void  unsubscribeAll();
		
		/// <summary> returns the array of Component Subscriptions for this Context.
		/// </summary>
		/// <returns> an array of OKComponent Subscriptions
		/// </returns>
		IOKComponent[] getSubscriptions();
		
        /// <summary>
        /// Obtain a subscription on a component that is identified by a given type URN. Our may not this context subscribe to the requested component.
        /// </summary>
        /// <param name="sComponentTypeURN">The type of component to which a subscription is requested.</param>
        /// <returns>A component with the given type, or <c>null</c> if there is no such component.</returns>

		IOKComponent getComponentByType(System.String sComponentTypeURN);
	}
}
