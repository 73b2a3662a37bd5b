using System;
using UnityEngine;

/// <summary>
/// Easy Save serializer for pets: class name, position and rotation, then the pet's own state.
/// Reading makes the pet from its prefab; it goes on the map only after its state is read, so it
/// starts living as a pet placed on the farm does.
/// </summary>
public class ES2UserType_Pet : ES2Type
{
	public ES2UserType_Pet() : base(typeof(Pet))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Pet pet = (Pet)data;
		writer.Write(pet.GetType().Name);
		writer.Write(pet.transform.position);
		writer.Write(pet.transform.rotation);
		pet.WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		string typeName = reader.Read<string>();
		Pet pet = ObjectPool.GetObject(Prefabs.GetAnimalName(typeName)).GetComponent<Pet>();
		pet.transform.position = reader.Read<Vector3>();
		pet.transform.rotation = reader.Read<Quaternion>();
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		pet.ReadState(GameSerializer.instance.backwardCompatibleReader);
		pet.transform.SetParent(GameController.map.transform, true);
		return pet;
	}
}
