using System;
using UnityEngine;

/// <summary>
/// Easy Save serializer for decorations: class name, position and rotation, then the decoration's
/// own state. Reading makes it from its prefab and puts it on the map.
/// </summary>
public class ES2UserType_Decoration : ES2Type
{
	public ES2UserType_Decoration() : base(typeof(Decoration))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Decoration decoration = (Decoration)data;
		writer.Write(decoration.GetType().Name);
		writer.Write(decoration.transform.position);
		writer.Write(decoration.transform.rotation);
		decoration.WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		Type type = Type.GetType(reader.Read<string>());
		Decoration decoration = ObjectPool.GetObject(Prefabs.GetDecoration(type)).GetComponent<Decoration>();
		decoration.transform.position = reader.Read<Vector3>();
		// Decoration.ReadState works out its rotation step from this rotation.
		decoration.transform.rotation = reader.Read<Quaternion>();
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader.
		decoration.ReadState(GameSerializer.instance.backwardCompatibleReader);
		decoration.transform.SetParent(GameController.map.transform, true);
		return decoration;
	}
}
