using System.Collections;

/// <summary>
/// Game mode added to the GameController object on top of the normal game. It is counted in the
/// state load, which waits for the mode to prepare the farm.
/// </summary>
public abstract class AdditionalGameMode : LazyMonoBehaviour
{
	protected override int GetInitStepsCount()
	{
		return 1;
	}

	protected override IEnumerator Initialize()
	{
		yield return StartCoroutine(PostInitializeGameMode());
		yield return GetYield();
	}

	/// <summary>
	/// Prepares the farm of the mode; the state load completes once it has finished.
	/// </summary>
	protected virtual IEnumerator PostInitializeGameMode()
	{
		yield break;
	}

	/// <summary>
	/// Build index of the scene the mode plays in; the farm scene by default.
	/// </summary>
	public virtual int GetSceneNumber()
	{
		return 1;
	}
}
