/*
 * Immovable building without a panel that always reports itself as locked.
 */
using System;
using UnityEngine;

public class Mine : Building, UnlockableFeature
{
	public override Type GetPanelType ()
	{
		return null;
	}

	public override bool IsMovable ()
	{
		return false;
	}

	public override bool IsUnlocked ()
	{
		return false;
	}
}
