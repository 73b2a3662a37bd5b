/*
 * Fence pieces choose one of four meshes by whether a neighbor exists on the left and at the
 * bottom, then resize colliders and move pooled shadows to match. GetVariant picks the index and
 * ApplyVariant swaps the mesh, colliders and shadows. The constants index both _variants and the
 * Shadow0 to Shadow3 child containers.
 */
using UnityEngine;
using System;
using Pathfinding;
using UnityEngine.Events;
using UnityEngine.EventSystems;

public abstract class FenceDecoration : BasePathDecoration {

	private static readonly int COLUMN = 0;
	private static readonly int CORNER = 1;
	private static readonly int VERTICAL_DOWN = 2;
	private static readonly int HORIZONTAL_LEFT = 3;
	#pragma warning disable 0649
	/// <summary>
	/// Thickness of each collider strip on a corner piece.
	/// </summary>
	[SerializeField] private float _pathWidth = 0.1f;
	#pragma warning restore 0649
	private Transform[] _shadowContainers = new Transform[4];

	protected FenceDecoration() {
	}

	protected override void Awake() {
		base.Awake();
		for(int i = 0; i < _shadowContainers.Length; i++) {
			_shadowContainers[i] = this.transform.Find("Shadow" + i);
		}
	}

	protected override int GetVariant() {
		if(left == null) {
			if(bottom == null) {
				return COLUMN;
			}
			else {
				return VERTICAL_DOWN;
			}
		}
		else {
			if(bottom == null) {
				return HORIZONTAL_LEFT;
			}
			else {
				return CORNER;
			}
		}
	}

	protected override void ApplyVariant(int variant) {
		Mesh mesh = _variants[variant];
		_meshFilter.mesh = mesh;
		var bounds = mesh.bounds;
		var center = bounds.center;
		var size = bounds.size;
		if(variant == CORNER) {
			// A corner gets two strips along its min-z and min-x edges; with mesh depth 1 centered
			// at 0 and width 0.1, the first sits at z = -0.45.
			_colliders[0].center = new Vector3(center.x, center.y, center.z - bounds.size.z / 2f + _pathWidth / 2f);
			_colliders[0].size = new Vector3(size.x, size.y, _pathWidth);
			_colliders[1].center = new Vector3(center.x - bounds.size.x / 2f + _pathWidth / 2f, center.y, center.z);
			_colliders[1].size = new Vector3(_pathWidth, size.y, size.z);
			_colliders[1].enabled = true;
		}
		else {
			_colliders[0].center = center;
			_colliders[0].size = size;
			_colliders[1].enabled = false;
		}

		// Old shadows are removed before new ones are added because CORNER shares containers with
		// VERTICAL_DOWN and HORIZONTAL_LEFT, and AddShadow skips any container that already holds
		// a child.
		DisableShadowForVariant(_currentVariant);
		EnableShadowForVariant(variant);
		_currentVariant = variant;
	}

	private void EnableShadowForVariant(int variant) {
		if(variant == CORNER) {
			AddShadow(VERTICAL_DOWN);
			AddShadow(HORIZONTAL_LEFT);
		}
		else {
			AddShadow(variant);
		}
	}

	private void DisableShadowForVariant(int variant) {
		if(variant == CORNER) {
			RemoveShadow(VERTICAL_DOWN);
			RemoveShadow(HORIZONTAL_LEFT);
		}
		else {
			RemoveShadow(variant);
		}
	}

	private void AddShadow(int variant) {
		// Column shadows are added only when isSingle is true.
		if(variant == COLUMN && !isSingle) {
			return;
		}
		if(_shadowContainers[variant] != null && _shadowContainers[variant].childCount == 0) {
			GameObject go = ObjectPool.GetObject<GameObject>(Prefabs.SHADOW_SQUARE_FLAT_SMALL);
			go.transform.SetParent(_shadowContainers[variant], false);
			go.transform.localPosition = new Vector3(0, 0.02f, 0);
		}
	}

	private void RemoveShadow(int variant) {
		if(_shadowContainers[variant] != null && _shadowContainers[variant].childCount > 0) {
			ObjectPool.Dispose(_shadowContainers[variant].GetChild(0).gameObject);
		}
	}

	protected override bool MatchesType(UnityEngine.Object other) {
		// Any fence type joins any other except AreaForSaleFence.
		return other is FenceDecoration && !(other is AreaForSaleFence);
	}

	protected override void UpdateNavigationGraph(Bounds bounds) {
		// Expand adds the size to itself, doubling each dimension around the same center, so a 1
		// by 1 box becomes 2 by 2.
		bounds.Expand(bounds.size);
		Map.UpdateMapGraph(new GraphUpdateObject(bounds));
	}
}
