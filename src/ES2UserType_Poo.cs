using UnityEngine;

/// <summary>
/// Easy Save serializer for Poo: its position. Reading drops a new one there from the pool.
/// </summary>
public class ES2UserType_Poo : ES2Type
{
	public ES2UserType_Poo() : base(typeof(Poo))
	{
	}

	public override void Write(object data, ES2Writer writer)
	{
		writer.Write(((Poo)data).transform.position);
	}

	public override object Read(ES2Reader reader)
	{
		Vector3 position = reader.Read<Vector3>();
		Poo poo = ObjectPool.GetObject(Prefabs.POO).GetComponent<Poo>();
		poo.transform.position = position;
		return poo;
	}
}
