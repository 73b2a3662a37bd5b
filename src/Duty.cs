/*
 * A duty pairs a template, which decides which game events count and how much each adds, with a
 * progress counter and a target. The controller offers events to HandleEvent, and progress is
 * added only while the counter is below the target. State is saved as the template's class name
 * plus counter and target, and the template is rebuilt by reflection on load.
 */
using System;
using System.Linq;

public class Duty : SerializableObject
{

	private DutyTemplate _template;
	private int _counter;
	protected int _total;

	public Duty(DutyTemplate template, int target) {
		_template = template;
		_total = target;
	}

	/// <summary>
	/// Activator.CreateInstance needs the template type to have a public parameterless constructor,
	/// otherwise restoring throws.
	/// </summary>
	public Duty(StateReader reader) {
		ReadState(reader);
	}

    #region Actions
    /// <summary>
    /// True only when the event matched and the duty was still open, so callers raise an update
    /// only for real progress; a single event may push the counter past the target.
    /// </summary>
    public bool HandleEvent(GameEvent e) {
        if (_template.VerifyEvent(e) && !IsCompleted()) {
            _counter += _template.GetExecutions(e);
            return true;
        }
        return false;
    }

	public bool IsCompleted() {
		return _counter >= _total;
	}

    public void Complete()
    {
        _counter = _total;
    }

    public string GetDescription() {
        // The localization key is "Duty." plus the template class name, e.g.
        // "Duty.AnimalFeedDuty".
        return Utils.GetLocalized(string.Format("Duty.{0}", _template.GetType().Name));
    }
    #endregion

    #region Status
    public float GetProgress()
    {
        // Capped at 1 because the counter can overshoot: 12 of 10 gives 1, 5 of 10 gives 0.5.
        return UnityEngine.Mathf.Min(1, _counter * 1f / _total);
    }

    public int GetTarget()
    {
        return _total;
    }

	public int	 GetCounter()
	{
		return _counter;
	}
	#endregion

	#region Reward
	public Reward	reward
	{
		get {
			// Always empty; the daily rewards live in DutyController instead.
			return new Reward(new ProductCount[0]);
		}
	}
	#endregion

	public 	GameEvent.Type	action
	{
		get
		{
			return _template.action;
		}
	}

	/*
	 * Serializable object.
	 */
	public virtual void WriteState(ES2Writer writer)
	{
		// The write order must match the read order in ReadState.
		writer.Write(_template.GetType().Name);
		writer.Write(_counter);
		writer.Write(_total);
	}

	public virtual void ReadState(StateReader reader)
	{
		string typeName = reader.Read<string>();
		// A bare class name is resolved by Type.GetType only against the calling assembly and core
		// library, so templates must sit there without a namespace.
		_template = (DutyTemplate) Activator.CreateInstance(Type.GetType(typeName));
		_counter = reader.Read<int>();
		_total = reader.Read<int>();
	}

	public override bool	Equals(object obj)
	{
		if (obj is Duty)
		{
			Duty	d = obj as Duty;
			// Equality uses the template action and the target only; counters are ignored,
			// matching GetHashCode.
			return	d._template.action == _template.action &&
				d._total == _total;
		}
		return false;
	}

	public override	int 	GetHashCode()
	{
		return _template.action.GetHashCode() + _total.GetHashCode() * 21;
	}

	public override	string	ToString()
	{
		return "Duty: " + GetDescription() + ", target: " + _total;
	}

    public string GetName() {
		 return _template.GetType().Name;
    }

    public DutyTemplate template {
        get
        {
            return _template;
        }
    }
}
