/// <summary>
/// Easy Save serializer for WeatherController. There is one weather controller, on the game
/// controller, so reading applies the saved state to it.
/// </summary>
public class ES2UserType_WeatherController : ES2Type
{
	public ES2UserType_WeatherController() : base(typeof(WeatherController))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		((WeatherController)data).WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		WeatherController obj = GameController.weatherController;
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		obj.ReadState(GameSerializer.instance.backwardCompatibleReader);
		return obj;
	}
}
