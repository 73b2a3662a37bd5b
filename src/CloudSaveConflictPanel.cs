/*
 * Lets the player choose between the local saved state and the cloud saved state when the two
 * conflict, then passes that choice to the game serializer. ApplyObject fills each state button
 * from its metadata, resets both buttons to normal scale and disables confirm, with Local as the
 * default resolution. Picking a state enlarges that button, shrinks the other and enables confirm.
 * ConfirmSelection sends the last picked resolution to ResolveCloudConflict and dismisses. The
 * panel reports itself as a priority panel and refuses to be replaced by another.
 */
using UnityEngine;
using UnityEngine.UI;


public class CloudSaveConflictPanel : Panel
{
	Button _localStateButton, _cloudStateButton;
	CheckableButton _confirmButton;
	CloudSerializationProvider.ConflictResolution _currentResolution;
	GameSerializer _serializer;
	Text _description;
	/// <summary>
	/// One interpolator slot per state button, index 0 for local and 1 for cloud, kept so a running
	/// scale animation can be stopped before a new one starts on the same button.
	/// </summary>
	TransformInterpolator[] _selectors = new TransformInterpolator[2];

	public CloudSaveConflictPanel() : base()
	{
	}

	protected override void Awake ()
	{
		base.Awake ();
		_localStateButton = transform.Find("Wrapper/Content/LocalStateButton").GetComponent<Button>();
		_cloudStateButton = transform.Find("Wrapper/Content/CloudStateButton").GetComponent<Button>();
		_confirmButton = transform.Find("Wrapper/ConfirmButton").GetComponent<CheckableButton>();

		_localStateButton.onClick.SetListener(delegate {
			OnStateSelected (CloudSerializationProvider.ConflictResolution.Local);
		});

		_cloudStateButton.onClick.SetListener(delegate {
			OnStateSelected (CloudSerializationProvider.ConflictResolution.Cloud);
		});

		_confirmButton.onClick.SetListener (ConfirmSelection);

		// Outside taps are turned off so the panel stays open until the player confirms a choice.
		dismissOutside = false;

		_description = transform.Find ("Wrapper/Content/Text").GetComponent<Text> ();
		_description.text = Utils.GetLocalized ("Panel.CloudSave.Conflict");
	}

	protected override void ApplyObject (object obj)
	{
		// Confirm starts disabled and unchecked on every apply and only becomes usable after
		// OnStateSelected runs.
		_confirmButton.interactable = false;
		_confirmButton.isChecked = false;

		// obj must be a GameSerializer; otherwise _serializer is null and reading its metadata on
		// the next line dereferences null.
		_serializer = obj as GameSerializer;
		DisplayMetadata (_localStateButton, _serializer.currentStateMetadata);
		DisplayMetadata (_cloudStateButton, CloudSerializationProvider.instance.cloudStateMetadata);

		// Both buttons go to normal scale, so neither looks selected even though the resolution
		// defaults to Local.
		AnimateSelection (0, _localStateButton, false);
		AnimateSelection (1, _cloudStateButton, false);

		_currentResolution = CloudSerializationProvider.ConflictResolution.Local;
	}

	void OnStateSelected (CloudSerializationProvider.ConflictResolution resolution)
	{
		_confirmButton.interactable = true;
		_confirmButton.isChecked = true;
		_confirmButton.GetComponent<ButtonTransitionAnimator> ().SetPulseEnabled (true);

		AnimateSelection (0, _localStateButton, resolution == CloudSerializationProvider.ConflictResolution.Local);
		AnimateSelection (1, _cloudStateButton, resolution == CloudSerializationProvider.ConflictResolution.Cloud);

		_currentResolution = resolution;
	}

	void AnimateSelection (int index, Button button, bool selected)
	{
		// Stopping an unfinished animation first keeps two interpolators from driving the same
		// transform's scale at once.
		if (_selectors [index] != null && _selectors [index].isTransforming)
			_selectors [index].Stop ();

		TransformInterpolator scaleInterpolator = new TransformInterpolator (button.transform, new DecelerateInterpolator (2f), 0.5f);
		// A selected button grows to 1.2 times its size and an unselected one returns to 1.
		scaleInterpolator.TransformScale (selected ? Vector3.one * 1.2f : Vector3.one, 0);
		_selectors [index] = scaleInterpolator;
	}

	void DisplayMetadata (Button button, SavedStateMetadata metadata)
	{
		button.transform.Find ("FarmName").GetComponent<Text> ().text = metadata.farmName;
		ProgressBar bar = button.transform.Find ("FarmLevelIndicator/ProgressBar").GetComponent<ProgressBar> ();
		bar.SetFormatter (new ProgressBar.SlashFormatter (bar));
		// Experience values are truncated to int before they reach the progress bar.
		bar.maxValue = (int)metadata.experienceToNextLevel;
		bar.SetProgress ((int)metadata.experience);
		button.transform.Find ("FarmLevelIndicator/FarmLevel/LevelText").GetComponent<Text> ().text = metadata.farmLevel.ToString ();
		button.transform.Find ("Date").GetComponent<Text> ().text = metadata.lastPlay.ToString ();
		// Scale is reset directly here, so the AnimateSelection calls that follow in ApplyObject
		// start from normal size.
		button.transform.localScale = Vector3.one;
	}

	void ConfirmSelection ()
	{
		_serializer.ResolveCloudConflict (_currentResolution);
		Dismiss ();
	}

	public override bool IsPriorityPanel ()
	{
		return true;
	}

	public override bool CanReplace (Panel panel)
	{
		return false;
	}
}
