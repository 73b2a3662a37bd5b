/*
 * A click step on the diary panel's first active reward button; it completes when the panel
 * reports a collected reward, and it counts as complete while the duty controller has no reward.
 */
using System;
using UnityEngine.UI;

public class DutyRewardStep : PanelClickStep<FarmersDiaryPanel>
{
	public DutyRewardStep(GameEvent.Type action) : base(action, p => p.GetFirstActiveRewardButton())
	{
		this.pointerShowCheck = () => true;
		this.checkCompletionBeforeRun = true;
		this.isCompleted = () => !GameController.dutyController.HasReward();
	}

	protected override void AttachClickCallback()
	{
		if(_panel != null)
		{
			_panel.onRewardColletced += OnRewardCollected;
		}
	}

	void OnRewardCollected(Reward reward)
	{
		OnClick();
	}

	protected override void DetachClickCallback()
	{
		if(_panel != null)
		{
			_panel.onRewardColletced -= OnRewardCollected;
		}
	}
}
