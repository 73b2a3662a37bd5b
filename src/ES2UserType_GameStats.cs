/// <summary>
/// Easy Save serializer for GameStats. There is one GameStats, the game controller's, so reading
/// applies the saved state to it.
/// </summary>
public class ES2UserType_GameStats : ES2Type
{
	public ES2UserType_GameStats() : base(typeof(GameStats))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		((GameStats)data).WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		GameStats obj = GameController.stats;
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		obj.ReadState(GameSerializer.instance.backwardCompatibleReader);
		return obj;
	}
}
