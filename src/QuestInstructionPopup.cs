/*
 * Fills an instruction popup from a quest and task pair, animating quest text with category
 * sprites, and on dismissal shows an unfinished task's tip on the category person's vehicle.
 */
using UnityEngine;
using UnityEngine.UI;

public class QuestInstructionPopup : InstructionPopup
{
    private Quest _quest;
    public Quest quest
    {
        get { return _quest; }
    }
    private Task _task;

    protected override void ApplyObject(object obj)
    {
        var pair = obj as Pair<Quest, Task>;
        _quest = pair.value1;
        _task = pair.value2;

        // Sprite names are the category name with 0 and 1 appended.
        _textAnimator.SetSprites(new Sprite[] { UIController.GetSprite(_quest.categoryName + "0"), UIController.GetSprite(_quest.categoryName + "1") });

        // The plain description is used only for an unfinished quest with no task.
        if (_task == null && !_quest.IsCompleted())
            _textAnimator.Animate(_quest.description);
        else
            _textAnimator.Animate(_quest.dynamicDescription);
        
        _quest.shown = true;
    }

    protected override void OnDismiss()
    {
        base.OnDismiss();

        if(_task != null && !_task.completed)
            GameController.instance.persons[_quest.categoryName].vehicle.ShowTip(_task.shortDescription, _task.action);
    }
}
