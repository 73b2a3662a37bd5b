/// <summary>
/// Object whose state is part of the saved game: WriteState and ReadState must handle the same
/// values in the same order.
/// </summary>
public interface SerializableObject
{
    void WriteState(ES2Writer writer);
    void ReadState(StateReader reader);
}
