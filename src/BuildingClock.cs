/*
 * Turns a building clock's HourHand and MinuteHand children to match the current time. It updates
 * once after the game loads and then repeatedly through InvokeRepeating.
 */
using UnityEngine;
using System;


// Updates hands on clock based on current time.
public class BuildingClock : LazyMonoBehaviour
{
	private Transform _hourHand;
	private Transform _minuteHand;



	protected override void Awake()
	{
		base.Awake();

		_hourHand = transform.Find("HourHand");
		_minuteHand = transform.Find("MinuteHand");
	}

	protected override void OnGamePostLoad()
	{
		base.OnGamePostLoad();

		UpdateClockTime();
		InvokeRepeating(UpdateClockTime, 0, 60, 0);
	}

	private void UpdateClockTime()
	{
		DateTime time = Utils.CurrentTime();
		int hour = time.Hour % 12;
		int minute = time.Minute;

		// The hour hand moves 30 degrees per hour plus half a degree per minute, so 3:30 gives
		// 3*30 + 30*30/60 = 105 degrees.
		_hourHand.localEulerAngles = new Vector3(0, 0, hour * 30 + minute * 30 / 60f);
		// The minute hand moves 6 degrees per minute, so 30 minutes gives 180 degrees.
		_minuteHand.localEulerAngles = new Vector3(0, 0, minute * 6);
	}
}
