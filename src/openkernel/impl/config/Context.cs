/*
 * Represents a named configuration context whose subscriptions are stored on the components rather
 * than on the context. subscribe and unsubscribe call the component's addSubscriber and
 * removeSubscriber, and getSubscriptions rebuilds the list on each call by asking the owning
 * Config for all components and matching subscriber names against this context's name. Because
 * matching is by name, renaming goes through setName, which re-keys the context in the Config and
 * then detaches and reattaches its subscriptions. The methods that read or change subscriptions
 * lock the Context, and getSubscriptions also calls the Config's queryComponents, which in Config
 * takes that object's lock.
 */
using System;

using com.dalrilia.openfoundation.util;
using com.dalrilia.openkernel.config;
using com.dalrilia.openkernel.exceptions;
using com.dalrilia.openkernel.log;

namespace com.dalrilia.openkernel.impl.config{
	public class Context:MappedConfigElement,IOKContext,IOKMappedPersistence{
		
		//Constants for Contextor.
		//Constants for error logging
		private class CONTEXT
		{
			
			internal const System.String MSG_LOG_ERR_NULL_SUBSCRIBER_SET = "Cannot set null subscription for Context {0}.";
			internal const System.String MSG_NULL_VALUE_SET = "Cannot set null subscription for Context ";
			
			internal const System.String MSG_LOG_ERR_NULL_SUBSCRIBER_REMOVE = "Cannot remove null subscription for Context {0}.";
			internal const System.String MSG_NULL_VALUE_REMOVE = "Cannot remove null subscription for Context ";
			
			internal const System.String MSG_UNFOUND_TYPE = "Cannot find Component of type ";
			
			internal const System.String MSG_LOG_SUBSCRIBE = "Context {0} subscribed to component {1}.";
			internal const System.String MSG_LOG_UNSUBSCRIBE = "Context {0} unsubscribed from component {1}.";
			
			internal const System.String MSG_LOG_BULK_UNSUBSCRIBE = "Executing bulk unsubscribe for Context {0}.";
			internal const System.String MSG_LOG_GET_SUBSCRIPTIONS = "Retrieving subscriptions for Context {0}.";
		}
		
		//Start of Class Context
		public Context(ConfigLogger logger):base(logger)
		{
		}
		
		/// <summary>
		/// The link is stored only on the component through addSubscriber. A null component is
		/// logged and rejected before anything changes.
		/// </summary>
		public virtual void  subscribe(IOKComponent cSubscription)
		{
			//Null Check
			if (null == cSubscription)
			{
				getLogger().Error(CONTEXT.MSG_LOG_ERR_NULL_SUBSCRIBER_SET, m_sName);
				throw new OKConfigNullValueException(CONTEXT.MSG_NULL_VALUE_SET + m_sName);
			}
			
			cSubscription.addSubscriber(this);
			
			getLogger().Debug(CONTEXT.MSG_LOG_SUBSCRIBE, m_sName, cSubscription.getName());
		}
		
		public virtual void  unsubscribe(IOKComponent cSubscription)
		{
			//Null Check
			if (null == cSubscription)
			{
				getLogger().Error(CONTEXT.MSG_LOG_ERR_NULL_SUBSCRIBER_REMOVE, m_sName);
				throw new OKConfigNullValueException(CONTEXT.MSG_NULL_VALUE_REMOVE + m_sName);
			}
			
			cSubscription.removeSubscriber(this);
			
			getLogger().Debug(CONTEXT.MSG_LOG_UNSUBSCRIBE, m_sName, cSubscription.getName());
		}
		
		/// <summary>
		/// Works from the snapshot array returned by getSubscriptions, so removing subscribers
		/// during the loop does not change the array being walked.
		/// </summary>
		public virtual void  unsubscribeAll()
		{
            lock (this)
            {
                getLogger().Debug(CONTEXT.MSG_LOG_BULK_UNSUBSCRIBE, m_sName);
                IOKComponent[] subs = getSubscriptions();
                for (int i = 0; i < subs.Length; i++)
                {
                    subs[i].removeSubscriber(this);
                }
            }
		}
		
		public virtual IOKComponent[] getSubscriptions()
		{
            lock (this)
            {
                getLogger().Debug(CONTEXT.MSG_LOG_GET_SUBSCRIPTIONS, m_sName);
                // Keyed by component name, so a component that lists this Context more than once
                // still appears only once in the result.
                XPHashtable allSubs = new XPHashtable(); //used as Vector
                // Every component's subscriber list is scanned on each call, so the cost grows
                // with the number of components times their subscribers.
                IOKComponent[] all = m_config.queryComponents();
                for (int i = 0; i < all.Length; i++)
                {
                    IOKComponent curSub = all[i];
                    IOKContext[] contexts = curSub.getSubscribers();
                    for (int j = 0; j < contexts.Length; j++)
                    {
                        System.String ssName = contexts[j].getName();
                        // While the Context is still unnamed, as during its first setName in
                        // createContext, nothing matches and the result is empty.
                        if (null != getName())
                        {
                            if (0 == ssName.CompareTo(getName()))
                            {
                                allSubs.PutElement(curSub.getName(), curSub);
                            }
                        }
                    }
                }
                IOKComponent[] allArr = new IOKComponent[allSubs.GetSize()];
                Object[] allObjArr = allSubs.GetArray(XPHashtable.ONLY_VALUES);
                for (int i = 0; i < allArr.Length; i++)
                {
                    allArr[i] = (IOKComponent)allObjArr[i];
                }
                return allArr;
            }
		}
		
		/// <summary>
		/// Renaming moves the Context to its new key, then detaches all subscriptions, renames the
		/// Context and attaches again. Matching is by name, so without this the subscriptions would be
		/// lost under the new name.
		/// </summary>
		public override void  setName(System.String sNameURN)
		{
            lock (this)
            {
                System.String sOld = m_sName;
                // Skipped on the first naming, when sOld is null, and for a Context with no
                // Config, since there is no stored key to move. It comes first, so a name the
                // Config refuses leaves the Context with its old name and subscriptions.
                if (m_config != null && null != sOld)
                {
                    m_config.reindexContext(sOld, sNameURN);
                }
                // Subscriptions are read before the rename, while the components still match the
                // old name; reattaching them afterwards with addSubscriber ties them to the new
                // name.
                IOKComponent[] s = (m_config != null) ? getSubscriptions() : new IOKComponent[0];
                if (m_config != null)
                {
                    unsubscribeAll();
                }
                base.setName(sNameURN);
                for (int i = 0; i < s.Length; i++)
                {
                    s[i].addSubscriber(this);
                }
            }
		}
		
		/// <summary>
		/// Returns the first subscription whose type equals the URN exactly. When several have that
		/// type, which one is returned depends on the order that getSubscriptions produces.
		/// </summary>
		public virtual IOKComponent getComponentByType(System.String sComponentTypeURN)
		{
            lock (this)
            {
                IOKComponent ret = null;
                bool found = false;
                IOKComponent[] arr = getSubscriptions();
                for (int i = 0; i < arr.Length && !found; i++)
                {
                    System.String type = arr[i].getType();
                    if (0 == type.CompareTo(sComponentTypeURN))
                    {
                        found = true;
                        ret = arr[i];
                    }
                }
                if (!found)
                {
                    // No match is an error rather than a null result.
                    throw new OKConfigItemNotFoundException(CONTEXT.MSG_UNFOUND_TYPE + sComponentTypeURN);
                }
                return ret;
            }
		}

		public virtual bool  isContext()
		{
			return true;
		}
	}
}
