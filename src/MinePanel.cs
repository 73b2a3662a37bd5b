/*
 * List panel for a mine whose rows show a worker type's avatar and how many are stored. Clicking a
 * row spends one worker of that type through the ingredients manager. On success the panel
 * dismisses.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class MinePanel : ListViewPanel
{
	protected Mine _mine;

	protected override void ApplyObject (System.Object obj)
	{
		_mine = obj as Mine;
		base.ApplyObject (obj);
	}

	protected override IEnumerable GetList (System.Object obj)
	{
		return null;
	}

	protected override string GetRowPrefabName() {
		return Prefabs.UI_PRODUCTION_INGREDIENT;
	}

	protected override void OnCreateRow(ListItem row, System.Object forObject){
		ListItem item = row.GetComponent<ListItem>();

		// Each row's object is taken as a Miner; its type picks the sprite and storage count.
		Miner miner = (forObject as Miner);
		UIController.DisplaySprite( miner.GetType(), item.GetCachedComponent<Image>("Avatar"));

		// Shows the stored count against 1, for example 2/1 when two are stored.
		item.GetCachedComponent<Text>("Quantity").text = string.Format("{0}/{1}", Storage.GetCount(miner.GetType()), 1);
	}

	protected override void UpdateRow(ListItem item){}

	public override void OnItemClick (ListItem item){
		Miner miner = item.tagObject as Miner;

		// Try to use 1 worker
		Ingredient ingredient = new Ingredient(miner.GetType(), 1);
		// StartMining runs only when one worker could be used.
		IngredientsManager.TryToUseIngredients(this, new Ingredient[]{ ingredient }, () => {
			StartMining(miner);
		});
	}


	private void StartMining(Miner miner){
		Dismiss();
	}
}
