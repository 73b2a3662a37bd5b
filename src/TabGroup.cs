/*
 * Shows the selected tab by moving its button under the active container and returning the
 * previous one to the inactive container. Awake falls back to children named Tabs and
 * InactiveTabs. If the group is empty, Awake registers the active tabs before the inactive ones,
 * and indices follow that order.
 */
using UnityEngine;

public class TabGroup : CheckableButtonGroup
{
	[SerializeField] private Transform _inactiveTabs;
	[SerializeField] private Transform _activeTabs;

	protected override void Awake()
	{
		base.Awake();

		if (_activeTabs == null)
			_activeTabs = transform.Find("Tabs");

		if (_inactiveTabs == null)
			_inactiveTabs = transform.Find("InactiveTabs");

		if (_group.Count == 0)
		{
			foreach (Transform tab in _activeTabs)
			{
				CheckableButton btn = tab.GetComponent<CheckableButton>();
				SetupChild(btn, _group.Count);
				_group.Add(btn);
			}

			foreach (Transform tab in _inactiveTabs)
			{
				CheckableButton btn = tab.GetComponent<CheckableButton>();
				SetupChild(btn, _group.Count);
				_group.Add(btn);
			}
		}
	}

	public override void SetCurrent(int index, bool appearanceOnly = false)
	{
		if (current == index)
			return;

		if (_activeTabs.childCount > 0)
		{
			_activeTabs.GetChild(0).SetParent(_inactiveTabs);
			_group[index].transform.SetParent(_activeTabs);
		}
		
		base.SetCurrent(index, false);
	}
}
