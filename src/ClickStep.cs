/*
 * Base class for tutorial steps that wait for one click. Run attaches the subclass listener and
 * schedules ShowPointer and onActivated after delay seconds through GameController.instance. When
 * its click arrives, a subclass calls OnCompleted, which works only once: it hides the pointer,
 * detaches, cancels a pending ShowPointer and invokes callback. callback has no default, so it
 * must be assigned before the step completes.
 */
using System;
using UnityEngine;

public abstract class ClickStep
{
  public Action callback;
  public bool checkCompletionBeforeRun = true;
  public float delay = 0.05f;

  public bool isRequired;
  /// <summary>
  /// Outside completion test, ORed with the internal flag in IsCompleted, so a step can count as
  /// done before its click arrives.
  /// </summary>
  public Func<bool> isCompleted = () => false;

  public Action onAttach = () => { };
  public Action onActivated = () => { };
  public Action<TutorialPointer> onPointerShown = (TutorialPointer a) => { };
  public Action onCompleted = () => { };

  public Func<Vector3[]> targetResolver;
  public Func<bool> anchorChecker;
  public Func<Transform> invisibleAnchorResolver;
  public Func<bool> pointerShowCheck;

  private GameEvent.Type _action;
  protected TutorialPointer _pointer;
  private bool _completed;

  public ClickStep(GameEvent.Type action)
  {
    _action = action;
  }

  public virtual void Run()
  {
    Attach();
    onAttach();

    // Tutorial elements may not be visible yet. We give it a small delay to be safe.
    GameController.instance.Invoke(ShowPointer, delay);
    GameController.instance.Invoke (onActivated, delay);
  }

  public void Finish ()
  {
    OnCompleted ();
  }

  protected void ShowPointer()
  {
    // Drops a still-pending scheduled call and dismisses any earlier pointer, so calling
    // ShowPointer directly does not leave two pointers.
    GameController.instance.CancelInvoke(ShowPointer);
    HidePointer();

    TutorialPointer.Create(pointer =>
    {
      _pointer = pointer;
      pointer.SetAnchorResolver(GetCurrentAnchor, pointerShowCheck);

      if (targetResolver != null)
      {
        pointer.SetTargetResolver(targetResolver);
      }

      if (anchorChecker != null)
      {
        pointer.SetAnchorChecker(anchorChecker);
      }

      OnPointerShown(pointer);
    },
    delegate
    {
      // Condition handed to TutorialPointer.Create: it is false once the step is completed or no
      // anchor resolves.
      return !IsCompleted() && GetCurrentAnchor() != null;
    });
  }

  protected virtual void OnPointerShown(TutorialPointer pointer)
  {
    onPointerShown(pointer);
  }

  protected void HidePointer()
  {
    if (_pointer != null)
    {
      _pointer.Dismiss();
      _pointer = null;
    }
  }

  protected void OnCompleted()
  {
    // Makes repeated completion, such as Finish after a real click, a no-op.
    if (_completed)
    {
      return;
    }

    onCompleted();

    _completed = true;

    HidePointer();
    Detach();
    GameController.instance.CancelInvoke(ShowPointer);

    callback();
  }

  private Transform GetCurrentAnchor()
  {
    // Falls back to the invisible anchor only when both resolvers are set and the checker returns
    // false; otherwise the subclass anchor is used.
    if (invisibleAnchorResolver != null && anchorChecker != null && !anchorChecker())
    {
      return invisibleAnchorResolver();
    }
    
    return GetAnchor();
  }

  protected abstract void Attach();

  protected abstract Transform GetAnchor();

  protected virtual void Detach()
  {    
  }

  // Accessors

  public GameEvent.Type action { get { return _action; } }

  public bool IsCompleted()
  {
    return _completed || isCompleted();
  }
}
