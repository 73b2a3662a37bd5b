/*
 * Pairs a product with a signed count, used for prices, rewards and removals. It forwards spending
 * and collecting to its product, fires a collected event on success, and animates the result
 * toward the HUD, splitting special products into several sprites. Coin and experience values are
 * derived on demand, and the pair is saved as the type's short name followed by the count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ProductCount : IComparable, SerializableObject {
	public int coinsValue {
		get { return _product.GetSellPrice() * _count; }
	}
	
	public int expValue {
		get { return _product.GetExpPoints() * _count; }
	}
	
	public Product product {
		get {
			return _product;
		}
	}
	
	public Type type {
		get {
			return _product.GetType();
		}
	}
	
	public int count {
		get {
			return _count;
		}
		protected set {
			_count = value;
		}
	}
	
	public bool collectWithSpecialAnimation {
		get; 
		private set;
	}
	
	private Product _product;
	private int _count;
	
	public ProductCount() {
	}
	
	/// <summary>
	/// The type must derive from Product; otherwise the as-cast leaves the product null.
	/// </summary>
	public ProductCount(Type t, int count)
		: this(Activator.CreateInstance(t) as Product, count) { 
	}

	public ProductCount(Product p, int count) {
		_product = p;
		_count = count;
	}
	
	public static ProductCount Coins(int count){
		return new ProductCount(new Coins(), count);
	}
	
	public static ProductCount Gems(int count){
		return new ProductCount(new Gems(), count);
	}
	
	public static ProductCount Exp(int count){
		return new ProductCount(new Experience(), count);
	}
	
	public static ProductCount FromParams(Dictionary<string, object> param){
		// Only the first key is read: its name gives the type and its value the count.
		string typeName = param.Keys.First();
		return new ProductCount(Type.GetType(typeName), Utils.Cast<int>(param[typeName]));
	}
	
	public ProductCount WithSpecialAnimation(){
		// Returns this so the call can be chained after construction.
		collectWithSpecialAnimation = true;
		return this;	
	}
	
	public virtual string FormatCount() {
		return _product.FormatCount(count);
	}

	public bool HasEnough() {
		return _count <= _product.GetStorageCount();
	}

	public bool CanSpend() {
		return _count <= _product.GetStorageCount();
	}

	public virtual bool Spend() {
		return _product.Spend(_count);
	}
	
	public bool CanCollect() {
		return product.CanCollect(count);
	}

	public virtual bool Collect() {
		if(_product.Collect(_count)){
			Events.Trigger(GameEvent.Type.PRODUCT_COLLECTED, this);
			return true;
		}
		return false;
	}
	
	public bool CollectAndAnimate() {
		return CollectAndAnimate (Input.mousePosition);
	}
	
	public virtual bool CollectAndAnimate(Vector3 productPosition, bool isWorldPoint = false) {
		if (Collect()) {
			Animate(productPosition, isWorldPoint);		
			return true;
		}
		return false;
	}
	
	public void Animate(Vector3 productPosition, bool isWorldPoint = false) {
		Vector3 animationEnd = productPosition;
		// Special products are split unless flagged by WithSpecialAnimation: 23 gems give 20
		// sprites of 1 plus one of 3, and 100 coins give 5 sprites of 20.
		if (product is SpecialProduct && !collectWithSpecialAnimation) {
			int numberOfSprites = ((SpecialProduct)product).GetNumberOfSprites(count);
			int mod = count % numberOfSprites;
			int perAnim = Mathf.FloorToInt(count / (numberOfSprites * 1f));
			for (int i = 0; i < numberOfSprites; i++) {
				Action<ProductCount, Vector3> callback = null;
				// Only the first sprite gets the callback, so the +count toast appears once.
				if (i == 0) {
					callback = OnCollectAnimationShown;
				}
				animationEnd = UIController.hudItemAnimator.AnimateItem(new ProductCount(_product, perAnim), productPosition, isWorldPoint, callback);
			} 
			if (mod > 0) {
				animationEnd = UIController.hudItemAnimator.AnimateItem(new ProductCount(_product, mod), productPosition, isWorldPoint);
			}
		}
		else {
			animationEnd = UIController.hudItemAnimator.AnimateItem(this, productPosition, isWorldPoint, OnCollectAnimationShown);
		}
	}

	private void OnCollectAnimationShown(ProductCount pc, Vector3 position){
		// Shows the whole count, not the count of the sprite that arrived.
		ToastMessage.Create(string.Format("+{0}", count), t => {
			Vector3 p = position;
			t.fontSize = 12;
			t.Show(p);	
		});
	}
	
	public int CompareTo(object obj) {
		// The operands are reversed, so sorting puts larger counts first.
		return ((ProductCount)obj).count.CompareTo(_count);
	}

	public override bool Equals(object obj) {
		if (obj is ProductCount) {
			ProductCount pc = obj as ProductCount;
			return _product.Equals(pc._product) && _count == pc._count;
		}
		return false;
	}

	public override int GetHashCode() {
		// Any pair with a count of 0 hashes to 0.
		return _product.GetHashCode() * 17 * _count;
	}
	
	public void WriteState(ES2Writer writer) {
		// ReadState must read in the same order: name first, then count.
		writer.Write(type.Name);
		writer.Write(_count);
	}

	public void ReadState(StateReader reader) {
		string typeName = reader.Read<string>();
		// Type.GetType is given the short name written by WriteState.
		Type t = System.Type.GetType(typeName);
		_product = Activator.CreateInstance(t) as Product;
		_count = reader.Read<int>();
	}
	
	public override string ToString()
	{
		return string.Format("{0} x{1}",product.GetName(), count);
	}

	public static ProductCount operator +(ProductCount o1, ProductCount o2) {
		// The result always takes the left operand's product and adds the two counts.
		return new ProductCount(o1.product, o1.count + o2.count);
	}
	
	public static ProductCount operator -(ProductCount o1, ProductCount o2) {
		// Floors at zero: 3 minus 5 gives 0.
		return new ProductCount(o1.product, Mathf.Max(0, o1.count - o2.count));
	}

}
