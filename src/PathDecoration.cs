/*
 * Path tiles choose one of eleven meshes by which of their four neighbors exist. GetVariant picks
 * the index, and ApplyVariant sets the mesh and collider and turns the mesh by 0, 90, -90 or 180
 * degrees. OnVariantApplied then stretches the shadow to suit the variant.
 */
using System;
using UnityEngine;

public abstract class PathDecoration : BasePathDecoration {

	private const int VERTICAL = 0;
	private const int HORIZONTAL = 1;
	private const int TOP_LEFT = 2;
	private const int TOP_RIGHT = 3;
	private const int BOTTOM_RIGHT = 4;
	private const int BOTTOM_LEFT = 5;
	private const int VERTICAL_LEFT = 6;
	private const int VERTICAL_RIGHT = 7;
	private const int HORIZONTAL_TOP = 8;
	private const int HORIZONTAL_BOTTOM = 9;
	private const int CROSSING = 10;
	private Transform _shadow;

	protected PathDecoration() {}

	protected override void Awake() {
		base.Awake();
		_shadow = this.transform.Find("Shadow");
	}

	protected override string GetShadowPrefab() {
		return Prefabs.SHADOW_SQUARE_FLAT_SMALL;
	}

	/// <summary>
	/// With neither a left nor a right neighbor the tile is VERTICAL whatever lies above or below;
	/// all four neighbors fall through to CROSSING, and left, top and bottom without right give
	/// VERTICAL_LEFT.
	/// </summary>
	protected override int GetVariant() {
		if(left == null) {
			if(right == null) {
				return VERTICAL;
			}
			else {
				if(top == null && bottom == null) {
					return HORIZONTAL;
				}
				if(bottom == null) {
					return BOTTOM_LEFT;
				}
				if(top == null) {
					return TOP_LEFT;
				}
				return VERTICAL_RIGHT;
			}
		}
		else {
			if(top == null) {
				if(bottom == null) {
					return HORIZONTAL;
				}
				else {
					if(right == null) {
						return TOP_RIGHT;
					}
					return HORIZONTAL_BOTTOM;
				}
			}
			else {
				if(bottom == null) {
					if(right == null) {
						return BOTTOM_RIGHT;
					}
					return HORIZONTAL_TOP;
				}
				else {
					if(right == null) {
						return VERTICAL_LEFT;
					}
				}
			}
		}

		return CROSSING;
	}

	protected override void ApplyVariant(int variant) {
		Mesh mesh = _variants[variant];
		_meshFilter.mesh = mesh;
		var bounds = mesh.bounds;
		_colliders[0].center = bounds.center;
		_colliders[0].size = bounds.size;
		_currentVariant = variant;

		switch(variant) {
			case HORIZONTAL:
			case BOTTOM_RIGHT:
			case HORIZONTAL_TOP:
				_meshFilter.transform.localRotation = Quaternion.Euler(0, 90, 0);
				break;

			case TOP_LEFT:
			case HORIZONTAL_BOTTOM:
				_meshFilter.transform.localRotation = Quaternion.Euler(0, -90, 0);
				break;

			case BOTTOM_LEFT:
			case VERTICAL_RIGHT:
				_meshFilter.transform.localRotation = Quaternion.Euler(0, 180, 0);
				break;

			default:
				_meshFilter.transform.localRotation = Quaternion.identity;
				break;
		}
		OnVariantApplied(variant);
	}

	private void OnVariantApplied(int variant) {
		if(_shadow != null) {
			// Even variants get a 2.5 by 3 shadow and odd ones 3 by 2.5, so HORIZONTAL (1) uses 3,
			// 1, 2.5.
			if(variant % 2 == 0) {
				_shadow.transform.localScale = new Vector3(2.5f, 1f, 3f);
			}
			else {
				_shadow.transform.localScale = new Vector3(3f, 1f, 2.5f);
			}
		}
	}

	protected override bool MatchesType(UnityEngine.Object other) {
		// Only other PathDecoration tiles count as neighbors.
		return other is PathDecoration;
	}
}
