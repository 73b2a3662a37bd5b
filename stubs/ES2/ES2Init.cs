// Stand-in for Easy Save 2 (ES2): one-time setup before user types are registered.
using System;
using System.Collections.Generic;

public static class ES2Init
{
	public static void Init()
	{
		if (ES2TypeManager.types == null)
			ES2TypeManager.types = new Dictionary<Type, ES2Type>();
	}
}
