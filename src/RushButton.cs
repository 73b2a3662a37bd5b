/*
 * A button that spends a gem price to rush something. Setting rushPriceAmount creates or updates
 * the price and, once Awake has found the text and icon, refreshes them. Awake reapplies a price
 * that was set before it ran. A click does nothing when canRush refuses, when no onRush handler is
 * set, or when Spend fails. Otherwise the price is confirmed here unless useConfirmablePrice is
 * set, and is then passed to onRush.
 */
using System;
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class RushButton : MonoBehaviour
{
	public Action<ProductCount> onRush;
	public Func<bool> canRush;
	
	private Transform _watchAdImage;
	
	
	private Button _button;
	private Text _rushPriceText;
	private Image _rushPriceIcon;
	private RushPrice _rushPrice;

	private class RushPrice : ConfirmableProductCount
	{
		public RushPrice(int amount) : base(new Gems(), amount)
		{
		}

		public int amount
		{
			get { return count; }
			set { count = value; }
		}
	}
	
	public bool useConfirmablePrice { get; set; } // If false, Confirm() is called implicitly.

	public ProductCount rushPrice { get { return _rushPrice; } }

	public int rushPriceAmount
	{
		get { return _rushPrice.amount; }
		set
		{
			if (_rushPrice == null)
				_rushPrice = new RushPrice(value);
			else
				_rushPrice.amount = value;

			if (_rushPriceText != null)
			{
				_rushPriceText.text = _rushPrice.amount.ToString();
				UIController.DisplaySprite(_rushPrice.type, _rushPriceIcon);
			}
		}
	}

	public Button button { get { return _button; } }

	void Awake()
	{
		_button = GetComponentInChildren<Button>();
		_button.onClick.SetListener(OnClick);
		// Two prefab layouts are supported, with the price labels either directly under Background
		// or under Button/Background.
		if (transform.Find("Background") == null)
		{
			_rushPriceText = transform.Find("Button/Background/Text").GetComponent<Text>();
			_rushPriceIcon = transform.Find("Button/Background/Image").GetComponent<Image>();
		}
		else
		{
			_rushPriceText = transform.Find("Background/Text").GetComponent<Text>();
			_rushPriceIcon = transform.Find("Background/Image").GetComponent<Image>();
		}

		if (_rushPrice != null) rushPriceAmount = _rushPrice.amount;
	}

	void OnClick()
	{
		if (canRush != null && !canRush())
			return;
		// _rushPrice is dereferenced here, so an amount must be set before the first click.
		if (onRush == null || !_rushPrice.Spend()) return;
		if (!useConfirmablePrice)
			_rushPrice.Confirm();
		onRush(_rushPrice);
	}
}
