using System;
using System.Linq;
using UnityEngine;

/// <summary>
/// Easy Save serializer for buildings of every kind: class name, whether it is one of the scene's
/// initial buildings, position and rotation, then the building's own state. An initial building is
/// read into the scene's building of that class; any other is made from its prefab and put on the
/// map.
/// </summary>
public class ES2UserType_Building : ES2Type
{
	public ES2UserType_Building() : base(typeof(Building))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		Building building = (Building)data;
		writer.Write(building.GetType().Name);
		writer.Write(building.isInitial);
		writer.Write(building.transform.position);
		writer.Write(building.transform.rotation);
		building.WriteState(writer);
	}

	public override object Read(ES2Reader reader)
	{
		Type type = Type.GetType(reader.Read<string>());
		bool isInitial = reader.Read<bool>();
		Vector3 position = reader.Read<Vector3>();
		Quaternion rotation = reader.Read<Quaternion>();

		Building building = null;
		if (isInitial)
		{
			building = GameController.buildings.FirstOrDefault(b => b.GetType() == type && b.isInitial && !b.stateRead);
		}
		if (building == null)
		{
			building = ObjectPool.GetObject(Prefabs.GetBuildingName(type)).GetComponent<Building>();
		}
		building.transform.position = position;
		building.transform.rotation = rotation;
		// ReadState takes a StateReader; GameSerializer keeps the one wrapping this reader. Reading
		// also registers the building in GameController.buildings.
		building.ReadState(GameSerializer.instance.backwardCompatibleReader);
		if (building.transform.parent == null)
		{
			building.transform.SetParent(GameController.map.transform, true);
		}
		return building;
	}
}
