using UnityEngine;

/// <summary>
/// Easy Save serializer for the animals of an animal building: class name, position and rotation,
/// then the animal's own state. Reading makes the animal from its prefab; the building that reads
/// the list parents and places it.
/// </summary>
public class ES2UserType_Animal : ES2Type
{
	public ES2UserType_Animal() : base(typeof(Animal))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Animal animal = (Animal)data;
		writer.Write(animal.GetType().Name);
		writer.Write(animal.transform.position);
		writer.Write(animal.transform.rotation);
		animal.WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		string typeName = reader.Read<string>();
		Animal animal = ObjectPool.GetObject(Prefabs.GetAnimalName(typeName)).GetComponent<Animal>();
		animal.transform.position = reader.Read<Vector3>();
		animal.transform.rotation = reader.Read<Quaternion>();
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader. Its
		// listeners (the reading building) see the animal before its state is read.
		StateReader state = GameSerializer.instance.backwardCompatibleReader;
		state.OnBeforeStateRead(animal);
		animal.ReadState(state);
		return animal;
	}
}
