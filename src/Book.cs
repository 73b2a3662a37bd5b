/*
 * Renders paged grid content as a book: adapter items are split into pages of _rows × _columns
 * cells, and each pair of pages is a pooled sheet RectTransform that turns around the spine
 * between a right (1°) and a left (179°) Y angle. Sheets are keyed by even sheet numbers. Sheet n
 * shows page n on its right face and page n+1 once turned left, and _lastVisiblePage holds the
 * number of the sheet resting on the right. Flips come from drag input through InputModule events
 * or from OpenPage, FlipForward and FlipBackward. Both paths start a TransformInterpolator and
 * queue the sheet in _pendingPageflips, and OnSheetFlipped ends each flip by recycling the sheet
 * that is now covered.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Book : Handler
{
  #region Public events
  /// <summary>
  /// Initialized with empty delegates, so they can be raised with no subscriber. The two flip
  /// events pass a sheet number, and onCurrentPageChanged passes the new _lastVisiblePage.
  /// </summary>
  public event Action<int> onSheetFlipStarted = delegate { };
  public event Action<int> onSheetFlipFinished = delegate { };
  public event Action<int> onCurrentPageChanged = delegate { };
  #endregion


  #region Public data
  /// <summary>
  /// Cleared by OpenPage while a chained flip runs and set again by OnSheetFlipped once no flip is
  /// pending. The input handlers ignore every event while this is false.
  /// </summary>
  public bool interactable { get; set; }
  #endregion


  #region Objects
  /// <summary>
  /// Child named Flipper. Sheets are reparented under it while they turn and it is kept last among
  /// siblings, so turning sheets draw above resting ones.
  /// </summary>
  private Transform _flipper;
  #endregion


  #region Fields and properties
  /// <summary>
  /// Gap between grid cells in UI units; LayoutItem subtracts it from each cell's size and adds it
  /// to the offset of every row after the first.
  /// </summary>
  [SerializeField]
  private int _spacing;

  // Visible page states
  private int _lastVisiblePage = 0;

  // List of active sheets
  private Dictionary<int, SheetInfo> _sheets = new Dictionary<int, SheetInfo>();
  // List of sheets that are being flipped
  private List<SheetInfo> _pendingPageflips = new List<SheetInfo>();

  // Touch flipping states
  private int _touchFlippingSheet = -1;
  /// <summary>
  /// int.MinValue means no pointer owns the book. _touchFlippingSheet is -1 when no sheet follows
  /// the finger.
  /// </summary>
  private int _touchPointerId = int.MinValue;

  // Adapter
  private BookAdapter _adapter;
  #endregion


  #region Page interaction
  /// <summary>
  /// Screen rect captured at input start. Its center x decides whether a drag turns a sheet
  /// backward (left half) or forward (right half).
  /// </summary>
  private Rect _bookRect;
  /// <summary>
  /// Stays Vector3.zero when the press began outside the book, and then no drag can start a flip.
  /// </summary>
  private Vector3 _flipStartPosition;
  private float _touchTolerance;
  private Quaternion _touchFlipStartRotation;
  private Quaternion _touchFlipTargetRotation;

  /// <summary>
  /// Measures pointer speed during a drag, so a short but fast swipe can still complete a flip.
  /// </summary>
  private VelocityTracker _velocityTracker;
  /// <summary>
  /// On release, a flip completes when the sheet turned more than _minFlipAngle degrees or the
  /// pointer moved faster than _minFlipSpeed; otherwise the sheet springs back.
  /// </summary>
  [SerializeField]
  private float _minFlipSpeed = 700f;
  [SerializeField]
  private float _minFlipAngle = 85f;
  #endregion


  #region Misc fields and properties
  /// <summary>
  /// Each page holds _rows * _columns adapter items.
  /// </summary>
  [SerializeField]
  private int _columns = 2;
  [SerializeField]
  private int _rows = 2;

  /// <summary>
  /// IsFlippedLeft splits the two sides at 90°, so 179° counts as left and 1° as right.
  /// </summary>
  private Quaternion leftPageRotation
  {
    get
    {
      return Quaternion.Euler(0, 179, 0);
    }
  }

  private Quaternion rightPageRotation
  {
    get
    {
      return Quaternion.Euler(0, 1, 0);
    }
  }

  /// <summary>
  /// Always odd when an adapter is set. For example, 9 items in a 2x2 grid give ceil(9/4) = 3
  /// pages, while 8 items give 2, which is raised to 3.
  /// </summary>
  public int pageCount
  {
    get
    {
      if(_adapter == null)
        return 1;

      int pages = Mathf.CeilToInt(1f * _adapter.GetCount() / (_rows * _columns));
      return (pages % 2 == 0) ? pages + 1 : pages;
    }
  }

  public int currentPage
  {
    get
    {
      return _lastVisiblePage;
    }
  }

  /// <summary>
  /// True while a finger drags a sheet or while any animated flip has not yet ended.
  /// </summary>
  public bool isFlippingPage
  {
    get
    {
      return _touchFlippingSheet >= 0 || _pendingPageflips.Count > 0;
    }
  }
  #endregion


  #region Public methods
  protected virtual void Awake()
  {
    // Touch slop is how far a press must move before OnInput treats it as a drag.
    _touchTolerance = Utils.GetTouchSlopTolerance();
    _flipper = transform.Find("Flipper");
    _velocityTracker = gameObject.GetOrAddComponent<VelocityTracker>();

    interactable = true;
  }

  /// <summary>
  /// The handlers are attached only while the component is enabled and removed again in OnDisable.
  /// </summary>
  private void OnEnable()
  {
    InputModule.onInputStart += OnInputStarted;
    InputModule.onInput += OnInput;
    InputModule.onInputEnd += OnInputEnd;
  }

  private void OnDisable()
  {
    InputModule.onInputStart -= OnInputStarted;
    InputModule.onInput -= OnInput;
    InputModule.onInputEnd -= OnInputEnd;
  }

  /// <summary>
  /// Reaches the requested page by turning one sheet at a time, each flip starting 0.2 s after the
  /// previous one. Requests outside 0..pageCount, or made during another flip, are ignored.
  /// Example: from _lastVisiblePage 0, page 5 becomes 6, the loop runs for i = 0, 2 and 4, and
  /// three FlipForward calls start with delays 0, 0.2 and 0.4.
  /// </summary>
  public void OpenPage(int page)
  {
    if(page < 0 || page > pageCount || isFlippingPage)
      return;

    // If a page on the left is requested, the right one will be opened (which is the left side of the same page)
    if(IsLeftPage(page))
      page++;

    int currentVisiblePage = _lastVisiblePage;

    // Flipping fowards
    float delay = 0f;
    if(page > currentVisiblePage)
    {
      for(int i = currentVisiblePage; i < page; i += 2)
      {
        FlipForward(delay);
        delay += 0.2f;
      }
    }
    // Flip backwards
    else if(page < currentVisiblePage)
    {
      for(int i = currentVisiblePage; i > page; i -= 2)
      {
        FlipBackward(delay);
        delay += 0.2f;
      }
    }

    // Blocks touch input until OnSheetFlipped finds no flip pending.
    if(isFlippingPage)
      interactable = false;
  }

  /// <summary>
  /// Builds sheet 0 on first use, then repaints the current sheet and the one before it.
  /// RefreshSheet skips numbers with no sheet, such as -2.
  /// </summary>
  public void SetAdapter(BookAdapter adapter)
  {
    _adapter = adapter;

    if(_sheets.Count == 0)
      AddSheet(0);

    RefreshSheet(_lastVisiblePage);
    RefreshSheet(_lastVisiblePage - 2);
  }

  /// <summary>
  /// Ends any active drag as if the pointer had been released, then jumps every queued flip to its
  /// end state.
  /// </summary>
  public void OnClose()
  {
    OnInputEnd(_touchPointerId, false);

    // In case that the book closed when an interpolation was due to finish in the next frame.
    // Force all interpolations to finish right away.
    foreach(var sheet in _pendingPageflips.ToList())
    {
      sheet.FinishInterpolation();
    }

    _pendingPageflips.Clear();
  }
  #endregion


  #region Touch interaction (flipping) logic
  /// <summary>
  /// Repaints the face the sheet currently shows: page n while on the right, n+1 while turned left.
  /// </summary>
  private void RefreshSheet(int sheetNumber)
  {
    if(_sheets.ContainsKey(sheetNumber))
    {
      SheetInfo sheetInfo = _sheets[sheetNumber];
      OnPageVisible(_sheets[sheetNumber].transform, SheetNumberToVisiblePage(sheetInfo.transform, sheetNumber));
    }
  }

  /// <summary>
  /// Only one pointer drives the book at a time. Later pointers are ignored until OnInputEnd resets
  /// _touchPointerId.
  /// </summary>
  private void OnInputStarted(int pointerId)
  {
    if(!interactable || _touchPointerId != int.MinValue)
      return;

    _touchPointerId = pointerId;

    _flipStartPosition = Vector3.zero;
    _bookRect = (transform as RectTransform).GetScreenRect(UIController.canvas3D);

    if(_bookRect.Contains(Input.mousePosition))
      _flipStartPosition = Input.mousePosition;
  }

  private void OnInput(int pointerId)
  {
    if(!interactable || _touchPointerId != pointerId)
      return;

    // If the page is targeted by the touch and the touch has moved enough to be considered a flip then start flipping it
    if(_touchFlippingSheet >= 0 && _sheets.ContainsKey(_touchFlippingSheet))
    {
      SheetInfo info = _sheets[_touchFlippingSheet];
      
      Vector3 input = Input.mousePosition;
      bool isFlippedLeft = IsFlippedLeft(info.transform);
      float t;
      // t is the drag distance toward the opposite side divided by 70% of the book width. With a
      // width of 1000 and a 350 drag, t is 0.5, halfway between the start and target rotations.
      // Movement in the other direction is clamped to 0.
      if(_flipStartPosition.x < _bookRect.center.x)
        t = Mathf.Max(0, input.x - _flipStartPosition.x) / (_bookRect.width * 0.7f);
      else
        t = Mathf.Max(0, _flipStartPosition.x - input.x) / (_bookRect.width * 0.7f);

      info.transform.localRotation = Quaternion.Lerp(_touchFlipStartRotation, _touchFlipTargetRotation, t);
      OnSheetFlip(info.transform, _touchFlippingSheet, true);
    }
    // Else, if the user's finger is still on the same position of the book but it has moved more than any tolerance that what could be considered a touch
    // determine which page, if any, needs to be flipped
    else if(_flipStartPosition != Vector3.zero && Vector3.Distance(_flipStartPosition, Input.mousePosition) > _touchTolerance)
    {
      _touchFlippingSheet = -1;

      // Left side of the book
      if(_flipStartPosition.x < _bookRect.center.x)
      {
        // A press on the left half turns back the sheet before the visible one. _lastVisiblePage
        // changes now, and OnInputEnd recomputes it if the flip is cancelled.
        int sheetNumber = _lastVisiblePage - 2;
        if(CanFlipBackward(sheetNumber))
        {
          _touchFlippingSheet = sheetNumber;
          _touchFlipTargetRotation = rightPageRotation;

          // Update the current group pair of pages
          _lastVisiblePage = sheetNumber;
          onCurrentPageChanged(_lastVisiblePage);
        }
      }
      // Right side of the book
      else
      {
        int sheetNumber = _lastVisiblePage;
        if(CanFlipForward(sheetNumber))
        {
          _touchFlippingSheet = sheetNumber;
          _touchFlipTargetRotation = leftPageRotation;

          // Update the current group pair of pages
          _lastVisiblePage += 2;
          onCurrentPageChanged(_lastVisiblePage);
        }
      }

      // Stopping the interpolator hands an animated flip of the same sheet over to the finger. The
      // start rotation is taken from wherever that animation left the sheet.
      if(_touchFlippingSheet >= 0 && _sheets.ContainsKey(_touchFlippingSheet))
      {
        SheetInfo sheetInfo = _sheets[_touchFlippingSheet];
        sheetInfo.StopInterpolator(_pendingPageflips);
        _touchFlipStartRotation = sheetInfo.transform.localRotation;
        OnSheetFlipStarted(sheetInfo.transform, _touchFlippingSheet);
      }

      // Tracking starts once the press passes the slop, even when no sheet could be turned.
      _velocityTracker.StartTracking(() => Input.mousePosition);
    }
  }

  private void OnInputEnd(int pointerId, bool canceled)
  {
    if(!interactable || _touchPointerId != pointerId)
      return;

    if(_touchFlippingSheet >= 0 && _sheets.ContainsKey(_touchFlippingSheet))
    {
      var sheetInfo = _sheets[_touchFlippingSheet];
      float velocity = _velocityTracker.GetVelocityMagnitude();
      _velocityTracker.StopTracking();

      int flippingSheet = _touchFlippingSheet;
      // Complete flip
      float diff = Quaternion.Angle(_touchFlipStartRotation, sheetInfo.transform.localRotation);
      // With the defaults, a drag that turned the sheet only 60° but ended at 900 units/s still
      // completes.
      if(diff > _minFlipAngle || velocity > _minFlipSpeed)
      {
        sheetInfo.interpolator = StartInterpolation(sheetInfo, _touchFlipTargetRotation, _touchFlippingSheet, true);

        // A flip that had already turned 130° or more plays no sound here.
        if(diff < 130)
          SoundManager.instance.Play("pageFlip");
      }
      // Cancel flip
      else
      {
        // The sheet returns to whichever side of 90° it lies on now, and _lastVisiblePage follows
        // that side: sheet n resting on the left means sheet n+2 is the right-hand one.
        bool leftFlip = IsFlippedLeft(sheetInfo.transform);
        var targetRotation = leftFlip ? leftPageRotation : rightPageRotation;

        sheetInfo.interpolator = StartInterpolation(sheetInfo, targetRotation, _touchFlippingSheet, true);

        int prevVisiblePage = _lastVisiblePage;
        if(leftFlip)
          _lastVisiblePage = _touchFlippingSheet + 2;
        else
          _lastVisiblePage = _touchFlippingSheet;

        if(prevVisiblePage != _lastVisiblePage)
          onCurrentPageChanged(_lastVisiblePage);
      }

      _touchFlippingSheet = -1;
    }

    // Released even when no sheet was being dragged.
    _touchPointerId = int.MinValue;
  }
  #endregion


  #region Programmatic flipping logic
  /// <summary>
  /// Checks bounds only. FlipForward and the touch path also need the sheet to exist in _sheets.
  /// </summary>
  private bool CanFlipForward(int sheetNumber)
  {
    return sheetNumber <= pageCount;
  }

  private bool CanFlipBackward(int sheetNumber)
  {
    return sheetNumber >= 0;
  }

  /// <summary>
  /// Animates the visible right sheet to the left and advances _lastVisiblePage by 2 at once. This
  /// lets chained calls from OpenPage each pick the next sheet before the earlier flip ends.
  /// </summary>
  public void FlipForward(float delay)
  {
    int sheetNumber = _lastVisiblePage;
    if(sheetNumber > pageCount || !_sheets.ContainsKey(sheetNumber))
      return;

    var info = _sheets[sheetNumber];
    info.interpolator = StartInterpolation(info, leftPageRotation, sheetNumber, false, delay);
    OnSheetFlipStarted(info.transform, sheetNumber);

    _lastVisiblePage += 2; // Update the current pages
    onCurrentPageChanged(_lastVisiblePage);
  }

  /// <summary>
  /// Animates the sheet before the visible one back to the right and makes it the current sheet at
  /// once.
  /// </summary>
  public void FlipBackward(float delay)
  {
    int sheetNumber = _lastVisiblePage - 2;
    if(sheetNumber < 0 || !_sheets.ContainsKey(sheetNumber))
      return;

    var info = _sheets[sheetNumber];
    info.interpolator = StartInterpolation(info, rightPageRotation, sheetNumber, false, delay);
    OnSheetFlipStarted(info.transform, sheetNumber);

    _lastVisiblePage = sheetNumber; // Update the current pages
    onCurrentPageChanged(_lastVisiblePage);
  }
  #endregion


  #region Tween logic
  /// <summary>
  /// isFlippedLeft records which side's content and mirroring were last applied. OnSheetFlip
  /// compares it with the live rotation to detect a crossing of 90°.
  /// </summary>
  private class SheetInfo
  {
    public RectTransform transform;
    public TransformInterpolator interpolator;
    public int sheetNumber;
    public bool isFlippedLeft;

    /// <summary>
    /// Detaches the callbacks before stopping, so the flip-end handler does not run. It then drops
    /// this sheet's entry from the pending list by sheet number.
    /// </summary>
    public void StopInterpolator(List<SheetInfo> pendingPageflips)
    {
      if(interpolator != null)
      {
        interpolator.onTransformationEnd = null;
        interpolator.onTransformationStep = null;
        interpolator.Stop();
        interpolator = null;

        if(pendingPageflips.Count > 0)
          pendingPageflips.RemoveAndGet((s) => s.sheetNumber == sheetNumber);
      }
    }

    public void FinishInterpolation()
    {
      if(interpolator != null)
      {
        interpolator.Finish();
        interpolator = null;
      }
    }

    /// <summary>
    /// Children are mirrored on X while the sheet is on the left.
    /// </summary>
    public void FlipContent(bool toLeft)
    {
      isFlippedLeft = toLeft;

      for(int i = 0; i < transform.childCount; i++)
        transform.GetChild(i).localScale = toLeft ? new Vector3(-1f, 1f, 1f) : Vector3.one;
    }
  }

  /// <summary>
  /// Each started flip is appended to _pendingPageflips. OnSheetFlipped expects flips to end in
  /// that same order and logs an error otherwise.
  /// </summary>
  private TransformInterpolator StartInterpolation(SheetInfo info, Quaternion rotation, int sheetNumber, bool fromTouch, float delay = 0f)
  {
    info.StopInterpolator(_pendingPageflips);

    var interpolator = new TransformInterpolator(info.transform, new DecelerateInterpolator(2f), 1f);
    interpolator.onTransformationStep = (float p) => OnSheetFlip(info.transform, sheetNumber, fromTouch);
    interpolator.onTransformationEnd = () => OnSheetFlipped(info.transform, sheetNumber);
    interpolator.TransformRotation(rotation, -delay);

    _pendingPageflips.Add(info);

    return interpolator;
  }

  /// <summary>
  /// Moves the sheet into the flipper and makes sure the sheet it will uncover exists: sheet n-2 on
  /// the left for a backward flip, sheet n+2 on the right for a forward one. A dragged sheet is
  /// drawn above the other turning sheets; animated ones go underneath.
  /// </summary>
  private void OnSheetFlipStarted(RectTransform sheet, int sheetNumber)
  {
    sheet.SetParent(_flipper);

    bool left = IsFlippedLeft(sheet);
    if(left)
    {
      // prePrevSheetNumber + 1 is an odd, left-side page, so AddSheet builds sheet sheetNumber - 2
      // already turned to the left.
      int prePrevSheetNumber = sheetNumber - 2;
      if(prePrevSheetNumber >= 0)
        AddSheet(prePrevSheetNumber + 1);
    }
    else
    {
      int nextSheetNumber = sheetNumber + 2;
      if(nextSheetNumber < pageCount)
        AddSheet(nextSheetNumber);
    }

    if(sheetNumber == _touchFlippingSheet)
      sheet.SetAsLastSibling();
    else
      sheet.SetAsFirstSibling();

    _flipper.SetAsLastSibling();

    if (onSheetFlipStarted != null)
      onSheetFlipStarted(sheetNumber);
  }

  /// <summary>
  /// Runs on every animation step and drag move, but acts only when the sheet crosses 90°. It then
  /// loads the other face's content, mirrors it and brings the sheet to the front. Only
  /// programmatic flips play the sound here.
  /// </summary>
  private void OnSheetFlip(RectTransform sheet, int sheetNumber, bool fromTouch)
  {
    if(!_sheets.ContainsKey(sheetNumber))
      return;

    var info = _sheets[sheetNumber];
    bool left = IsFlippedLeft(sheet);
    if(left && !info.isFlippedLeft)
    {
      sheet.SetAsLastSibling();
      OnPageVisible(sheet, sheetNumber + 1);
      info.FlipContent(left);

      if(!fromTouch)
        SoundManager.instance.Play("pageFlip");
    }
    else if(!left && info.isFlippedLeft)
    {
      sheet.SetAsLastSibling();
      OnPageVisible(sheet, sheetNumber);
      info.FlipContent(left);

      if(!fromTouch)
        SoundManager.instance.Play("pageFlip");
    }
  }

  /// <summary>
  /// Removes the oldest pending flip and checks that it is this sheet. It then recycles the sheet
  /// now covered, snaps this one to its exact resting rotation and restores interaction when
  /// nothing else is turning.
  /// </summary>
  private void OnSheetFlipped(RectTransform sheet, int sheetNumber)
  {
    if(!_sheets.ContainsKey(sheetNumber))
      return;

    var info = _sheets[sheetNumber];
    if(_pendingPageflips.Count == 0 || _pendingPageflips.RemoveAndGet(0) != info)
      Debug.LogError("Incorrect page flip order!!");

    bool left = IsFlippedLeft(sheet);

    // It is no longer visible, so reuse it by replacing it with the other sheet info
    if(left && sheetNumber > 0)
      RemoveSheet(sheetNumber - 2);
    else if(!left && sheetNumber < pageCount)
      RemoveSheet(sheetNumber + 2);

    sheet.SetParent(transform);
    SetBookSide(info, left);

    if (onSheetFlipFinished != null)
      onSheetFlipFinished(sheetNumber);

    if(!interactable && !isFlippingPage)
      interactable = true;
  }

  /// <summary>
  /// Sets the resting rotation, puts left sheets first and right sheets last among siblings, and
  /// keeps the flipper drawn above both.
  /// </summary>
  private void SetBookSide(SheetInfo sheetInfo, bool isLeft)
  {
    var onSheet = sheetInfo.transform;

    if(isLeft)
    {
      onSheet.localRotation = leftPageRotation;
      onSheet.SetAsFirstSibling();
    }
    else
    {
      onSheet.localRotation = rightPageRotation;
      onSheet.SetAsLastSibling();
    }

    sheetInfo.FlipContent(isLeft);

    _flipper.SetAsLastSibling();
  }
  #endregion


  #region Logic
  /// <summary>
  /// Odd pages are left faces, so page 5 maps to sheet 4, and page 4 also maps to sheet 4.
  /// </summary>
  private int VisiblePageToSheetNumber(int visiblePage)
  {
    return (IsLeftPage(visiblePage) ? (visiblePage - 1) : visiblePage);
  }

  private int SheetNumberToVisiblePage(RectTransform sheet, int sheetNumber)
  {
    return (IsFlippedLeft(sheet) ? sheetNumber + 1 : sheetNumber);
  }

  private bool IsLeftPage(int visiblePage)
  {
    return (visiblePage % 2 == 1);
  }

  /// <summary>
  /// Takes a pooled sheet for the sheet containing visiblePage, fills it with that page and places
  /// it on the page's side. An existing sheet is left untouched.
  /// </summary>
  private void AddSheet(int visiblePage)
  {
    int sheetNumber = VisiblePageToSheetNumber(visiblePage);
    if(_sheets.ContainsKey(sheetNumber))
      return;

    RectTransform container = ObjectPool.GetObject(Prefabs.UI_NEWSPAPER_SHEET).transform as RectTransform;
    container.gameObject.SetActive(true);
    container.SetParent(transform, false);
    LayoutSheet(container);
    container.localRotation = IsLeftPage(visiblePage) ? leftPageRotation : rightPageRotation;

    OnPageVisible(container, visiblePage);

    var info = new SheetInfo()
    {
      transform = container,
      sheetNumber = sheetNumber
    };
    _sheets[sheetNumber] = info;

    SetBookSide(info, IsLeftPage(visiblePage));
  }

  /// <summary>
  /// Stretches the sheet over the right half of the book with its pivot on the left edge, so Y
  /// rotation hinges on the spine.
  /// </summary>
  private void LayoutSheet(RectTransform sheet)
  {
    sheet.anchorMin = new Vector2(0.5f, 0);
    sheet.anchorMax = Vector2.one;

    sheet.pivot = new Vector2(0, 0.5f);
    sheet.anchoredPosition = Vector2.zero;

    sheet.localScale = Vector3.one;
  }

  /// <summary>
  /// Returns the content children to the pool first, then the sheet itself.
  /// </summary>
  private void RemoveSheet(int sheetNumber)
  {
    if(sheetNumber > pageCount || !_sheets.ContainsKey(sheetNumber))
      return;

    SheetInfo sheet = _sheets[sheetNumber];
    _sheets.Remove(sheetNumber);

    sheet.StopInterpolator(_pendingPageflips);

    Transform content = sheet.transform.Find("Content");
    for(int i = content.childCount - 1; i >= 0; i--)
      ObjectPool.Dispose(content.GetChild(i).gameObject);

    ObjectPool.Dispose(sheet.transform.gameObject);
  }

  /// <summary>
  /// Fills the content with the front cover for page 0, the back cover for the last page, or
  /// otherwise the page's slice of adapter items, reusing cells when the adapter allows. Locked
  /// pages show the Lock child and fade the content to 0.3 alpha.
  /// </summary>
  private void OnPageVisible(RectTransform sheet, int page)
  {
    if(_adapter == null)
      return;

    // Content
    RectTransform content = sheet.Find("Content") as RectTransform;

    // Page is locked flag
    bool locked = _adapter.IsPageLocked(page);
    sheet.Find("Lock").gameObject.SetActive(locked);
    content.GetComponent<CanvasGroup>().alpha = locked ? 0.3f : 1f;

    // Front cover
    if(page == 0)
    {
      CleanupSheet(content);

      RectTransform frontCover = _adapter.GetFrontPage().transform as RectTransform;
      LayoutCoverPage(content, frontCover);
      _adapter.PrepareFrontPage(frontCover);

      sheet.Find("Number").GetComponentInChildren<UnityEngine.UI.Text>().text = null;
    }
    // Back cover
    else if(page == pageCount && pageCount % 2 != 0)
    {
      CleanupSheet(content);

      GameObject backPage = _adapter.GetBackPage();
      if(backPage != null)
      {
        RectTransform backCover = backPage.transform as RectTransform;
        LayoutCoverPage(content, backCover);
        _adapter.PrepareBackPage(backCover);

        sheet.Find("Number").GetComponentInChildren<UnityEngine.UI.Text>().text = null;
      }
      else
        sheet.Find("Number").GetComponentInChildren<UnityEngine.UI.Text>().text = page.ToString();
    }
    // Normal pages
    else
    {
      // Page number
      sheet.Find("Number").GetComponentInChildren<UnityEngine.UI.Text>().text = page.ToString();

      // Page 1 is the first item page. With a 2x2 grid, page 1 shows items 0..3 and page 3 shows
      // items 8..11, capped at GetCount.
      int pageSize = _rows * _columns;
      int from = (page * pageSize) - pageSize;
      int to = Math.Min(from + pageSize, _adapter.GetCount());
      int cellIndex = -1;
      ListItem item;
      for(int i = from; i < to; i++)
      {
        cellIndex = i % pageSize;

        item = null;
        // Each cell index reuses the child at the same position when one exists. A view the
        // adapter rejects is disposed and a fresh one is requested.
        if(cellIndex < content.childCount)
        {
          item = content.GetChild(cellIndex).GetComponent<ListItem>();
          if(item == null || !_adapter.CanReuseView(item, i))
          {
            ObjectPool.Dispose(content.GetChild(cellIndex).gameObject);
            item = null;
          }
        }

        item = _adapter.GetView(i, item);

        // Layout the item in the sheet
        LayoutItem(content, item, cellIndex);
      }

      // Disposes cells past the last one filled. If no items fell on this page, cellIndex stays -1
      // and every cell is removed.
      CleanupSheet(content, cellIndex);
    }
  }

  /// <summary>
  /// Disposes children above index toBeLeft, working from the end. The default of -1 clears every
  /// child.
  /// </summary>
  private void CleanupSheet(RectTransform container, int toBeLeft = -1)
  {
    int childCount = container.childCount;
    for(int i = childCount - 1; i > toBeLeft; i--)
      ObjectPool.Dispose(container.GetChild(i).gameObject);
  }

  /// <summary>
  /// Stretches the cover content to fill the container.
  /// </summary>
  private void LayoutCoverPage(RectTransform container, RectTransform content)
  {
    content.gameObject.SetActive(true);
    content.SetParent(container, false);

    content.pivot = new Vector2(0.5f, 0.5f);
    content.anchorMin = Vector2.zero;
    content.anchorMax = Vector2.one;
    content.anchoredPosition = Vector2.zero;
  }

  /// <summary>
  /// Places a cell by index in row-major order from the top left. Example: a container 800 wide
  /// with 2 columns and spacing 10 gives width 390, and index 3 is row 1, column 1. That cell gets
  /// x = 585, and y = -1.5 item heights minus one spacing.
  /// </summary>
  private void LayoutItem(RectTransform container, ListItem item, int index)
  {
    item.gameObject.SetActive(true);
    item.transform.SetParent(container, false);
    RectTransform itemRT = item.transform as RectTransform;
    
    itemRT.pivot = new Vector2(0.5f, 0.5f);
    itemRT.anchorMin = Vector2.up; // Top left
    itemRT.anchorMax = Vector2.up; // Top left

    float itemWidth = container.rect.width / _columns - _spacing * (_columns - 1);
    float itemHeight = container.rect.height / _rows - _spacing * (_rows - 1);
    itemRT.sizeDelta = new Vector2(itemWidth, itemHeight);

    int row = index / _columns;
    int column;

    // If the parent is flipped to the left, reorder the items so that the item that should be in the top right corner goes on the top left corner
    if(IsFlippedLeft(container.parent as RectTransform))
      column = (_columns - 1) - (index % _columns);
    else
      column = index % _columns;

    itemRT.anchoredPosition = new Vector2((itemWidth * column) + (itemWidth / 2),
                                          (itemHeight * -row) - (itemHeight / 2) - (row > 0 ? _spacing : 0));
  }
  #endregion


  #region Utils
  /// <summary>
  /// Any Y Euler angle above 90° counts as the left side.
  /// </summary>
  public bool IsFlippedLeft(Transform sheet)
  {
    return sheet.localEulerAngles.y > 90;
  }

  public RectTransform GetFirstVisibleSheet()
  {
    if(_sheets.Count > 0)
      return _sheets.MinT((pair) => pair.Key).Value.transform;

    return null;
  }

  /// <summary>
  /// Returns the sheet holding the page, whichever face it shows, or null if that sheet is not
  /// built.
  /// </summary>
  public RectTransform GetPage(int page)
  {
    int sheet = VisiblePageToSheetNumber(page);
    if(_sheets.ContainsKey(sheet))
      return _sheets[sheet].transform;

    return null;
  }
  #endregion


  #region Adapter
  /// <summary>
  /// Supplies covers, item views and lock state. Item count and views come from the RecyclerAdapter
  /// base through GetCount and GetView, and only the two front-page members must be overridden.
  /// </summary>
  public abstract class BookAdapter : RecyclerAdapter
  {
    public abstract GameObject GetFrontPage();
    public abstract void PrepareFrontPage(RectTransform page);

    /// <summary>
    /// Returning null keeps the last page as a numbered page rather than a cover.
    /// </summary>
    public virtual GameObject GetBackPage()
    {
      return null;
    }

    public virtual void PrepareBackPage(RectTransform page)
    {
    }

    public virtual bool CanReuseView(ListItem view, int position)
    {
      return true;
    }

    // If you need to change the content page's layout based on any given condition
    public virtual void OnSheetContentLayout(RectTransform sheet)
    {
    }

    public virtual bool IsPageLocked(int page)
    {
      return false;
    }
  }
  #endregion
}
