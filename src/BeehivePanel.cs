/*
 * Production panel for a beehive that hides the action, rush and plow buttons and shows only the
 * progress bar, which LazyUpdate refreshes from the hive's production controller.
 */
using UnityEngine;
using UnityEngine.UI;

public class BeehivePanel : ProductionBuildingPanel
{

    private Beehive _building;

    protected override void Awake()
    {
        base.Awake();

        transform.Find("BackgroundWrapper/ActionButton").gameObject.SetActive(false);
        transform.Find("BackgroundWrapper/RushButton").gameObject.SetActive(false);
        transform.Find("BackgroundWrapper/PlowButton").gameObject.SetActive(false);
    }

    protected override void ApplyObject(object obj)
    {
        _building = obj as Beehive;
        _controller = _building.productionController;

        Recipe _selectedRecipe = _controller.currentRecipe;
    }

    protected override void LazyUpdate()
    {
        string error = null;
        // An empty hive, or one where no bee is active, produces a message and ends the update
        // early, so the bar keeps its previous progress and text.
        if (_building.animals.Count == 0)
        {
            error = "There are no bees in this " + _building.buildingName;
        }
        else if (!_building.IsAnyBeeActive())
        {
            error = "There are no nectar sources on your farm.";
        }

        if (error != null)
        {
            return;
        }

        _productionProgressBar.SetProgress(_building.productionController.productionProgress);

        // While production runs, the bar reads counter over steps, for example "2/5". Once the
        // product has spawned, it reads "Done!".
        if (_controller.IsInProduction())
        {
            _productionProgressBar.text = string.Format("{0}/{1}", _building.productionController.counter, _building.productionController.steps);
        }
        else if (_building.IsProductSpawned())
        {
            _productionProgressBar.text = "Done!";
        }
    }
}
