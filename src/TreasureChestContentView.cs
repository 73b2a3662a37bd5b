/*
 * Shows what a treasure chest type can contain. That means its image, an icon and count range for
 * each content type that is neither a collectible nor a fishing tool, and a card count built from
 * the collectibles. ApplyObject takes the chest type and first hides every slot. It then asks the
 * chest manager for the content ranges and fills slots in order, giving each shown icon a tooltip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

public class TreasureChestContentView : View
{
    // Fields
    private Text _treasureChestTypeText;
    private Transform _treasureChestImage;
    private Text _containsText;
    private Image[] _treasuresImages;
    private Text[] _treasuresQuantities;
    private Text _cardsCountText;
    private Text _randomCardsText;

    // Methods
    private void Awake()
    {
        _treasureChestImage = base.transform.Find("ChestImage");
        Transform wrapper = base.transform.Find("Panel/Wrapper");
        // Images and texts under the wrapper are paired by index, so slot i's icon goes with slot
        // i's quantity and the prefab has to keep them in the same order.
        _treasuresImages = wrapper.GetComponentsInChildren<Image>();
        _treasuresQuantities = wrapper.GetComponentsInChildren<Text>();
        _cardsCountText = base.transform.Find("CardsPanel/CardsCountLabel").GetComponent<Text>();
        _randomCardsText = base.transform.Find("CardsPanel/RandomCardsLabel").GetComponent<Text>();
    }

    protected override void ApplyObject(object obj)
    {
        // Every slot is hidden first, so slots left over from a chest with more content types do
        // not stay visible.
        Utils.ForEach(_treasuresImages, delegate (Image img)
        {
            img.gameObject.SetActive(value: false);
        });
        Utils.ForEach(_treasuresQuantities, delegate (Text qt)
        {
            qt.gameObject.SetActive(value: false);
        });
        System.Type type = (System.Type)obj;
        TreasureChest.SetImage(type, _treasureChestImage);
        Dictionary<System.Type, int[]> contentHistogram = TreasureChestsManager.GetContentHistogram(type);
        // num is the next free slot, and num2 adds up the upper counts of the collectible items.
        int num = 0;
        int num2 = 0;
        foreach (KeyValuePair<System.Type, int[]> item in contentHistogram)
        {
            if (typeof(CollectibleItem).IsAssignableFrom(item.Key))
            {
                num2 += item.Value[1];
            }
            else if (typeof(FishingTool).IsAssignableFrom(item.Key))
            {
                // Fishing tools are not shown
            }
            else
            {
                Image image = _treasuresImages[num];
                UIController.DisplaySprite(item.Key, image);
                image.gameObject.SetActive(value: true);
                // Each content entry holds a lower and an upper count. An equal pair shows one
                // number, so 2 and 2 gives "2", while 1 and 3 gives "1 - 3".
                if (item.Value[0] == item.Value[1])
                {
                    _treasuresQuantities[num].text = item.Value[0].ToString();
                }
                else
                {
                    _treasuresQuantities[num].text = string.Format("{0} - {1}", item.Value[0], item.Value[1]);
                }
                _treasuresQuantities[num].gameObject.SetActive(value: true);
                if (image.gameObject.activeSelf)
                {
                    ListItem component = _treasuresImages[num].GetComponent<ListItem>();
                    component.dragEnabled = false;
                    // The lambda captures this iteration's entry, so each icon's tooltip names its
                    // own type.
                    component.onTooltip = delegate (ListItem li)
                    {
                        Tooltip.Show(li.transform as RectTransform, Product.GetName(item.Key), Product.GetDescription(item.Key));
                    };
                }
                num++;
            }
        }
        // num2 is divided by 3 as an integer before rounding, so a total of 7 shows as "2x".
        _cardsCountText.text = string.Format("{0}x", Mathf.RoundToInt((float)(num2 / 3)));
    }
}
