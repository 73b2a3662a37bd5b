/*
 * Sets up the help screen once, in Awake. It finds two section labels and eleven buttons under the
 * scroll content, gives each a localized caption and attaches click handlers. The two guide
 * buttons open fixed external web guides in the browser. The other nine each ask UIController to
 * show a specific hint panel, passing the enclosing Panel and true. No state is kept after setup,
 * and nothing here refreshes captions or handlers later.
 */
using SmartLocalization;
using UnityEngine;
using UnityEngine.UI;

public class GuidePanel : MonoBehaviour
{
    /// <summary>
    /// Scroll content transform that every lookup in Awake is relative to.
    /// </summary>
    private Transform _content;

    private Text _levelWinnerText;
    private Text _helpText;

    private Button _beginnerGuideButton;
    private Button _advancedGuideButton;
    private Button _tractorButton;
    private Button _fishingButton;
    private Button _trainButton;
    private Button _loveButton;
    private Button _visitorsButton;
    private Button _buildingsButton;
    private Button _gadgetsButton;
    private Button _wellButton;
    private Button _toolsButton;

    /// <summary>
    /// Public, unlike the other panels' Awake, but Unity still calls it when the object wakes.
    /// Every child name below must exist under the content, or Find returns null and the following
    /// call throws.
    /// </summary>
    public void Awake()
    {
        _content = transform.Find("ListView/Viewport/Content").transform;

        _levelWinnerText = _content.Find("LevelWinnerGuideLabel").GetComponent<Text>();
        _helpText = _content.Find("HelpLabel").GetComponent<Text>();

        _beginnerGuideButton = _content.Find("BeginnerGuideButton").GetComponent<Button>();
        _advancedGuideButton = _content.Find("AdvancedGuideButton").GetComponent<Button>();
        _tractorButton = _content.Find("TractorButton").GetComponent<Button>();
        _fishingButton = _content.Find("FishingButton").GetComponent<Button>();
        _trainButton = _content.Find("TrainButton").GetComponent<Button>();
        _loveButton = _content.Find("LoveButton").GetComponent<Button>();
        _visitorsButton = _content.Find("VisitorsButton").GetComponent<Button>();
        _buildingsButton = _content.Find("BuildingsButton").GetComponent<Button>();
        _gadgetsButton = _content.Find("GadgetsButton").GetComponent<Button>();
        _wellButton = _content.Find("WellButton").GetComponent<Button>();
        _toolsButton = _content.Find("ToolsButton").GetComponent<Button>();

        // The two section headers come first and use the Panel.Help keys.
        _levelWinnerText.text = Utils.GetLocalized("Panel.Help.Guide");
        _helpText.text = Utils.GetLocalized("Panel.Help.Help");

        // Each caption is written to the first Text found among the button's children. The keys
        // are reused from elsewhere, such as building names and hint panel titles.
        _beginnerGuideButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Help.BeginnerGuide");
        _advancedGuideButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("Panel.Help.AdvancedGuide");
        _tractorButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("Building.Tractor");
        // The fishing button's caption uses the boat building key.
        _fishingButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("Building.Boat");
        _trainButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("Building.TrainStation");
        _loveButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("HintsPanel.LoveInfo.Title");
        // The visitors button's caption uses the relationship bonus hint title.
        _visitorsButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("HintsPanel.RelationshipBonusInfo.Title");
        _buildingsButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("HintsPanel.BuildingsInfo.Title");
        _gadgetsButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("HintsPanel.AnimalGadgetsInfo.Title");
        _wellButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("HintsPanel.WellInfo.Title");
        _toolsButton.GetComponentInChildren<Text>().text = Utils.GetLocalized("HintsPanel.ToolsInfo.Title");

        // The two guide addresses are written inline and opened with Application.OpenURL, not
        // taken from the Utils link constants the settings panel uses.
        Utils.SetListener(_beginnerGuideButton.onClick, () =>
        {
            Application.OpenURL("http://www.levelwinner.com/blocky-farm-beginners-guide-tips-cheats-tricks/");
        });
        Utils.SetListener(_advancedGuideButton.onClick, () =>
        {
            Application.OpenURL("http://www.levelwinner.com/blocky-farm-tips-tricks-strategies-level-5-15/");
        });
        // Each hint handler looks up the parent Panel when clicked and passes it, with true, to
        // its own UIController method. Because the lookup is done per click, moving the panel
        // under another parent takes effect without rewiring.
        Utils.SetListener(_tractorButton.onClick, () =>
        {
            UIController.instance.ShowTractorHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_fishingButton.onClick, () =>
        {
            UIController.instance.ShowFishingHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_trainButton.onClick, () =>
        {
            UIController.instance.ShowTrainStationHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_loveButton.onClick, () =>
        {
            UIController.instance.ShowLoveHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_visitorsButton.onClick, () =>
        {
            UIController.instance.ShowRelationshipBonusHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_buildingsButton.onClick, () =>
        {
            UIController.instance.ShowBuildingsHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_gadgetsButton.onClick, () =>
        {
            UIController.instance.ShowAnimalGadgetsHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_wellButton.onClick, () =>
        {
            UIController.instance.ShowWellHintPanel(GetComponentInParent<Panel>(), true);
        });
        Utils.SetListener(_toolsButton.onClick, () =>
        {
            UIController.instance.ShowToolsHintPanel(GetComponentInParent<Panel>(), true);
        });
    }
}
