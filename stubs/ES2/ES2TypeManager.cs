// Stand-in for Easy Save 2 (ES2): registry of serializers for types the writer/reader do not know natively.
using System;
using System.Collections.Generic;

public static class ES2TypeManager
{
	public static Dictionary<Type, ES2Type> types = new Dictionary<Type, ES2Type>();

	// The exact type first, then its base classes (a Barn saved through the Building serializer).
	public static ES2Type GetES2Type(Type t)
	{
		ES2Type es2Type;
		for (Type cur = t; cur != null; cur = cur.BaseType)
			if (types.TryGetValue(cur, out es2Type))
				return es2Type;
		return null;
	}
}
