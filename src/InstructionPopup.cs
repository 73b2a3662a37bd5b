/*
 * A panel that plays a character's line with a speech-text animation and closes on its button.
 * ApplyObject expects a pair of character name and line, and loads that character's sprites
 * suffixed 0 and 1. A click during the animation rushes the text instead of dismissing.
 */
using UnityEngine;
using UnityEngine.UI;



public class InstructionPopup : Panel
{
	protected TextSpeechAnimator _textAnimator;

	protected override void Awake()
	{
		base.Awake();

		_textAnimator = GetComponent<TextSpeechAnimator>();

		Utils.SetListener(GetComponentInChildren<Button>().onClick, OnClick);
	}

	protected override void ApplyObject(object obj)
	{
		Pair<string, string> pair = obj as Pair<string, string>;

		string characterName = pair.value1;

		string line = pair.value2;

		_textAnimator.SetSprites(new Sprite[]{UIController.GetSprite(characterName + "0"), UIController.GetSprite(characterName + "1")});
		_textAnimator.Animate(line);
	}

	void OnClick()
	{
		if (_textAnimator.isAnimating)
		{
			_textAnimator.Rush();
		}
		else
		{
			Dismiss();
		}
	}

	public void SetText(string text)
	{
		_textAnimator.Animate(text);
	}

    public override bool CanReplace(Panel panel)
    {
        // An instruction popup never replaces another instruction popup.
        return !(panel is InstructionPopup);
    }

    public override bool HasPointer(bool canvasOnly = false)
    {
        // The pointer counts as over the panel whenever the input position lies inside its screen
        // rectangle; canvasOnly is ignored.
        return GetScreenRect().Contains(InputModule.GetPosition());
    }
}
