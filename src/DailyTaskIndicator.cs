/*
 * Shows daily duties one at a time in a panel that grows to full width, stays for SHOW_TIME
 * seconds, then shrinks to zero. The head of the queue is the duty on screen. It is removed only
 * when its shrink starts. The end of each shrink clears the hiding flag and calls AnimateShow
 * again, so the chain works through the queue until it is empty.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class DailyTaskIndicator : MonoBehaviour {
	/// <summary>
	/// Seconds a duty stays at full width before it starts to shrink.
	/// </summary>
	public const int SHOW_TIME = 2;

	private Image _checkmarkFrame;
	private Image _checkmark;
	private Text _text;
	private ProgressBar _taskProgress;
	private ValueInterpolator _valueInterpolator;
	private RectTransform _rectTransform;
	private float _width;
	private Vector2 _sizeDelta;
	private Queue<Duty> _displayQueue = new Queue<Duty>();
	/// <summary>
	/// Set from the start of a shrink until its end callback. During that time the head is already
	/// dequeued, so the queue count alone cannot show that the panel is busy.
	/// </summary>
	private bool _hiding;

	protected void Awake() {
		_checkmarkFrame = transform.Find("Background/TaskStatus/Frame").GetComponent<Image>();
		_checkmark = transform.Find("Background/TaskStatus/Checkmark").GetComponent<Image>();
		_text = transform.Find("Background/TaskStatus/Text").GetComponent<Text>();
		_taskProgress = transform.Find("Background/TaskStatus/Progress").GetComponent<ProgressBar>();
		_rectTransform = transform as RectTransform;
		// Read before Hide collapses the panel, because every show animation grows back to this
		// width.
		_width = _rectTransform.sizeDelta.x;
		_sizeDelta = _rectTransform.sizeDelta;
		Hide();
	}

	public void AnimateTask(Duty duty) {
		// A duty already waiting behind the head is not added a second time.
		if (_displayQueue.Contains(duty)) {
			// Already on screen, just update it
			if (_displayQueue.Peek().Equals(duty)) {
				DisplayTask(duty);
				return;
			}
		} else {
			_displayQueue.Enqueue(duty);
		}

		// Only start showing when this is the sole entry and nothing is shrinking; otherwise the hide
		// chain will reach it.
		if (_displayQueue.Count == 1 && !_hiding) {
			AnimateShow();
		}
	}

	private void DisplayTask(Duty duty) {
		_checkmarkFrame.gameObject.SetActive(!duty.IsCompleted());
		_checkmark.gameObject.SetActive(duty.IsCompleted());
		_text.text = duty.GetDescription();
		_taskProgress.SetFormatter(new ProgressBar.SlashFormatter(_taskProgress));
		_taskProgress.maxValue = duty.GetTarget();
		_taskProgress.SetProgress(duty.GetProgress());
	}

	private void AnimateShow() {
		if (_displayQueue.Count == 0) {
			return;
		}

		var duty = _displayQueue.Peek();
		DisplayTask(duty);

		// Grows over 0.5 seconds from the current width, not from zero, easing out.
		_valueInterpolator = new ValueInterpolator(new DecelerateInterpolator(2f), 0.5f);
		_valueInterpolator.Transform(new ValueInterpolator.Interpolation[] {
			new ValueInterpolator.NumberInterpolation(_rectTransform.sizeDelta.x, _width, x => {
				_sizeDelta.x = x;
				_rectTransform.sizeDelta = _sizeDelta;
			})
		});
		_valueInterpolator.onTransformationEnd += () => {
			UIController.instance.Invoke(AnimateHide, SHOW_TIME);
		};
	}

	private void AnimateHide() {
		// Removed as soon as shrinking starts, so the same duty arriving now is queued again
		// rather than treated as on screen.
		_displayQueue.Dequeue();
		_hiding = true;

		_valueInterpolator = new ValueInterpolator(new AccelerateInterpolator(2f), 0.5f);
		_valueInterpolator.onTransformationEnd = OnAnimationEnd;
		_valueInterpolator.Transform(new ValueInterpolator.Interpolation[] {
			new ValueInterpolator.NumberInterpolation(_width, 0f, x => {
				_sizeDelta.x = x;
				_rectTransform.sizeDelta = _sizeDelta;
			})
		});
	}

	private void OnAnimationEnd() {
		_hiding = false;
		AnimateShow();
	}

	private void Hide() {
		_sizeDelta.x = 0f;
		_rectTransform.sizeDelta = _sizeDelta;
	}
}
