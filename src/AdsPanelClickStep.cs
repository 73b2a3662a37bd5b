/// <summary>
/// Completes a tutorial click step when the AdsPanel reports a click on any ad item, using
/// AdsPanel.IsShowing&lt;AdsPanel&gt; as the pointer's show check.
/// </summary>
public class AdsPanelClickStep : PanelClickStep<AdsPanel>
{
  public AdsPanelClickStep(GameEvent.Type action, System.Func<AdsPanel, ClickableComponent> clickableResolver) : base (action, clickableResolver)
  {
    pointerShowCheck = AdsPanel.IsShowing<AdsPanel>;
  }

  protected virtual void OnAdClick (ListItem item)
  {
    OnCompleted();
  }

  protected override void AttachClickCallback ()
  {
    _panel.onAdClick += OnAdClick;
  }

  protected override void DetachClickCallback ()
  {
    _panel.onAdClick -= OnAdClick;
  }
}
