/*
 * Puts a gift box over a building, and opening it plays a short sequence. Attach places the box
 * and keeps it hidden, and Show sizes it to the building and reveals it. The first valid click
 * disables the collider and flies four birds from above the screen to the box's anchor points.
 * When the last bird arrives, MoveTopBox bounces the box, notifies the building, spawns dust and
 * flies the box away. When that flight ends, Dispose returns the birds and the box to the pool.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class BuildingGiftBox : ClickableComponent
{
	Transform _model;
	Transform _shadow;

	Transform _ribbon;
	GameObject _top;
	bool _clicked;

	Building _building;

	Animator _animator;
	Collider _collider;

	/// <summary>
	/// Filled in Awake from the children of BuildingBoxTop/To. OnClick indexes this array with the
	/// same index as GenerateStartPoints' four points, so both lengths must stay equal.
	/// </summary>
	Transform[] _anchorPoints = new Transform[4];

	List<Animator> _birds = new List<Animator>();

	protected override void Awake()
	{
		base.Awake();

		_model = transform.GetChild(0);
		_shadow = _model.Find("Shadow");
		_ribbon = _model.Find("Ribbon");

		_top = _model.Find("BuildingBoxTop").gameObject;
		Transform anchorPoints = _model.Find("BuildingBoxTop/To");

		for (int i = 0; i < _anchorPoints.Length; i++)
			_anchorPoints[i] = anchorPoints.GetChild(i);

		_animator = GetComponentInChildren<Animator>();
		_collider = GetComponentInChildren<Collider>();

		// The shadow prefab arrives asynchronously and is parented with local values kept, so it
		// sits at the Shadow node's origin.
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.SHADOW_SQUARE, o =>
		{
			o.transform.SetParent(_shadow, false);
		});
	}

	public override bool OnClick(PointerEventData eventData)
	{
		// While the building is still locked and was not placed before unlocking, the click is
		// handed to the building and the box stays shut.
		if (!_building.IsUnlocked() && !_building.WasPlacedBeforeUnlock())
			return _building.OnClick(eventData);

		if (!_clicked)
		{
			_clicked = true;

			_animator.SetBool("Clicked", true);
			_animator.Play("Focus");

			// With the collider off, no further clicks reach the box until Attach turns it on
			// again.
			_collider.enabled = false;

			Vector3[] startPoints = GenerateStartPoints();

			for (int i = 0; i < startPoints.Length; i++)
				SpawnBird(i, startPoints[i], _anchorPoints[i].position);
		}

		return true;
	}

	Vector3[] GenerateStartPoints()
	{
		Vector3 pos = Camera.main.WorldToScreenPoint(transform.position);
		// Projects the box to screen space, moves that point to the top screen edge at the same
		// depth, and maps it back to world space. The start points below are offsets from that
		// spot above the box.
		Vector3 startOffset = Camera.main.ScreenToWorldPoint(new Vector3(pos.x, Screen.height, pos.z));

		return new Vector3[]
		{
			new Vector3(startOffset.x + 3, startOffset.y + 1, startOffset.z - 3f),
			new Vector3(startOffset.x + 6f, startOffset.y + 1, startOffset.z - 6f),
			new Vector3(startOffset.x - 1f, startOffset.y + 3, startOffset.z - 1f),
			new Vector3(startOffset.x - 4f, startOffset.y + 7f, startOffset.z - 4f)
		};
	}

	void SpawnBird(int index, Vector3 start, Vector3 destination)
	{
		ObjectPool.GetObjectAsync<GameObject>(Prefabs.ANIMAL_BUILDING_BIRD, bird =>
		{
			bird.transform.position = start;
			bird.transform.SetParent(_model);
			bird.transform.Find("BirdWrapper/bird").transform.localPosition = Vector3.zero;

			Animator animator = bird.GetComponentInChildren<Animator>();
			_birds.Add(animator);

			animator.SetBool("IsMoving", true);

			TransformInterpolator interpolator = new TransformInterpolator(bird.transform, new DecelerateInterpolator(1.5f), 1.5f);
			interpolator.Transform(destination, 0);

			// Only the bird with the last index opens the box when its flight ends. The other
			// birds just land.
			if (index == _anchorPoints.Length - 1)
			{
				interpolator.onTransformationEnd = () =>
				{
					MoveTopBox();
				};
			}
		});
	}

	void MoveTopBox()
	{
		_animator.Play("GiftBoxBouncing");

		Vector3 newGiftBoxPos = transform.position;
		newGiftBoxPos.y += 0.5f;

		// Runs after a 1.05 delay, letting the bouncing animation play first. The box is lifted
		// 0.5 units, loses its shadow and flies off by (-5, +30, +20) while turning 45 degrees
		// around Y.
		Invoke(() =>
		{
			_building.OnGiftBoxOpen();

			ObjectPool.GetObjectAsync<GameObject>(Prefabs.DROP_DUST, o =>
			{
				ParticleSystem ps = o.GetComponent<ParticleSystem>();
				ps.transform.position = transform.position;
				// The dust scale is half the box's X scale but never below 1. For example, a box
				// scale of 3.2 gives 1.6, and 1.2 gives 1.
				ps.transform.localScale = Vector3.one * Mathf.Max(1f, transform.localScale.x / 2f);
				ps.Play();
				ObjectPool.Dispose(o, 3f);
			});

			transform.position = newGiftBoxPos;
			_shadow.gameObject.SetActive(false);
			TransformInterpolator interpolator = new TransformInterpolator(transform, new AccelerateInterpolator(2f), 3f);

			Vector3 newBoxPos = transform.position;
			float rotation = UnityEngine.Random.Range(-20, 20);
			newBoxPos.x += -5;
			newBoxPos.z += 20;
			newBoxPos.y += 30;

			Quaternion newRotation = transform.rotation;

			newRotation *= Quaternion.Euler(0, 45, 0);

			interpolator.Transform(newBoxPos, newRotation, transform.localScale, 0);
			// The end of the fly-away flight disposes the birds and the box.
			interpolator.onTransformationEnd = Dispose;
		}, 1.05f);

		Invoke(() =>
		{
			SoundManager.instance.Play("giftboxPop", _building.gameObject);
		}, 0.1f);
	}
		
	public void Attach(Building building)
	{
		_building = building;
		interactable = building.interactable;
		Bounds bounds = building.GetBounds();
		// Y is set to 0, so the box stands on the ground under the building's centre.
		transform.position = new Vector3(bounds.center.x, 0, bounds.center.z);
		_shadow.gameObject.SetActive(true);
		// The box stays hidden until Show. The collider is enabled again because a pooled box may
		// come back with it still off from an earlier click.
		gameObject.SetActive(false);

		_collider.enabled = true;
	}

	public void Show()
	{
		Bounds bounds = _building.GetBounds();
		Vector3 dimensions = _building.GetDimensionInSectors();
		// The box covers the building's sector footprint plus a 0.2 margin. A 2×3 sector building
		// one sector tall gives a scale of (2.2, 1.2, 3.2).
		transform.localScale = new Vector3(dimensions.x + 0.2f, bounds.size.y / Map.SECTOR_SIZE + 0.2f, dimensions.z + 0.2f);
		// Scales the ribbon's Y by the box's X/Y ratio. With the scale above that is 2.2/1.2 ≈
		// 1.83.
		_ribbon.localScale = new Vector3(1, transform.localScale.x / transform.localScale.y, 1);
		gameObject.SetActive(true);
		_animator.Play("GiftBoxShow");
	}
		
	public void Dispose()
	{
		foreach (Animator i in _birds)
		{
			// Disposes the parent of each bird's animator.
			ObjectPool.Dispose(i.transform.parent.gameObject, 0);
		}
		_birds.Clear();

		_clicked = false;
		_animator.SetBool("Clicked", false);
		_building = null;
		ObjectPool.Dispose(gameObject);
	}
}
