/*
 * Lays out a scrolling grid and reuses child objects so that only items near the visible area
 * exist. SetAdapter attaches a data source, whose onDataSetChanged callback only sets a flag.
 * Dimension changes also just set a flag, and Update consumes both each frame. Layout recomputes
 * cell size, column count and content size; smooth scrolling then moves the content. When the
 * transform has moved, the visible index range is computed, and children are rotated, refilled
 * through the adapter and positioned. The parent rect acts as the visible mask. In horizontal
 * orientation, "rows" run along the scroll axis and "columns" stack vertically.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

[ExecuteInEditMode]
public class RecyclerLayout : UIBehaviour
{
	public int columnCount = 2;
	public Vector2 cellSize = new Vector2(0, 40);

	/// <summary>
	/// Effective count used by all index math. columnCount is only the requested value used when
	/// the cell size along that axis is not fixed.
	/// </summary>
	private int _columns = 2;

	[SerializeField] private Orientation _orientation = Orientation.Vertical;
	[SerializeField] private int _rowSpacing = 0;
	[SerializeField] private int _columnSpacing = 0;
	[SerializeField] private int _horizontalPadding = 0;

	private float _cellWidth;
	private float _cellHeight;

	private RectTransform _mask;
	private ScrollRect _scrollRect;
	private bool _smoothScroll;
	private Vector2 _targetPosition;

	private int _previousChildCount;
	/// <summary>
	/// -1 means no range has been recorded yet. RearrangeRows skips rotation in that state, and
	/// IsVisible is false for every valid position.
	/// </summary>
	private int _previousFirstVisiblePosition = -1;
	private int _previousLastVisiblePosition = -1;
	private bool _dataSetChanged;
	private bool _layoutDirty;

	private RecyclerAdapter _adapter;
	public RecyclerAdapter adapter { get { return _adapter; } }

	private InputModule _inputModule;

	public event Action onLayout;

	protected override void Awake()
	{
		base.Awake();
		Init();
		// Static event, so OnDestroy must unsubscribe to stop a destroyed layout from being
		// called.
		InputModule.onInputStart += OnInputStart;
	}

	protected override void OnDestroy()
	{
		base.OnDestroy();
		InputModule.onInputStart -= OnInputStart;
	}

	private void Init()
	{
		_mask = transform.parent as RectTransform;
		_scrollRect = GetComponentInParent<ScrollRect>();

		_previousFirstVisiblePosition = -1;
		_previousLastVisiblePosition = -1;

		// The input module is only read in play mode, because the component also runs in edit
		// mode.
		if (Application.isPlaying)
			_inputModule = (InputModule) EventSystem.current.currentInputModule;
	}

	public void SetAdapter(RecyclerAdapter adapter)
	{
		// The old adapter's callback is cleared and its children are removed, so its views are not
		// handed to the new adapter.
		if (_adapter != null)
		{
			_adapter.onDataSetChanged = null;
			RemoveAllChildren();
		}

		_adapter = adapter;
		if (_adapter != null)
		{
			_adapter.onDataSetChanged = OnDataSetChanged;
		}

		// Forcing hasChanged and the data-changed flag makes the next Update refill the children
		// even if nothing scrolled.
		transform.hasChanged = true;
		Layout();
		OnDataSetChanged();
	}

	private void OnDataSetChanged()
	{
		_dataSetChanged = true;
	}

	private void RemoveAllChildren()
	{
		for (int i = transform.childCount - 1; i >= 0; i--)
		{
			if (Application.isPlaying)
				ObjectPool.Dispose(transform.GetChild(i).gameObject);
			else
				DestroyImmediate(transform.GetChild(i).gameObject);
		}
	}

	private void OnInputStart(int pointerId)
	{
		// A new touch on the scroll rect cancels a running smooth scroll, so the lerp does not
		// fight the user's drag.
		if (_smoothScroll && _inputModule.HasUIInput(_scrollRect.transform as RectTransform))
		{
			_smoothScroll = false;
		}
	}

	protected override void OnRectTransformDimensionsChange()
	{
		base.OnRectTransformDimensionsChange();
		_layoutDirty = true;
	}

	public void Refresh()
	{
		// Re-reads the mask and scroll rect and clears the recorded range, so the next refill does
		// no rotation.
		Init();
	}

	public enum Orientation {
		Vertical,
		Horizontal
	};
	
	/// <summary>
	/// Centers the row holding position in the mask. Example: vertical, 2 columns, cell height 40,
	/// no spacing, mask height 200, position 10 gives row 5. That makes y 200 and a target of 200 -
	/// 100 + 20 = 120, clamped to [0, layoutHeight - maskHeight]. The horizontal target is only
	/// clamped at 0.
	/// </summary>
	public void ScrollToPosition(int position, bool smooth = true)
	{
		int row = GetRow(position);
		RectTransform t = transform as RectTransform;
		Vector2 targetPo = t.anchoredPosition;
			
		if(_orientation == Orientation.Vertical)
		{
			float y = row * (_cellHeight + _rowSpacing);
			targetPo.y = Mathf.Clamp(y - maskHeight * 0.5f + _cellHeight * 0.5f, 0, layoutHeight - maskHeight);
		}
		else
		{
			float x = row * (_cellWidth + _rowSpacing);
			targetPo.x = -Mathf.Max(0, x - maskWidth * 0.5f + _cellWidth * 0.5f);
		}
		
		_smoothScroll = smooth;
		if (smooth)
		{
			_targetPosition = targetPo;
		}
		else
		{
			t.anchoredPosition = targetPo;
		}
	}

	/// <summary>
	/// Relies on children being ordered by data position starting at the first visible position,
	/// which Update and RearrangeRows maintain.
	/// </summary>
	public Transform GetElementAt(int position)
	{
		if (IsVisible(position))
			return transform.GetChild(position - _previousFirstVisiblePosition);
		return null;
	}

	public Transform GetElement(Predicate<ListItem> predicate)
	{
		foreach (Transform t in transform)
			if (predicate.Invoke(t.GetComponent<ListItem>()))
				return t;
		return null;
	}

	public bool IsVisible(int position)
	{
		return position >= _previousFirstVisiblePosition && position <= _previousLastVisiblePosition;
	}

	void Layout()
	{
		RectTransform rt = transform as RectTransform;
		Vector2 size = Vector2.zero;
		// Forced to at least 1 to keep GetRow and GetColumn from dividing by zero.
		if (columnCount <= 0)
			columnCount = 1;


		if (_orientation == Orientation.Vertical)
		{
			float layoutWidth = this.layoutWidth;
			if (layoutWidth <= 0)
				return;

			_cellHeight = cellSize.y;

			if (cellSize.x > 0)
			{
				// Fixed cell width.
				_cellWidth = cellSize.x;

				// Column count is floor(width / (cell + spacing)), plus one more if that many
				// spacings and one extra cell still fit, since the last cell needs no trailing
				// spacing. Example: width 320, cell 100, spacing 10 gives 2, then 20 + 300 <= 320
				// gives 3.
				int columns = (int) (layoutWidth / (cellSize.x + _columnSpacing));
				if (columns * _columnSpacing + (columns + 1) * _cellWidth <= layoutWidth)
					columns++;
				SetColumnCount(Mathf.Max(1, columns));
			}
			else
			{
				SetColumnCount(columnCount);

				// Fixed column count.
				float cellWidth = layoutWidth / _columns - (_columnSpacing * (columnCount - 1));
				// A change in computed width marks the data as changed, so visible children are
				// laid out again at the new size.
				_dataSetChanged |= cellWidth > 0 && cellWidth != _cellWidth;
				_cellWidth = cellWidth;
			}

			// Content length is the rows plus one spacing per row and one extra. Example: 5 items,
			// 2 columns gives 3 rows, and with height 40 and spacing 4 that is 120 + 16 = 136.
			size.y = GetRowCount() * _cellHeight + (GetRowCount() + 1) * _rowSpacing;
			// A negative sizeDelta on the stretched axis makes the content narrower than its
			// parent by the padding.
			size.x = -_horizontalPadding;
		}
		else
		{
			float layoutHeight = this.layoutHeight;
			if (layoutHeight < 0)
				return;

			_cellWidth = cellSize.x;
			if (cellSize.y > 0)
			{
				// Fixed cell height.
				SetColumnCount((int) Mathf.Max(1, layoutHeight / cellSize.y));
				_cellHeight = cellSize.y;
			}
			else
			{
				SetColumnCount(columnCount);

				// Fixed column count.
				_cellHeight = layoutHeight / _columns;
			}

			size.x = GetRowCount() * _cellWidth + (GetRowCount() + 1) * _rowSpacing;
			size.y = -_horizontalPadding;
		}
		
		if (size != rt.sizeDelta)
		{
			if(_orientation == Orientation.Vertical)
			{
				// Vertical: stretched along the top edge, with a top pivot so height grows
				// downward. Horizontal: stretched along the left edge, with a top-left pivot so
				// width grows rightward.
				rt.pivot = new Vector2(0.5f, 1f);
				rt.anchorMin = Vector2.up;
				rt.anchorMax = Vector2.one;
			}
			else
			{
				rt.anchorMin = Vector2.zero;
				rt.anchorMax = Vector2.up;
				rt.pivot = Vector2.up;
			}
			rt.sizeDelta = size;
		}


		if (onLayout != null)
			onLayout();
	}

	void SetColumnCount(int count)
	{
		// A column change hides every child so that none keeps a stale position.
		if (_columns != count)
			OnColumnCountChanged();
		_columns = count;
	}

	void OnColumnCountChanged()
	{
		foreach (Transform t in transform)
			t.gameObject.SetActive(false);
	}

	void Update()
	{
		if (_layoutDirty)
		{
			Layout();
			_layoutDirty = false;
		}

		// Perform scrolling.
		if(_smoothScroll)
		{
			RectTransform t = this.transform as RectTransform;
			// Each frame moves 10% of the remaining distance and stops once within 0.01 units.
			if(Vector2.Distance(_targetPosition, t.anchoredPosition) < 0.01f)
			{
				_smoothScroll = false;
			}
			else
			{
				t.anchoredPosition = Vector2.Lerp(t.anchoredPosition, _targetPosition, 0.1f);
			}
		}

		// Scrolling moves the anchored position, which sets hasChanged. Visible children are
		// therefore only recomputed after movement or a forced refresh.
		if (transform.hasChanged)
		{
			int firstVisiblePosition = GetFirstVisiblePosition();
			int lastVisiblePosition = GetLastVisiblePosition();
			// With no items both positions come out negative, all children are hidden, and
			// hasChanged stays set.
			if (firstVisiblePosition < 0 || lastVisiblePosition < 0)
			{
				foreach (Transform t in transform)
					t.gameObject.SetActive(false);
				return;
			}
			
			// If the visible positions have changed, rearrange rows.
			if (_dataSetChanged
			    || firstVisiblePosition != _previousFirstVisiblePosition
			    || lastVisiblePosition != _previousLastVisiblePosition)
			{
				RearrangeRows(firstVisiblePosition);


				int dataCount = GetDataCount();
				// Child index = data position - first visible, so children map onto data in order.
				// The loop stops at the first row past the last visible row, or when no view is
				// produced.
				for (int i = firstVisiblePosition; i < dataCount; i++)
				{
					int childIndex = i - firstVisiblePosition;

					int row = GetRow(i);
					int column = GetColumn(i);
					// IsRowVisible returns true while there are no children, so the first item is
					// always created.
					if (!IsRowVisible(row))
						break;

					ListItem view = null;
					if (childIndex < transform.childCount)
						view = transform.GetChild(childIndex).GetComponent<ListItem>();

					// Get the view representing the item.
					if (_adapter != null)
						view = _adapter.GetView(i, view);

					if (view == null)
						break;

					view.index = i;

					// Position.
					LayoutChild(view.rectTransform, row, column);
				}

				// Children whose index lies past the end of the data are hidden.
				for (int c = dataCount - firstVisiblePosition; c < transform.childCount; c++)
					transform.GetChild(c).gameObject.SetActive(false);
			}

			transform.hasChanged = false;
			_previousFirstVisiblePosition = firstVisiblePosition;
			_previousLastVisiblePosition = lastVisiblePosition;
			_dataSetChanged = false;
		}
	}

	/// <summary>
	/// Moves one child from one end to the other for each position the first visible index moved,
	/// then hides it until refilled. Example: first visible going from 4 to 6 moves two children
	/// from the front to the back.
	/// </summary>
	private void RearrangeRows(int firstVisiblePosition)
	{
		if (_previousFirstVisiblePosition == -1 || transform.childCount == 0)
			return;

		int deltaRowIndex = (firstVisiblePosition - _previousFirstVisiblePosition);
		bool scrollingDown = deltaRowIndex > 0;
		int rows = Mathf.Abs(deltaRowIndex);
		for (int i = 0; i < rows; i++)
		{
			Transform child;
			if (scrollingDown)
			{
				child = transform.GetChild(0);
				child.SetAsLastSibling();
			}
			else
			{
				child = transform.GetChild(transform.childCount - 1);
				child.SetAsFirstSibling();
			}

			child.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Anchored at the top-left corner. Pivot terms are added so that a child with any pivot fills
	/// exactly its cell.
	/// </summary>
	private void LayoutChild(RectTransform child, int row, int column)
	{
		if (child.parent != transform)
			child.SetParent(transform, false);
		
		child.gameObject.SetActive(true);
		child.anchorMin = Vector2.up;
		child.anchorMax = Vector2.up;
		
		float totalRowSpacing = TotalSpacingForRow(row);
		float columnSpacing = _columnSpacing * (column - 1);
		
		if(_orientation == Orientation.Vertical)
		{
			child.anchoredPosition = new Vector2(
				CalculateRowOffset(layoutWidth, _cellWidth, column) + _cellWidth * child.pivot.x + columnSpacing,
				_cellHeight * -row - _cellHeight * (1 - child.pivot.y) - totalRowSpacing
				);
		}
		else
		{
			child.anchoredPosition = new Vector2(
				_cellWidth * row + _cellWidth * child.pivot.x + totalRowSpacing,
				-CalculateRowOffset(layoutHeight, _cellHeight, column) - _cellHeight * (1 - child.pivot.y)
				);
		}
		
		child.sizeDelta = new Vector2(_cellWidth, _cellHeight);
	}
	
	/// <summary>
	/// Splits leftover space into equal gaps around the columns. Example: width 300, cell 80, 3
	/// columns gives an offset of 60 / 4 = 15, so column 1 starts at 30 + 80 = 110.
	/// </summary>
	private float CalculateRowOffset(float stretchArea, float cellDimension, int column)
	{
		float offset = (stretchArea - (cellDimension * _columns)) / (_columns + 1);
		return offset * (column + 1) + (cellDimension * column);
	}
	
	/// <summary>
	/// One spacing before this row plus one per earlier row.
	/// </summary>
	private float TotalSpacingForRow(int row)
	{
		return _rowSpacing * (row + 1);
	}

	private int GetDataCount()
	{
		if (_adapter != null)
			return _adapter.GetCount();

		// Without an adapter, the existing children are treated as the data.
		return transform.childCount;
	}

	int GetRowCount()
	{
		// Rounds up, so 5 items in 2 columns make 3 rows.
		return Mathf.CeilToInt(1f * GetDataCount() / _columns);
	}

	float GetScrollY()
	{
		RectTransform layout = transform as RectTransform;
		return layout.anchoredPosition.y;
	}

	float GetScrollX()
	{
		RectTransform layout = transform as RectTransform;
		// Negated because the content moves left as the view scrolls right.
		return -layout.anchoredPosition.x;
	}

	int GetFirstVisiblePosition()
	{
		return GetFirstVisibleRow() * _columns;
	}

	int GetLastVisiblePosition()
	{
		// Takes the first position of the row after the last visible row, capped at the last data
		// index. Example: 2 columns, last row 3 gives 8, or 6 when there are 7 items.
		return Mathf.Min(GetDataCount() - 1, (GetLastVisibleRow() + 1) * _columns);
	}

	int GetFirstVisibleRow()
	{
		if(_orientation == Orientation.Vertical)
			return Mathf.Clamp((int) (GetScrollY() / (_cellHeight + _rowSpacing)), 0, GetRowCount() - 1);
		else
			return Mathf.Clamp((int) (GetScrollX() / (_cellWidth + _rowSpacing)), 0, GetRowCount() - 1);
	}

	int GetLastVisibleRow()
	{
		if(_orientation == Orientation.Vertical)
		{
			// The far edge of the mask is divided by the row pitch and rounded up, so a partly
			// shown row counts as visible.
			float y = GetScrollY() + _mask.rect.height;
			return Mathf.Clamp(Mathf.CeilToInt(y / (_cellHeight + _rowSpacing)), 0, GetRowCount() - 1);
		}
		else
		{
			float x = GetScrollX() + _mask.rect.width;
			return Mathf.Clamp(Mathf.CeilToInt(x / (_cellWidth + _rowSpacing)), 0, GetRowCount() - 1);
		}
	}

	bool IsRowVisible(int row)
	{
		if (transform.childCount == 0)
			return true;

		return row <= GetLastVisibleRow();
	}

	int GetColumn(int index) { return index % _columns; }

	int GetRow(int index) { return index / _columns; }

	/// <summary>
	/// Rounded to whole units, so fractional size jitter does not alter the cell width that Layout
	/// compares.
	/// </summary>
	public float layoutWidth { get { return Mathf.Round((transform as RectTransform).rect.size.x); } }

	public float layoutHeight { get { return Mathf.Round((transform as RectTransform).rect.size.y); } }

	public float maskWidth { get { return _mask.rect.size.x; } } 

	public float maskHeight { get{ return _mask.rect.size.y; } }
}
