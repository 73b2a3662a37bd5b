/*
 * Draws one collectible card in a list row, either face down with a reverse sprite or face up with
 * its image, name, progress bar and optional level or class panel. Decorate does all the drawing
 * and may be called again on the same row. Rotate plays a flip that calls Decorate halfway through
 * to turn the card face up and animate its progress. The shared _cp and _indicator fields connect
 * Decorate to the delayed AnimateProgress and to Clean, which cancels that pending animation.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class CollectibleListItem : ListItem {
  /// <summary>
  /// Progress values are multiplied by this factor on the bar, and the bar's formatter receives the
  /// same factor; a count of 3 toward a target of 5 gives a maximum of 50 and a value of 30.
  /// </summary>
  public static readonly int VISUAL_MULTIPLIER = 10;

  protected CollectibleProduct _cp;
  CollectibleItemIndicator _indicator;
  TransformInterpolator _reveal;
  TransformInterpolator _move;
  ToggleBar _levelPanel;

  Image _progressBarFrame;

  bool _revealed;

  public bool paintCompleted { get; set; }

  public void Rotate(Action callback = null) {
    _reveal = new TransformInterpolator(transform, new BounceInterpolator(), 0.4f);
    _reveal.onTransformationStep = (progress) => {
      // Once the flip is half done, the card is redrawn face up only one time, because Decorate
      // sets _revealed; Decorate also resets the scale to one at that point.
      if (progress >= 0.5f) {
        if (!_revealed) {
          Decorate(_cp, true, true);
        }
        // rotate it back so it's not mirrored
        transform.localEulerAngles *= -1;
      }
    };
    _reveal.onTransformationEnd = callback;
    // The flip lasts 0.4 s with a bounce, turns to 90 degrees on Y and grows to 1.3 times the
    // current scale.
    _reveal.Transform(transform.position, Quaternion.Euler(0, 90, 0), transform.localScale * 1.3f, 0);
    // A second interpolator runs at the same time and pulls the row back to its local origin over
    // the same 0.4 s.
    _move = new TransformInterpolator(transform, new AccelerateInterpolator(2), 0.4f);
    _move.TransformLocalPosition(Vector3.zero, 0);
  }
    
  /// <summary>
  /// Both interpolators are stopped when the row is disabled, so neither keeps moving a hidden
  /// transform.
  /// </summary>
  void OnDisable() {
    Utils.StopNull(_reveal);
    Utils.StopNull(_move);
  }

  public virtual void Decorate(CollectibleProduct cp, bool revealed = false, bool animateProgress = false) {
    _revealed = revealed;
    _cp = cp;
    transform.localScale = Vector3.one;
    // Only fishing rods get completion colouring, and only they keep their progress bar and frame
    // visible after unlocking.
    paintCompleted = cp is FishingRod;

    var lockBg = this.GetCachedComponent<Image>("Locked");
    var unlockBg = this.GetCachedComponent<Image>("Unlocked/Bg");
    _indicator = this.GetCachedComponent<CollectibleItemIndicator>("Unlocked/ProgressIndicator");

    lockBg.gameObject.SetActive(!revealed);
    this.GetCachedComponent<Transform>("Unlocked").gameObject.SetActive(revealed);

    if (revealed) {
      var ctype = _cp.GetCollectibleType();
      UIController.DisplaySprite(ctype.ToString(), unlockBg);
      _cp.DisplaySprite(this.GetCachedComponent<Image>("Unlocked/Card/Image"));
      this.GetCachedComponent<Text>("Unlocked/Card/Name").text = _cp.GetName();
      _indicator.progressBar.maxValue = _cp.GetTarget() * VISUAL_MULTIPLIER;
      _indicator.progressBar.SetFormatter(new ProgressBar.SlashFormatter(_indicator.progressBar, VISUAL_MULTIPLIER));

      // The frame is looked up once under the indicator and reused on later calls.
      if(!_progressBarFrame)
      {
        _progressBarFrame = indicator.transform.Find("ProgressBarFrame").GetComponent<Image>();
      }

      bool isItemCompleted = _cp.GetStorageCount() >= _cp.GetTarget();

      // A product counts as complete when its stored count has reached its target.
      if(isItemCompleted && paintCompleted)
      {
        indicator.progressBar.SetContentImageColor(Colors.POSITIVE_BUTTON_DARK);
        _progressBarFrame.color = Colors.POSITIVE_BUTTON;
      }
      else
      {
        indicator.progressBar.SetContentImageColor(GetColorForType(cp.GetType()));
        _progressBarFrame.color = GetColorFrameForType(cp.GetType());
      }

      // The frame and the bar stay visible until the product is unlocked; for fishing rods they
      // are always visible.
      _progressBarFrame.gameObject.SetActive(!cp.IsUnlocked() || paintCompleted);

      if (animateProgress) {
        // The bar starts one unit below the real count, and AnimateProgress fills the last step
        // after 0.1 s; a count of 4 starts the bar at 30. Cancelling first stops repeated calls
        // from queuing more than one animation.
        _indicator.progressBar.SetProgress((_cp.GetStorageCount() - 1) * VISUAL_MULTIPLIER);
        CancelInvoke(AnimateProgress);
        Invoke(AnimateProgress, 0.1f);
      } else {
        _indicator.progressBar.SetProgress(_cp.GetStorageCount() * VISUAL_MULTIPLIER);
      }

      _indicator.progressBar.gameObject.SetActive(!_cp.IsUnlocked() || paintCompleted);

      _levelPanel = this.GetCachedComponent<ToggleBar>("Unlocked/Card/LevelPanel");
      if (_levelPanel) {
        // Only building collectibles show a level panel, lit at their upgrade level.
        if (cp is BuildingCollectible) {
          _levelPanel.gameObject.SetActive(true);
          _levelPanel.SetLevelActive(((BuildingCollectible)_cp).GetUpgradeLevel());
        } else {
          _levelPanel.gameObject.SetActive(false);
        }
      }

      Transform classPanel = this.GetCachedComponent<Transform>("Unlocked/Class");
      if (_cp is FishingRod) {
        classPanel.gameObject.SetActive(true);
        var label = this.GetCachedComponent<Text>("Unlocked/Class/Label").GetComponent<Text>();
        label.color = GetColorFrameForType(_cp.GetType());
        label.text = _cp.GetCollectibleTypeName().ToUpperInvariant();
      } else if (classPanel) {
        classPanel.gameObject.SetActive(false);
      }
    } else {
      // A face-down card shows its type sprite with the _reverse suffix and has no tooltip.
      UIController.DisplaySprite(_cp.GetCollectibleType().ToString() + "_reverse", lockBg);
      onTooltip = null;
    }
  }

  void AnimateProgress() {
    _indicator.Animate(new ProductCount(_cp, CollectibleListItem.VISUAL_MULTIPLIER));
  }

  public static Color GetColorForType(Type type) {
    // Common is checked before rare, so any type that derives from neither falls through to the
    // unique colour.
    if (typeof(CollectibleCommon).IsAssignableFrom(type)) {
      return Colors.COLLECTIBLE_COMMON;
    } else if (typeof(CollectibleRare).IsAssignableFrom(type)) {
      return Colors.COLLECTIBLE_RARE;
    } else {
      return Colors.COLLECTIBLE_UNIQUE;
    }
  }

  public static Color GetColorFrameForType(Type type) {
    if (typeof(CollectibleCommon).IsAssignableFrom(type)) {
      return Colors.COLLECTIBLE_COMMON_FRAME;
    } else if (typeof(CollectibleRare).IsAssignableFrom(type)) {
      return Colors.COLLECTIBLE_RARE_FRAME;
    } else {
      return Colors.COLLECTIBLE_UNIQUE_FRAME;
    }
  }

  public CollectibleItemIndicator indicator {
    get {
      return _indicator;
    }
  }

  /// <summary>
  /// Cancels a pending AnimateProgress and stops the indicator's running animation, so no fill
  /// started by an earlier Decorate continues.
  /// </summary>
  public void Clean() {
    CancelInvoke(AnimateProgress);
    _indicator.StopAnimation();
  }
}
