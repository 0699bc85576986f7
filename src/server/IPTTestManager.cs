/*
 * Runs tests in three steps: Setup with a suite, Test for each check, and Teardown.
 */
using System;
using com.dalrilia.openfoundation.util;

namespace com.dalrilia.server
{
	public interface IPTTestManager : IPTUnknown
	{
		void Setup(Object varTestSuite, Object varArguments);
		Object Test(Object varTestToPerform, Object varArguments);
		void Teardown(Object varArguments);
	}
}
