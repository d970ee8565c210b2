// Stand-in for the AOT compiler's MonoPInvokeCallbackAttribute, which marks a static method that
// native code calls back, with the delegate type it is called as.
using System;

namespace AOT
{
	[AttributeUsage(AttributeTargets.Method)]
	public class MonoPInvokeCallbackAttribute : Attribute
	{
		public Type DelegateType { get; private set; }

		public MonoPInvokeCallbackAttribute(Type type)
		{
			DelegateType = type;
		}
	}
}
