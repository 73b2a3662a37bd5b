/*
 * Joins path decoration pieces that sit one segment apart on the map into a four-way neighbour
 * graph and picks each piece's mesh variant from its links. When a piece is placed, moved, loaded
 * or fails a drop, OnTargetPositionChanged first unlinks it from its old neighbours and then links
 * it to matching pieces around the new sector. The links are always set on both sides: slot i on
 * one piece pairs with slot (i + 2) % 4 on the other. After any change in links, the variant is
 * recomputed on every piece involved through the abstract GetVariant and ApplyVariant.
 */
using UnityEngine;

public abstract class BasePathDecoration : PathFence
{
	protected static readonly float SEGMENT_LENGTH = 1.5f;

	[SerializeField]
	protected Mesh[] _variants;
	[SerializeField]
	protected MeshFilter _meshFilter;

	protected BoxCollider[] _colliders;

	private int _sectorX;
	private int _sectorY;
	/// <summary>
	/// Neighbour slots in the order left, top, right, bottom, which match the rows of the neighbors
	/// table in AppendNodes.
	/// </summary>
	private BasePathDecoration[] _children = new BasePathDecoration[4];

	protected int _currentVariant;

	public BasePathDecoration left
	{
		get { return _children[0]; }
	}

	public BasePathDecoration top
	{
		get { return _children[1]; }
	}

	public BasePathDecoration right
	{
		get { return _children[2]; }
	}

	public BasePathDecoration bottom
	{
		get { return _children[3]; }
	}

	/// <summary>
	/// True when no slot holds a neighbour, for example right after BreakConnection or when nothing
	/// matching is one segment away.
	/// </summary>
	public bool isSingle
	{
		get { return left == null && top == null && right == null && bottom == null; }
	}

	protected abstract int GetVariant();
	protected abstract void ApplyVariant(int variant);
	protected abstract bool MatchesType(Object other);

	protected override void Awake()
	{
		if (_meshFilter == null)
		{
			_meshFilter = GetComponentInChildren<MeshFilter>();
		}

		if (_colliders == null)
		{
			_colliders = GetComponentsInChildren<BoxCollider>();
		}
		
		PrefabLightmapData prefabLightmapData = GetComponent<PrefabLightmapData>();
		// With lightmap data enabled, the UV2 of every variant mesh is offset by every renderer
		// entry, so whichever variant is applied later already fits the baked lightmap. The
		// renderer then gets the shared vertex-light palette material.
		if (prefabLightmapData != null && prefabLightmapData.enabled)
		{
			bool offsetted = false;
			for (int i = 0; i < prefabLightmapData.rendererInfo.Length; i++)
			{
				for (int j = 0; j < _variants.Length; j++)
				{
					offsetted 
						|= PrefabLightmapData
						.OffsetUV2(_variants[j], 
							prefabLightmapData
							.rendererInfo[i].lightmapScaleOffset, 
							prefabLightmapData.rendererInfo[i].verifier);
				}
			}

			_meshFilter.GetComponent<MeshRenderer>().material =
				DynamicResources.instance.vertLightPalette;
		}

		base.Awake();
	}

	public override void SetCollidersEnabled(bool enabled)
	{
		Utils.ForEach(_colliders, c => c.enabled = enabled);
	}

	protected override void OnGameLoaded()
	{
		base.OnGameLoaded();

		// Inactive pieces are not linked; active ones rebuild their links one frame later, through
		// Apply.
		if (gameObject.activeSelf)
		{
			RunNextFrame(Apply);
		}
	}

	public void Apply()
	{
		OnTargetPositionChanged(transform.position, true);
	}
	
	protected override void OnTargetPositionChanged(Vector3 position, bool canDrop)
	{
		// Old links are cut before the new ones are made, so the neighbours at the previous spot
		// also recompute their variants.
		BreakConnection(this);
		if (canDrop)
		{
			AppendNodes(position);
			ChangeVariant(GetVariant());
			foreach (BasePathDecoration node in _children)
			{
				if (node != null)
				{
					node.ChangeVariant(node.GetVariant());
				}
			}
		}
	}
	
	protected override void OnDropFailed(DraggableComponent.DropResult result)
	{
		base.OnDropFailed(result);
		OnTargetPositionChanged(transform.position, true);
	}

	/// <summary>
	/// Reports a cube one sector wide centred on the piece, not the collider bounds; GetRealBounds
	/// gives the collider bounds instead.
	/// </summary>
	public override Bounds GetBounds()
	{
		return new Bounds(transform.position, Vector3.one * Map.SECTOR_SIZE);
	}
	
	public virtual Bounds GetRealBounds()
	{
		// default collider bounds
		return base.GetBounds();
	}
	
	public override bool CanRotate()
	{
		return false;
	}

	protected override Vector3 GetNewPosition(Vector3 hoverPosition)
	{
		// Once any neighbour is linked, the hoverPosition field is used with the current height
		// kept, so a connected piece stays level with its row.
		if (left || top || right || bottom)
		{
			// snap y
			Vector3 position = this.hoverPosition;
			position.y = transform.position.y;
			return position;
		}
		return base.GetNewPosition(hoverPosition);
	}

	private void BreakConnection(BasePathDecoration node)
	{
		if (node == null)
		{
			return;
		}

		BasePathDecoration[] children = node._children;
		for (int i = 0; i < children.Length; i++)
		{
			if (children[i] != null)
			{
				// Clears the back-link on the neighbour's opposite side (for example slot 1, top,
				// maps to slot 3, bottom) and then refreshes that neighbour's variant.
				children[i]._children[(i + 2) % 4] = null;
				children[i].ChangeVariant(children[i].GetVariant());
			}
		}
		// A fresh array drops every link of this node at once, after each neighbour was told in
		// the loop above.
		node._children = new BasePathDecoration[4];

		ChangeVariant(GetVariant());
	}

	private void AppendNodes(Vector3 position)
	{
		GameController.map.GetCoordinates(position, out _sectorX, out _sectorY);

		Map map = GameController.map;
		// The segment length is converted to whole sectors and the cast truncates. For a sector
		// size of 0.5 this gives 3. If the sector size were above 1.5 it would give 0, so every
		// lookup would hit this piece's own sector, which the other != this check skips.
		int sectorDistance = (int) (SEGMENT_LENGTH / Map.SECTOR_SIZE);
		int[,] neighbors = new int[,]
		{
			{_sectorX + sectorDistance, _sectorY}, //left
			{_sectorX, _sectorY - sectorDistance}, //top
			{_sectorX - sectorDistance, _sectorY}, //right
			{_sectorX, _sectorY + sectorDistance}, //bottom
		};

		int x;
		int y;

		System.Type t = GetType();
		for (int i = 0; i < neighbors.GetLength(0); i++)
		{
			x = neighbors[i, 0];
			y = neighbors[i, 1];
			Object other = map.GetObject(x, y);

			// Only objects of a matching type are linked, so the cast to BasePathDecoration rests
			// on MatchesType.
			if (other != null && other != this && MatchesType(other))
			{
				BasePathDecoration otherDecoration = (BasePathDecoration)other;

				_children[i] = otherDecoration;
				otherDecoration._children[(i + 2) % 4] = this;
			}
		}
	}
	
	private void ChangeVariant(int variant)
	{
		ApplyVariant(variant);
	}

	public override void Dispose()
	{
		BreakConnection(this);
		base.Dispose();
	}

	public override void WriteState(ES2Writer writer)
	{
		base.WriteState(writer);

		// The variant is stored as one byte, so it must be read back with Read<byte> in the same
		// spot in ReadState; values above 255 would wrap.
		writer.Write((byte)_currentVariant);
	}

	public override void ReadState(StateReader reader)
	{
		base.ReadState(reader);

		_currentVariant = reader.Read<byte>();
	}
}
