/// <summary>
/// Easy Save serializer for a game type kept through its own state: a presence flag, then the
/// object's WriteState/ReadState.
/// </summary>
public abstract class ES2StateType<T> : ES2Type where T : class, SerializableObject
{
	protected ES2StateType() : base(typeof(T))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		T obj = (T)data;
		writer.Write(obj != null);
		if (obj != null)
		{
			obj.WriteState(writer);
		}
	}

	public override object Read(ES2Reader reader)
	{
		if (!reader.Read<bool>())
		{
			return null;
		}
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		return Create(GameSerializer.instance.backwardCompatibleReader);
	}

	/// <summary>
	/// Makes the object the way the game makes it, with its state read.
	/// </summary>
	protected abstract T Create(StateReader state);
}
