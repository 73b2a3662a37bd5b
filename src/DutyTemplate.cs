using System.Linq;

/// <summary>
/// Kind of daily duty: which game event counts toward it, how much one event counts, and how
/// many executions a player can manage in a given time. Concrete duties need a parameterless
/// constructor, because saved duties are rebuilt from the class name.
/// </summary>
public abstract class DutyTemplate {
	private GameEvent.Type _action;

	protected DutyTemplate(GameEvent.Type action) {
		_action = action;
	}

	/// <summary>
	/// Estimated executions in the given seconds for the current farm; 0 when not possible.
	/// </summary>
	public abstract int GetPossibleExecutionsInTime(int seconds);

	/// <summary>
	/// Whether the event counts; by default every event of the action does.
	/// </summary>
	public virtual bool VerifyEvent(GameEvent e) {
		return e.type == _action;
	}

	public virtual int GetExecutions(GameEvent e) {
		return 1;
	}

	/// <summary>
	/// Two duties counting the same event do not go in one set.
	/// </summary>
	public virtual bool CanCoexistWith(DutyTemplate other) {
		return other.action != _action;
	}

	/// <summary>
	/// Lower bound of a target. At 0 a duty that is not possible is never picked.
	/// </summary>
	public virtual int GetMinPossibleExecutions() {
		return 0;
	}

	public virtual int GetMaxPossibleExecutions() {
		return int.MaxValue;
	}

	public GameEvent.Type action {
		get { return _action; }
	}

	/// <summary>
	/// Whole cycles of cycleSeconds in the time, times perCycle; 0 for a cycle of 0 seconds.
	/// </summary>
	protected static int CyclesInTime(int seconds, int cycleSeconds, int perCycle = 1) {
		return cycleSeconds > 0 ? seconds / cycleSeconds * perCycle : 0;
	}

	/// <summary>
	/// Catches of the given rarity in the time: every repaired fishing sector refills one fish per
	/// production time, and each species is taken as equally likely.
	/// </summary>
	protected static int FishCatchesInTime(int seconds, System.Type rarity) {
		int catches = 0;
		foreach (FishingSector sector in GameController.fishingSectors) {
			if (sector.IsRepaired()) {
				catches += CyclesInTime(seconds, RecipesManager.GetRecipe<FishInSector>().productionTime);
			}
		}
		var species = typeof(Fish).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(Fish)) && !t.IsAbstract).ToList();
		if (species.Count == 0) return 0;
		return catches * species.Count(t => rarity.IsAssignableFrom(t)) / species.Count;
	}

	/// <summary>
	/// Payload of a PRODUCT_COLLECTED event when its product is a T, else null.
	/// </summary>
	protected static ProductCount GetCollected<T>(GameEvent e) {
		ProductCount pc = e.GetObject() as ProductCount;
		return pc != null && pc.product is T ? pc : null;
	}
}
