// Stand-in for Easy Save 2 (ES2): base of the per-type serializers (the game's ES2UserType_* classes).
using System;

public abstract class ES2Type
{
	public Type type;

	protected ES2Type(Type type)
	{
		this.type = type;
	}

	public abstract void Write(object data, ES2Writer writer);

	public abstract object Read(ES2Reader reader);
}
