/*
 * Drives the casino panel's blinking border lights and hands the Casino to the wheel panel found
 * among its children.
 */
using UnityEngine;
using UnityEngine.UI;

public class CasinoLightBulb : MonoBehaviour
{
    Image _lightImage;

    void Awake()
    {
        _lightImage = transform.GetChild(0).GetComponent<Image>();
    }

    void TurnTheLightOnOff()
    {
        _lightImage.gameObject.SetActive(!_lightImage.gameObject.activeSelf);
    }

    public void SetDelay(float delay, float repeatRate)
    {
        // The method is called by name through InvokeRepeating, so renaming TurnTheLightOnOff
        // stops the blinking.
        InvokeRepeating("TurnTheLightOnOff", delay, repeatRate);
    }
}

public class CasinoPanel : Panel
{
    WheelOfFortunePanel _wheelOfFortunePanel;

    protected override void Awake()
    {
        base.Awake();
        StartLightBulbs();
    }

    protected override void ApplyObject(object obj)
    {
        _wheelOfFortunePanel = GetComponentInChildren<WheelOfFortunePanel>();
        _wheelOfFortunePanel.Init(obj as Casino);

        SetTitle(Utils.GetLocalized("Building.Casino"));
    }

    void StartLightBulbs()
    {
        Transform bulbParent = transform.Find("LightsPanel");
        int count = bulbParent.childCount / 2;
        int offset = UnityEngine.Random.Range(0, 2);

        for (int i = 0; i < count; i++)
        {
            CasinoLightBulb upperLightBulb = bulbParent.GetChild(i).GetComponent<CasinoLightBulb>();
            // Pairs each upper bulb with its mirror from the end of the list. With 10 bulbs, count
            // is 5: bulbs 0 and 9 start at 0.2 s and bulbs 4 and 5 at 1.0 s, and all toggle every
            // 1.0 s.
            CasinoLightBulb bottomLightBulb = bulbParent.GetChild(count * 2 - 1 - i).GetComponent<CasinoLightBulb>();

            upperLightBulb.SetDelay((i + 1) * 1f / 5, count * 1f / 5);
            bottomLightBulb.SetDelay((i + 1) * 1f / 5, count * 1f / 5);
        }
    }
}
