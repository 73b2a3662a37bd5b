/*
 * Runs a quest's guided tutorial as an ordered queue of click steps. Create reads the quest's
 * tasks and adds steps that open panels, click buttons, drag items onto targets, or wait for
 * events or delays, ending with opening the visitor's quest panel and claiming the reward. Run
 * then takes steps one at a time, skipping any that are already satisfied, and each step's
 * callback schedules the next one. The controller listens to the daily-quest manager: when the
 * quest completes, optional steps are dropped, and when it is removed the whole sequence finishes.
 * Static helpers resolve buildings, count products, compute drop areas and point the roadside
 * shops and ads point at locally generated tutorial data.
 */
using Facebook.Unity;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Instances come only from Create, because the constructor is private. Constructing one subscribes
/// it to the daily-quest update and removal events, and only Finish removes both subscriptions, so
/// an unfinished controller stays referenced by those events.
/// </summary>
public class QuestController
{
    /// <summary>
    /// The quest the steps were built from; OnQuestUpdated and OnQuestRemoved compare incoming
    /// quests against it by reference.
    /// </summary>
    private Quest _quest;
    /// <summary>
    /// The quest shown before this one, which may be null; it is read only to tell whether the same
    /// category continues, which suppresses the first-click step.
    /// </summary>
    private Quest _previousQuest;
    /// <summary>
    /// Pending steps in run order. RunNext removes each step from the front before running it, so
    /// the running step is never in this list.
    /// </summary>
    private List<ClickStep> _steps = new List<ClickStep>();
    /// <summary>
    /// The step currently running, kept so Finish and OnQuestUpdated can stop it; it is never reset
    /// to null, so it can still point at a step that has already ended.
    /// </summary>
    private ClickStep _currentStep;

    private QuestController(Quest quest, Quest previousQuest)
    {
        _quest = quest;
        _previousQuest = previousQuest;

        GameController.dailyQuests.onQuestUpdated += OnQuestUpdated;
        GameController.dailyQuests.onQuestRemoved += OnQuestRemoved;
    }

    /// <summary>
    /// True once the queue is empty. Because the running step is taken off the queue first, this
    /// already reads true while the last step is still active.
    /// </summary>
    public bool isFinished
    {
        get { return _steps.Count == 0; }
    }

    /// <summary>
    /// Create sets it only when the quest has a ROADSHOP_ITEM_PURCHASED task.
    /// </summary>
    public bool isLocked { get; set; }

    public Quest quest
    {
        get { return _quest; }
    }

    /// <summary>
    /// True only when a previous quest exists and has the same category name as this one;
    /// ShouldAskForFirstClick uses it to leave out the visitor click when the category continues.
    /// </summary>
    private bool wasPreviousSameCategory
    {
        get { return _previousQuest != null && _previousQuest.categoryName == _quest.categoryName; }
    }

    /// <summary>
    /// Stops the sequence. The queue is cleared first, so if finishing the current step leads to
    /// its callback, RunNext finds nothing left to run. With isGameReload the current step is not
    /// finished, and pointers and casino ads are left untouched. The event handlers are removed in
    /// both cases; removing the update handler after OnQuestUpdated already removed it has no
    /// effect.
    /// </summary>
    public void Finish(bool isGameReload = false)
    {
        _steps.Clear();
        if (_currentStep != null && !isGameReload)
            _currentStep.Finish();

        GameController.dailyQuests.onQuestUpdated -= OnQuestUpdated;
        GameController.dailyQuests.onQuestRemoved -= OnQuestRemoved;

        if (!isGameReload)
        {
            TutorialPointer.DismissAll();
            // The spin-wheel case in Create turns casino ads off while the steps are built; this
            // turns them back on if the quest ends before the wheel panel is closed.
            if (_quest.tasks.Any((t) => t.action == GameEvent.Type.SPIN_FORTUNE_WHEEL))
                Town.casino.adsEnabled = true;
        }
    }

    /// <summary>
    /// Steps run in the order they are added; there is no check on the step or its position.
    /// </summary>
    public void AddStep(ClickStep step)
    {
        _steps.Add(step);
    }

    /// <summary>
    /// Call once, after Create. If the quest is already complete, optional steps are pruned before
    /// the first step is chosen, and the start itself is deferred through InvokeRunNext.
    /// </summary>
    public void Run()
    {
        if (_quest.IsCompleted())
            OnQuestUpdated(_quest);
        InvokeRunNext();
    }

    private void InvokeRunNext()
    {
        // Runs RunNext 0.05 seconds later on GameController.instance, rather than inside the
        // callback of the step that just ended.
        GameController.instance.Invoke(RunNext, 0.05f);
    }

    /// <summary>
    /// Chooses the next step. FindCompletedStepIndex gives the last already-satisfied step before
    /// the first required unsatisfied one. Everything up to and including the step after it is
    /// removed, and that step runs unless it reports itself completed, in which case the loop looks
    /// again. Example: with [A done, B optional, C done, D], index is 3, so A to C are dropped and
    /// D runs. If B were required and unfinished, index 1 makes B run and only A is skipped.
    /// </summary>
    private void RunNext()
    {
        while (_steps.Count > 0)
        {
            // When nothing can be skipped, FindCompletedStepIndex returns -1, so index 0 takes the
            // head of the queue.
            int index = FindCompletedStepIndex() + 1;

            ClickStep step = _steps[index];
            _steps.RemoveRange(0, index + 1);

            // This catches a step that is already satisfied but was not counted by the scan,
            // because it lacks checkCompletionBeforeRun.
            if (step.IsCompleted())
                continue;

            // The step reports back through callback, which chains to another deferred RunNext;
            // break leaves the loop so that only one step is active at a time.
            _currentStep = step;
            step.callback = InvokeRunNext;
            step.Run();
            break;
        }
    }

    /// <summary>
    /// Opens the tutorial instruction panel when there is text to show: the quest is complete and
    /// has a finished description, the given task is still open, or the quest is open and its first
    /// task has a long description. task may be null, in which case only the quest-level conditions
    /// can apply.
    /// </summary>
    private void ShowVisitorTip(Quest quest, Task task)
    {
        bool questCompleted = quest.IsCompleted();
        if ((questCompleted && quest.hasFinishedDescription)
            || (task != null && !task.completed)
            || (!questCompleted && quest.tasks[0].hasLongDescription))
        {
            UIController.instance.ShowTutorialInstructionPanel(quest, task, null);
        }
    }

    /// <summary>
    /// Scans from the front and returns the index of the last step that counts as completed,
    /// stopping at the first required step that does not; it returns -1 when there is none. A step
    /// counts only if checkCompletionBeforeRun is set and IsCompleted returns true.
    /// </summary>
    private int FindCompletedStepIndex()
    {
        int completedIndex = -1;
        for (int i = 0; i < _steps.Count; i++)
        {
            bool completed = _steps[i].checkCompletionBeforeRun && _steps[i].IsCompleted();
            // An optional unfinished step does not stop the scan, so a completed step after it can
            // still be jumped to.
            if (_steps[i].isRequired && !completed)
                break;

            if (completed)
                completedIndex = i;
        }
        return completedIndex;
    }

    /// <summary>
    /// Builds the full step list for quest; previous may be null. Fixed steps come first: the level
    /// check, the optional visitor click, the instruction popup and the farm-naming intro. Then
    /// comes a block for each unfinished task, chosen by its action, followed by a closing wait,
    /// the optional duty-reward diary steps, and finally opening the visitor's quest panel and
    /// pressing the claim button. The controller is returned without being run.
    /// </summary>
    public static QuestController Create(Quest quest, Quest previous)
    {
        var controller = new QuestController(quest, previous);
        // NewLevelCheck is always the first step in the queue.
        controller.AddStep(new NewLevelCheck());

        // Computed once here; it is used again below to remove the delay on the first task's tip
        // step when the visitor click comes before it.
        bool askForFirstClick = controller.ShouldAskForFirstClick();

        if (askForFirstClick)
        {
            // Click on the visitor parked in this category's parking slot; its completion follows
            // quest.shown.
            controller.AddStep(new WorldObjectClickStep(GameEvent.Type.NONE,
                () => GameController.parking.GetParkingSlot(quest.categoryName).visitor)
            {
                delay = 1,
                isCompleted = () => quest.shown
            });
        }

        if (quest.tasks[0].hasLongDescription)
        {
            // Waits for this quest's instruction popup to be dismissed; the popup is opened
            // through ShowVisitorTip when the step activates. The delay is 3 when farmLevel is 0
            // or less and 0 otherwise. The step is required only while the quest has not yet been
            // shown.
            controller.AddStep(new PanelDismissStep<QuestInstructionPopup>(0, () => null)
            {
                delay = GameController.farmLevel <= 0 ? 3 : 0,
                onActivated = () => controller.ShowVisitorTip(quest, null),
                panelVerifier = (p) => p is QuestInstructionPopup && ((p as QuestInstructionPopup).quest == quest),
                isRequired = !quest.shown
            });
        }

        // When the first task repairs an abandoned building, a farm-naming intro runs through the
        // diary, with every step tagged FARM_RENAMED: open the diary from the HUD, type a farm
        // name, optionally pick an avatar, then close the diary.
        if (quest.tasks[0].action == GameEvent.Type.REPAIR_ABANDONED_BUILDING)
        {
            GameEvent.Type eventName = GameEvent.Type.FARM_RENAMED;
            // The pointer is turned to 140 degrees around z. The step counts as done whenever the
            // diary is open, and on completion the diary switches to chapter 0 if it is still
            // showing.
            controller.AddStep(new PanelOpenStep<FarmersDiaryPanel>(eventName, () => UIController.hud.farmersDiaryButton)
            {
                onPointerShown = p => { p.transform.localRotation = Quaternion.Euler(0, 0, 140); },
                isCompleted = Panel.IsShowing<FarmersDiaryPanel>,
                onCompleted = () =>
                {
                    if (Panel.IsShowing<FarmersDiaryPanel>())
                        (Panel.current as FarmersDiaryPanel).OnChangeChapter(0);
                }
            });
            // Book interaction is turned off while the name is edited. onCompleted turns it back
            // on and logs the analytics step, but only if the diary is still the current panel.
            controller.AddStep(new InputFieldEditStep<FarmersDiaryPanel>(eventName, p => p.GetFarmNameInputField())
            {
                delay = 1,
                invisibleAnchorResolver = () => UIController.hud.farmersDiaryButton.transform,
                onActivated = () =>
                {
                    (Panel.current as FarmersDiaryPanel).book.interactable = false;
                },
                onCompleted = () =>
                {
                    if (Panel.current is FarmersDiaryPanel)
                    {
                        var fdp = (Panel.current as FarmersDiaryPanel);
                        fdp.book.interactable = true;
                        MyGameAnalytics.LogDesign("TUTORIAL_STEP", "1_T_Farm_renamed");
                    }
                }
            });
            // Marked optional, and its pointer is always allowed to show; it follows the same
            // unlock-and-log pattern as the name step, with its own analytics label.
            controller.AddStep(new PanelClickStep<FarmersDiaryPanel>(eventName, p => p.GetAvatarButton())
            {
                delay = 1,
                onActivated = () =>
                {
                    UIController.instance.ShowInstructionPanel(quest.categoryName, Utils.GetLocalized("Quests.Tutorial.Avatar"), true, null);
                },
                onCompleted = () =>
                {
                    if (Panel.current is FarmersDiaryPanel)
                    {
                        var fdp = (Panel.current as FarmersDiaryPanel);
                        fdp.book.interactable = true;
                        MyGameAnalytics.LogDesign("TUTORIAL_STEP", "1_T_Avatar_set");
                    }
                },
                pointerShowCheck = () => true,
                optional = true
            });

            // checkCompletionBeforeRun lets FindCompletedStepIndex skip this closing step when it
            // already counts as done.
            controller.AddStep(new PanelDismissStep<FarmersDiaryPanel>(eventName, () => Panel.current._closeButton)
            {
                delay = 0.5f,
                pointerShowCheck = () => true,
                checkCompletionBeforeRun = true
            });
        }

        // index is 1-based and counts every task, including completed ones that are skipped, so
        // index == 1 means the quest's first task, not its first unfinished one.
        int index = 0;
        foreach (Task task in quest.tasks)
        {
            index++;
            // The lambdas below capture t and taskObjectType. The DECORATION_BOUGHT case reassigns
            // taskObjectType before its steps are created.
            Task t = task;
            Type taskObjectType = t.type;

            if (t.completed)
                continue;

            // The first task, and any task with a long description, gets a WaitForSecondsStep of 2
            // that shows the tip for that task. It is required only for the first task of a quest
            // that has not been shown. Its delay is 0 when the visitor click step comes before it,
            // and 1 otherwise.
            if (index == 1 || t.hasLongDescription)
                controller.AddStep(new WaitForSecondsStep(t.action, 2)
                {
                    delay = askForFirstClick && index == 1 ? 0 : 1,
                    onActivated = () => controller.ShowVisitorTip(quest, t),
                    isRequired = index == 1 && !quest.shown
                });

            switch (t.action)
            {
                // The building is chosen by the task's position in quest.tasks: the first task
                // targets the home, the second the silo and the third the barn.
                case GameEvent.Type.REPAIR_ABANDONED_BUILDING:
                    var buildings = new List<Building>();
                    buildings.Add(GameController.home);
                    buildings.Add(GameController.siloBuilding);
                    buildings.Add(GameController.barnBuilding);

                    System.Func<Building> bGetter = () => buildings[quest.tasks.IndexOf(t)];
                    // Opens the abandoned building's panel, with the camera focused on it.
                    // Cancellation events are accepted only when their object has the same runtime
                    // type as the target building. The step counts as done while the panel is open
                    // on that building.
                    controller.AddStep(new PanelOpenStep<AbandonedBuildingPanel>(t.action, () => bGetter(), null,
                        new GameEvent.Type[] { GameEvent.Type.BEGIN_REPAIR_ABANDONED_BUILDING, GameEvent.Type.REPAIR_ABANDONED_BUILDING })
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(bGetter().gameObject);
                        },
                        isCompleted = () => Panel.IsShowing<AbandonedBuildingPanel>() && Panel.current.contextObject == bGetter(),
                        cancellationEventVerifier = (ev) => ev.GetObject().GetType() == bGetter().GetType(),
                    });
                    // Drags the first action view onto the building's screen position. While an
                    // abandoned-building panel is open, completion reads that panel's building;
                    // otherwise it reads the target building. The step is required, so quest
                    // completion does not prune it.
                    controller.AddStep(new DragAndDropStep<AbandonedBuildingPanel>(t.action, null,
                    (p) => p.GetActionView(0).transform, GameEvent.Type.BEGIN_REPAIR_ABANDONED_BUILDING, t.target)
                    {
                        targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(bGetter().transform.position) }),
                        panelAnchorChecker = (p) => p.contextObject == bGetter(),
                        isCompleted = () =>
                        {
                            if (!Panel.IsShowing<AbandonedBuildingPanel>())
                                return bGetter().IsRepaired();
                            else
                                return (Panel.current.contextObject as Building).IsRepaired();
                        },
                        eventVerifier = (ev) => ev.GetObject() == Panel.current.contextObject,
                        invisibleAnchorResolver = () => bGetter().transform,
                        isRequired = true
                    });
                    controller.AddStep(new WaitForSecondsStep(t.action, 1));

                    break;
                // Construction: open the shop, select the Buildings category, place one building
                // per unit of the target, then, for anything but a Field, open the construction
                // panel, rush the building for free and collect the gift box.
                case GameEvent.Type.BUILDING_FINISHED:
                    // GetBuildingForType maps Wheat to Field and ChickenFeed to Windmill, and
                    // passes other types through unchanged. The filter and getter match that exact
                    // runtime type only.
                    var buildingType = QuestController.GetBuildingForType(taskObjectType);
                    var buildingFilter1 = CreateFilter(buildingType);
                    var getter1 = CreateGetter(buildingType);

                    controller.AddStep(new PanelOpenStep<ShopPanel>(t.action, () => UIController.hud.shopButton)
                    {
                        isCompleted = Panel.IsShowing<ShopPanel>
                    });
                    controller.AddStep(new PanelClickStep<ShopPanel>(t.action, (panel) => panel._buildingsButton)
                    {
                        isCompleted = () => Panel.IsShowing<ShopPanel>() && (Panel.current as ShopPanel).currentCategory.Equals(typeof(Building)),
                        invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                        delay = 1
                    });
                    var filter = new System.Predicate<ListItem>((item) => (item.tagObject as ShopItem).type.Equals(taskObjectType));
                    // One drag step per building to place, each expecting a single
                    // SHOP_ITEM_BOUGHT, so a target of 3 gives three drag steps. All of them test
                    // the full target, so once enough buildings exist, each remaining one reports
                    // completed.
                    for (int i = 0; i < t.target; i++)
                    {
                        controller.AddStep(new DragAndDropStep<ShopPanel>(t.action, taskObjectType,
                            (p) =>  p.layout.GetElement(filter).GetChild(0), GameEvent.Type.SHOP_ITEM_BOUGHT, 1)
                        {
                            onAttach = () =>
                            {
                                // On attach, the drop helper marks the area from
                                // GetTargetBoundsForBuilding. Its callback reopens the shop on
                                // this item type and focuses the camera on the area, scaling a
                                // field's bounds up three times.
                                MapObjectDropHelper.Show(GetTargetBoundsForBuilding(taskObjectType),
                                (helper) =>
                                {
                                    UIController.instance.ShowShopPanel(taskObjectType);

										Bounds b = helper.GetBounds();
										if (taskObjectType == typeof(Field))
											b = new Bounds(b.center, b.size * 3);

                                    CameraController.instance.FocusOnTarget(b, helper.transform.position, Panel.current.GetScreenFreeSpace());
                                });

                            },
                            targetResolver = (() => new Vector3[] { MapObjectDropHelper.GetScreenPoint() }),
                            panelAnchorChecker = (p) => p.layout.GetElement(filter) != null,
                            invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                            isCompleted = () => GameController.buildings.Count(buildingFilter1) >= task.target,
                            onCompleted = () =>
                            {
                                MapObjectDropHelper.DismissCurrent();
                                // Only when the count equals the target exactly are all buildings
                                // of the type given a zero rush price and the shop dismissed.
                                // Going over the target leaves prices and the panel as they are.
                                if (GameController.buildings.Count(buildingFilter1) == task.target)
                                {
                                    GameController.buildings.Where(buildingFilter1).ForEach((b) =>
                                    {
                                        b.constructionController.OverrideRushPriceProvider((price) => 0);
                                    });
                                    DismissCurrentPanel();
                                }
                            }
                        });
                    }

                    // Field is the one type that ends after placement; every other type gets the
                    // three construction steps below.
                    if (!typeof(Field).Equals(taskObjectType))
                    {
                        // The construction rush price is forced to 0 both here and when the rush
                        // step activates, so the building is finished at no cost.
                        controller.AddStep(new PanelOpenStep<BuildingConstructionPanel>(t.action, () => getter1(),
                            null, new GameEvent.Type[] { GameEvent.Type.BUILDING_FINISHED })
                        {
                            onActivated = () =>
                            {
                                CameraController.instance.FocusOnTarget(getter1().gameObject);
                                getter1().constructionController.OverrideRushPriceProvider((price) => 0);
                            }
                        });
                        // The rush counts only events whose object has the task's type, and it is
                        // done once the building exists and its construction controller reports
                        // completion.
                        controller.AddStep(new RushStep<BuildingConstructionPanel>(t.action, (p) => p.rushButton.button, t.target, buildingType)
                        {
                            onActivated = () =>
                                {
                                    getter1().constructionController.OverrideRushPriceProvider((price) => 0);
                                },
                            rushEvent = GameEvent.Type.BUILDING_CONSTRUCTION_RUSHED,
                            finishEvent = GameEvent.Type.BUILDING_CONSTRUCTION_FINISHED,
                            eventVerifier = (ev) => ev.GetObject().GetType().Equals(taskObjectType),
                            delay = 1,
                            isCompleted = () =>
                            {
                                var building = getter1();
                                return building != null && building.constructionController.IsCompleted();
                            },
                            anchorChecker = Panel.IsShowing<BuildingConstructionPanel>,
                            invisibleAnchorResolver = () => getter1().transform
                        });
                        // Waits at the building's gift box for BUILDING_FINISHED, and counts as
                        // done once the building reports constructionReady.
                        controller.AddStep(new EventTriggeredStep(t.action,
                            () => getter1()._buildingGiftBox.transform,
                            GameEvent.Type.BUILDING_FINISHED,
                            t.type, t.target)
                        {
                            isCompleted = () =>
                            {
                                var building = getter1();
                                return building != null && building.constructionReady;
                            }
                        });
                    }
                    break;
                case GameEvent.Type.LOVE_COLLECTED:
                    // firstWithLove finds the first Chicken with love to collect, and is evaluated
                    // again each time a pointer needs it.
                    System.Func<FarmAnimal> firstWithLove = () => GameController.animals.Where(a => a is Chicken).FirstOrDefault(a => a.hasLoveToCollect);

                    // One step per unit, with a rising threshold: step i completes once the summed
                    // love of all animals, or the lifetime collected-love stat, reaches i + 1. For
                    // a target of 2, the first step completes at 1 and the second at 2; null
                    // animals add 0.
                    for (int i = 0; i < t.target; i++)
                    {
                        int stepTarget = i + 1;
                        controller.AddStep(new EventTriggeredStep(t.action,
                            () => firstWithLove().transform,
                            GameEvent.Type.LOVE_COLLECTED,
                            null, 1)
                        {
                            delay = 1,
                            isCompleted = () => GameController.animals.Sum((a) => a == null ? 0f : a.love) >= stepTarget
                                                || GameController.stats.collectedLove >= stepTarget
                        });
                    }
                    break;
                case GameEvent.Type.TREASURE_CHEST_COLLECTED:
                    // Waits for a chest to spawn unless the home already holds a PetPatronChest,
                    // then clicks the same chest four times; only the last click checks whether
                    // the chest has been collected.
                    controller.AddStep(new WaitForEventStep(t.action, GameEvent.Type.TREASURE_CHEST_SPAWNED)
                    {
                        isCompleted = () => GameController.home.HasTreasureChest(typeof(PetPatronChest))
                    });
                    controller.AddStep(new WorldObjectClickStep(t.action, () => GameController.home.treasureChest));
                    controller.AddStep(new WorldObjectClickStep(t.action, () => GameController.home.treasureChest));
                    controller.AddStep(new WorldObjectClickStep(t.action, () => GameController.home.treasureChest));
                    controller.AddStep(new WorldObjectClickStep(t.action, () => GameController.home.treasureChest)
                    {
                        isCompleted = PetPatronChest.IsCollected
                    });
                    break;
                // Buying an animal: open the shop with the camera locked on the animal's building,
                // switch to Animals, and drag the animal onto that building. Completion compares
                // the count of animals of exactly the task type with the target, and the shop is
                // dismissed 0.05 seconds after completion.
                case GameEvent.Type.ANIMAL_ADDED:

                    // Chicken resolves to Henhouse and Cow to Cowshed; other types resolve to
                    // themselves.
                    Type buildingType2 = QuestController.GetBuildingForType(taskObjectType);
                    System.Func<Building> bGetter2 = CreateGetter(buildingType2);

                    controller.AddStep(new PanelOpenStep<ShopPanel>(t.action, () => UIController.hud.shopButton)
                    {
                        onCompleted = () =>
                        {
                            CameraController.instance.LockOnTarget(bGetter2().gameObject, Panel.current.GetScreenFreeSpace());
                        }
                    });

                    controller.AddStep(new PanelClickStep<ShopPanel>(t.action, (panel) => panel._animalsButton)
                    {
                        invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                        isCompleted = () => Panel.current is ShopPanel && (Panel.current as ShopPanel).currentCategory.Equals(typeof(Animal))
                    });

                    var filter2 = new System.Predicate<ListItem>((item) => (item.tagObject as ShopItem).type.Equals(taskObjectType));
                    controller.AddStep(new DragAndDropStep<ShopPanel>(t.action, taskObjectType,
                        (p) => p.layout.GetElement(filter2).GetChild(0),
                        GameEvent.Type.ANIMAL_ADDED, t.target)
                    {
                        isRequired = true,
                        onAttach = () =>
                        {
                            // On attach, the camera lock is applied again and the shop is reopened
                            // on this animal type.
                            CameraController.instance.LockOnTarget(bGetter2().gameObject, Panel.current.GetScreenFreeSpace());
                            UIController.instance.ShowShopPanel(taskObjectType);
                        },
                        targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(bGetter2().transform.position) }),
                        panelAnchorChecker = (p) => p.layout.GetElement(filter2) != null,
                        invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                        isCompleted = () => GameController.animals.Count((a) => a.GetType() == taskObjectType) >= t.target,
                        onCompleted = () =>
                        {
                            GameController.instance.Invoke(DismissCurrentPanel, 0.05f);
                        }
                    });
                    break;
                // Feeding: open the animal building's floating panel and drag the first action
                // onto idle animals. The animals stay non-interactable from activation until
                // feeding completes.
                case GameEvent.Type.ANIMAL_FEED:
                    Type showType3 = QuestController.GetBuildingForType(taskObjectType);
                    // Only Chicken maps to Egg; any other type is used as its own product.
                    Type productType3 = QuestController.GetProductForType(taskObjectType);
                    System.Func<Building> getter3 = CreateGetter(showType3);
                    // Both getters return copies sorted by distance to the open FloatingPanel's
                    // object, or unsorted copies when that panel is not open, so drop targets
                    // start nearest the object in focus.
                    System.Func<IEnumerable<Animal>> animalsGetter3 = () => QuestController.RefPointSort<Animal, FloatingPanel>((getter3() as AnimalBuilding).animals);

                    System.Func<IEnumerable<Animal>> idleAnimalsGetter =
                        () => QuestController.RefPointSort<Animal, FloatingPanel>((getter3() as AnimalBuilding).animals.Where(a => (a as ProducingAnimal).productionController.IsIdle()).ToList());

                    controller.AddStep(new PanelOpenStep<FloatingPanel>(t.action, () => getter3())
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(getter3().gameObject);
                            animalsGetter3().ForEach((a) => a.interactable = false);

                            // The feeding hint opens only for chickens; pointerShowCheck keeps the
                            // pointer hidden while any hints panel is showing.
                            if (taskObjectType == typeof(Chicken))
                                UIController.instance.ShowAnimalFeedHintPanel();
                        },
                        pointerShowCheck = () => !Panel.IsShowing<HintsPanel>()
                    });
                    controller.AddStep(new DragAndDropStep<FloatingPanel>(t.action, taskObjectType,
                            (p) => p.GetActionView(0).transform,
                            GameEvent.Type.ANIMAL_FEED, t.target)
                    {
                        isRequired = true,
                        targetResolver = (() => idleAnimalsGetter().Select(a => Camera.main.WorldToScreenPoint(a.transform.position)).ToArray()),
                        onCompleted = () =>
                        {
                            animalsGetter3().ForEach((a) => a.interactable = true);
                            DismissCurrentPanel();
                        },
                        invisibleAnchorResolver = () => getter3().transform,
                        isCompleted = () =>
                        {
                            // Adds stored products to the animals of the building that are not
                            // idle. With 1 egg stored and 2 busy chickens, a target of 3 is met.
                            return CountProducts(getter3(), productType3) >= t.target;
                        }
                    });
                    break;
                // Production: open the building's queued production panel, then drag the first
                // recipe until enough runs are queued.
                case GameEvent.Type.PRODUCTION_STARTED:
                    Type showType4 = QuestController.GetBuildingForType(taskObjectType);
                    System.Func<Building> bGetter4 = CreateGetter(showType4);

                    controller.AddStep(new PanelOpenStep<QueuedProductionBuildingPanel>(t.action, () => bGetter4(),
                        GetBuildingForType(taskObjectType), null)
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(bGetter4().gameObject);
                        },
                        delay = 1
                    });

                    Recipe recipe = RecipesManager.GetRecipe(taskObjectType);

                    // The drag count is t.target divided by the recipe's product count, using
                    // integer division. A target of 4 with 2 products per run needs 2 drags; a
                    // target of 3 needs only 1. An event counts only when the started recipe makes
                    // the task's product.
                    controller.AddStep(new DragAndDropStep<QueuedProductionBuildingPanel>(t.action, taskObjectType,
                            (p) => p.GetActionView(0).transform, GameEvent.Type.PRODUCTION_STARTED, t.target / recipe.product.count)
                    {
                        targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(bGetter4().transform.position) }),
                        eventVerifier = (ev) => ev.GetObject<ProductionController>().currentRecipe.product.type.Equals(taskObjectType),
                        invisibleAnchorResolver = () => bGetter4().transform,
                        isCompleted = () =>
                        {
                            // Adds storage to what CountNotInStorage finds in the building, so
                            // queued and running work counts toward the target. On completion, the
                            // production rush price is set to 0.
                            return CountProducts(bGetter4(), taskObjectType) >= t.target;
                        },
                        onCompleted = () =>
                        {
                            (bGetter4() as ProductionBuilding).productionController.OverrideRushPriceProvider((price) => 0);
                        }
                    });
                    break;
                // Collection branches on the task type: animal products, silo products from
                // fields, pet consumables from the town pet shop, and any other product made in a
                // queued production building.
                case GameEvent.Type.PRODUCT_COLLECTED:
                    Type buildingType5 = QuestController.GetBuildingForType(taskObjectType);
                    System.Func<Building> bGetter5 = CreateGetter(buildingType5);

                    // Animal products: open a producing animal and rush it, open one again and
                    // rush until ready plus stored products reach the target, then open the
                    // building and drag the collect action onto ready animals. Along the way,
                    // interactable is switched between the building and its animals.
                    if (typeof(AnimalProduct).IsAssignableFrom(taskObjectType))
                    {
                        // All the rush prices are set to zero when the steps run, so animals added
                        // after the step list is built are included.
                        System.Action zeroRushPrices5 = () => Utils.ForEach(((AnimalBuilding)bGetter5()).animals, (a) => (a as ProducingAnimal).productionController.OverrideRushPriceProvider((price) => 0));
                        System.Func<IEnumerable<Animal>> animalsGetter5 = () => QuestController.RefPointSort<Animal, FloatingPanel>((bGetter5() as AnimalBuilding).animals);
                        System.Func<IEnumerable<Animal>> readyAnimalsGetter = () => QuestController.RefPointSort<Animal, FloatingPanel>((bGetter5() as AnimalBuilding).animals.Where(a => (a as ProducingAnimal).productionController.IsProductReady()).ToList());

                        // The first animal still in production, or null when none is.
                        System.Func<Component> firstProducing = () => ((AnimalBuilding)bGetter5()).animals.FirstOrDefault(
                            a => (a as ProducingAnimal).productionController.IsInProduction()
                        );

                        // The first animal whose product is ready and which is still interactable.
                        // Setting it non-interactable after a rush removes it from later lookups.
                        System.Func<Animal> firstReadyInteractable = () => ((AnimalBuilding)bGetter5()).animals.FirstOrDefault(
                            a => (a.interactable && (a as ProducingAnimal).productionController.IsProductReady())
                        );

                        controller.AddStep(new PanelOpenStep<ProducingAnimalPanel>(t.action, firstProducing)
                        {
                            onActivated = () =>
                            {
                                zeroRushPrices5();
                                bGetter5().interactable = false;
                                animalsGetter5().ForEach((a) => a.interactable = true);
                                CameraController.instance.FocusOnTarget(firstProducing().gameObject);
                            }
                        });

                        controller.AddStep(new RushStep<ProducingAnimalPanel>(t.action, (p) => p.rushButton.button, 1, GetProductForType(taskObjectType))
                        {
                            onActivated = () => zeroRushPrices5(),
                            checkCompletionBeforeRun = true,
                            isCompleted = () =>
                            {
                                // The first rush is done once at least one animal has a product
                                // ready.
                                return (bGetter5() as AnimalBuilding).GetReadyAnimalCount() >= 1;
                            },
                            onCompleted = () =>
                            {
                                firstReadyInteractable().interactable = false;
                            },
                            invisibleAnchorResolver = () => firstProducing().transform,
                            anchorChecker = () => Panel.IsShowing<ProducingAnimalPanel>() && (Panel.current.contextObject as ProducingAnimal).productionController.IsInProduction()
                        });

                        // Counts as done when an animal panel is open on the first producing
                        // animal, or on any animal once none is producing.
                        controller.AddStep(new PanelOpenStep<ProducingAnimalPanel>(t.action, firstProducing)
                        {
                            onActivated = () =>
                            {
                                var animal = firstReadyInteractable();
                                if (animal != null)
                                    animal.interactable = false;
                                CameraController.instance.FocusOnTarget(bGetter5().gameObject);
                            },
                            isCompleted = () => Panel.IsShowing<ProducingAnimalPanel>() && (firstProducing() == null || firstProducing().Equals(Panel.current.contextObject)),
                            delay = 1
                        });

                        controller.AddStep(new RushStep<ProducingAnimalPanel>(t.action, (p) => p.rushButton.button, 1, GetProductForType(taskObjectType))
                        {
                            onActivated = () =>
                            {
                                zeroRushPrices5();
                                var animal = firstReadyInteractable();
                                if (animal != null)
                                    animal.interactable = false;
                            },
                            checkCompletionBeforeRun = true,
                            isCompleted = () =>
                            {
                                // Ready animals plus stored products must reach the target; a
                                // target of 3 with 2 ready and 1 stored is met.
                                return (bGetter5() as AnimalBuilding).GetReadyAnimalCount() + Storage.GetCount(taskObjectType) >= t.target;
                            },
                            onCompleted = () =>
                            {
                                // Closes the panel and makes the building interactable again,
                                // while the animals stop reacting, ready for the building panel
                                // step.
                                DismissCurrentPanel();
                                bGetter5().interactable = true;
                                animalsGetter5().ForEach((a) => a.interactable = false);
                            },
                            invisibleAnchorResolver = () => firstProducing().transform,
                            anchorChecker = () => Panel.IsShowing<ProducingAnimalPanel>() && (Panel.current.contextObject as ProducingAnimal).productionController.IsInProduction()
                        });

                        controller.AddStep(new PanelOpenStep<AnimalBuildingInfoPanel>(t.action, () => bGetter5  ())
                        {
                            onActivated = () =>
                            {
                                bGetter5().interactable = true;
                                animalsGetter5().ForEach((a) => a.interactable = false);
                                CameraController.instance.FocusOnTarget(bGetter5().gameObject);
                                // Only a Henhouse gets the extra collection hint.
                                if (buildingType5 == typeof(Henhouse))
                                    UIController.instance.ShowAnimalCollectHintPanel();
                            },
                            pointerShowCheck = () => !Panel.IsShowing<HintsPanel>()
                        });

                        // Uses action view 1 and drops onto animals with ready products, ordered
                        // by distance. It also counts as done once any delivery-truck order has
                        // been completed.
                        controller.AddStep(new DragAndDropStep<FloatingPanel>(t.action, taskObjectType,
                             (p) =>  p.GetActionView(1).transform, GameEvent.Type.PRODUCT_COLLECTED, t.target)
                        {
                            targetResolver = (() => readyAnimalsGetter().Select(a => Camera.main.WorldToScreenPoint(a.transform.position)).ToArray()),
                            isCompleted = () =>
                            {
                                return Storage.GetCount(taskObjectType) >= t.target || GameController.stats.completedDeliveryTruckOrders > 0;
                            },
                            invisibleAnchorResolver = () => bGetter5().transform,
                            delay = 1.5f,
                            onCompleted = () =>
                            {
                                bGetter5().interactable = true;
                            }
                        });
                    }
                    else if (typeof(SiloProduct).IsAssignableFrom(taskObjectType))
                    {

                        // The ready-field filter drives both the panel target (the first ready
                        // field in GetBuildings order) and the drop targets (every ready field).
                        System.Func<Building, bool> readyFieldFilter = (b) => b is Field && ((Field)b).productionController.IsProductReady();
                        System.Func<Building> fieldGetter = () => GetBuildings<FieldInfoPanel>(readyFieldFilter).FirstOrDefault();

                        controller.AddStep(new PanelOpenStep<StagedProductionBuildingPanel>(t.action,
                            () => fieldGetter(),
                            GetBuildingForType(taskObjectType), null)
                        {
                            onActivated = () =>
                            {
                                CameraController.instance.FocusOnTarget(fieldGetter().gameObject);

                                // The camera zooms in to 0.8 when the current zoom is below that.
                                if (CameraController.instance.zoom < 0.8f)
                                    CameraController.instance.ZoomTo(0.8f);

                                UIController.instance.ShowFieldsHintPanel(null);
                            },
                            pointerShowCheck = () => !Panel.IsShowing<HintsPanel>()
                        });

                        controller.AddStep(new DragAndDropStep<StagedProductionBuildingPanel>(t.action, taskObjectType,
                            (p) => p.GetActionView(0).transform, GameEvent.Type.PRODUCT_COLLECTED, t.target)
                        {
                            targetResolver = (() => GetBuildings<FieldInfoPanel>(readyFieldFilter).Select(b => Camera.main.WorldToScreenPoint(b.transform.position)).ToArray()),
                            invisibleAnchorResolver = () => fieldGetter().transform,
                            panelAnchorChecker = (p) => Panel.IsShowing<StagedProductionBuildingPanel>() && (Panel.current.contextObject as Field).productionController.IsProductReady(),
                            isCompleted = () =>
                            {
                                return Storage.GetCount(taskObjectType) >= t.target;
                            }
                        });
                    }
                    else if (typeof(PetConsumable).IsAssignableFrom(taskObjectType))
                    {
                        // Pet consumables come from the town building looked up as "PetPatron". A
                        // list item matches when its tag object is of the task type or a subtype,
                        // and the click step is done when storage holds the target.
                        System.Func<UnityEngine.Component> cityBuildingGetter = () => Town.GetBuilding("PetPatron");
                        System.Predicate<ListItem> itemFilter = (li) => taskObjectType.IsAssignableFrom(li.tagObject.GetType());

                        controller.AddStep(new PanelOpenStep<PetShopPanel>(t.action, cityBuildingGetter)
                        {
                            onActivated = () => CameraController.instance.FocusOnTarget(cityBuildingGetter().transform.position)
                        });

                        controller.AddStep(new PanelClickStep<PetShopPanel>(t.action,
                            (panel) => panel.layout.GetElement(itemFilter).GetComponentInChildren<Button>())
                        {
                            attachClickOnEachShow = true,
                            isCompleted = () => Storage.GetCount(taskObjectType) >= t.target,
                            invisibleAnchorResolver = () => cityBuildingGetter().transform
                        });

                    }
                    else
                    {

                        // Any other product: open its production building, rush t.target divided
                        // by the product count runs for free, then wait at the building for
                        // PRODUCT_COLLECTED.
                        Recipe recipeForProduct = RecipesManager.GetRecipe(taskObjectType);
                        controller.AddStep(new PanelOpenStep<QueuedProductionBuildingPanel>(t.action, () => bGetter5(),
                             GetBuildingForType(taskObjectType), null)
                        {
                            onActivated = () =>
                            {
                                CameraController.instance.FocusOnTarget(bGetter5().gameObject);
                            },
                        });

                        controller.AddStep(new RushStep<QueuedProductionBuildingPanel>(t.action, (p) => p.rushButton.button, t.target / recipeForProduct.product.count, taskObjectType)
                        {
                            onActivated = () =>
                            {
                                (bGetter5() as ProductionBuilding).productionController.OverrideRushPriceProvider((price) => 0);
                            },
                            invisibleAnchorResolver = () => bGetter5().transform,
                            isCompleted = () =>
                            {
                                var building = ((QueuedProductionBuilding)bGetter5());
                                // Accepts either enough products waiting in the building or enough
                                // in storage.
                                return building != null && (building.productsWaitingToCollect >= t.target || Storage.GetCount(taskObjectType) >= t.target);
                            }
                        });

                        controller.AddStep(new EventTriggeredStep(t.action,
                            () => bGetter5().transform,
                            GameEvent.Type.PRODUCT_COLLECTED,
                            t.type, t.target)
                        {
                            isCompleted = () =>
                            {
                                return Storage.GetCount(taskObjectType) >= t.target;
                            }
                        });
                    }
                    break;
                // Delivery truck: dismiss the current panel, zoom out to at most 0.7, open the
                // orders board, select the first order, press deliver and wait for TRUCK_LEFT.
                case GameEvent.Type.TRUCK_LEFT:
                    controller.AddStep(new PanelOpenStep<OrdersBoardPanel>(t.action, () => GameController.ordersBoard)
                    {
                        onActivated = () =>
                        {
                            DismissCurrentPanel();

                            if (CameraController.instance.zoom > 0.7f)
                                CameraController.instance.ZoomTo(0.7f);

                            CameraController.instance.FocusOnTarget(GameController.ordersBoard.gameObject);
                        }
                    });
                    // Selecting counts as done only when the selected order is a ready one.
                    controller.AddStep(new PanelClickStep<OrdersBoardPanel>(t.action, (p) => p._orderViews[0].GetComponent<UnityEngine.UI.Button>())
                    {
                        invisibleAnchorResolver = () => GameController.ordersBoard.transform,
                        isCompleted = () => Panel.IsShowing<OrdersBoardPanel>() && (Panel.current as OrdersBoardPanel).isReadyOrderSelected
                    });
                    controller.AddStep(new PanelClickStep<OrdersBoardPanel>(t.action, (p) => p._orderInfoPanel._buttonDeliverTruck.button)
                    {
                        invisibleAnchorResolver = () => GameController.ordersBoard.transform
                    });
                    controller.AddStep(new WaitForEventStep(t.action, GameEvent.Type.TRUCK_LEFT));

                    // A required wait after the truck leaves; 2 seconds after it completes, the
                    // notification request runs for this quest's category.
                    controller.AddStep(new WaitForSecondsStep(t.action, 1)
                    {
                        isRequired = true,
                        onCompleted = () =>
                        {
                            UIController.instance.Invoke(() =>
                            {
                                GameController.notifications.AskForNotifications(quest.categoryName);
                            }, 2);
                        }
                    });
                    break;
                // Seeding has two stages: plow every unplowed field, then seed the fields that are
                // ready. Both completions also require quest.PreviousTasksCompleted(t).
                case GameEvent.Type.SEED:
                    System.Func<Building, bool> unplowedFilter = (b) => b is Field && ((Field)b).IsUnplowed();

                    System.Func<Building, bool> idleFilter = (b) => b is Field && ((Field)b).IsReadyForSeed();

                    System.Predicate<ListItem> actionFilter = (li) => (li.tagObject as Recipe).product.type == taskObjectType;

                    // Opens the first unplowed field in GetBuildings order and zooms in to at
                    // least 0.8.
                    controller.AddStep(new PanelOpenStep<FieldInfoPanel>(t.action, () => GetBuilding(unplowedFilter))
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(GetBuilding(unplowedFilter).gameObject);

                            if (CameraController.instance.zoom < 0.8f)
                                CameraController.instance.ZoomTo(0.8f);
                        },
                        pointerShowCheck = () => !Panel.IsShowing<HintsPanel>()
                    });

                    // The plowing drag is typed by the building of the seed type (Wheat gives
                    // Field) and expects FIELD_PLOWED. It is done when TrueForAllNotEmpty finds
                    // every field plowed.
                    controller.AddStep(new DragAndDropStep<FieldInfoPanel>(t.action, GetBuildingForType(taskObjectType),
                            (p) => p.GetActionView(0).transform, GameEvent.Type.FIELD_PLOWED, t.target)
                        {
                            invisibleAnchorResolver = () => GetBuilding(unplowedFilter).transform,
                            targetResolver = (() => GetBuildings<FieldInfoPanel>(unplowedFilter).Select(b => Camera.main.WorldToScreenPoint(b.transform.position)).ToArray()),
                            panelAnchorChecker = (p) => (p.contextObject as Field).IsUnplowed(),
                            isCompleted = () => QuestController.GetBuildings<FieldInfoPanel>
                            (
                                (b) => b is Field
                            )
                            .TrueForAllNotEmpty
                            (
                            (b) => !(b as Field).IsUnplowed()
                            )
                            &&
                            quest.PreviousTasksCompleted(t)
                        });

                    controller.AddStep(new PanelOpenStep<FieldInfoPanel>(t.action, () => GetBuilding(idleFilter))
                    {
                        onActivated = () =>
                        {
                            Building b = GetBuilding(idleFilter);
                            if (b != null)
                                CameraController.instance.FocusOnTarget(b.gameObject);
                        }
                    });

                    // Drags the action whose recipe makes the task type, and is done when at least
                    // target fields are busy with it. GetBuilding can return null here, so the
                    // camera focus and the invisible anchor check for it.
                    controller.AddStep(new DragAndDropStep<FieldInfoPanel>(t.action, taskObjectType,
                            (p) => p.FindActionView(actionFilter).transform, GameEvent.Type.SEED, t.target)
                        {
                            targetResolver = (() => QuestController.GetBuildings<FieldInfoPanel>(idleFilter).Select(b => Camera.main.WorldToScreenPoint(b.transform.position)).ToArray()),
                            panelAnchorChecker = (p) => (p.contextObject as Field).productionController.IsIdle() && (p.contextObject as Field).IsReadyForSeed(),
                            invisibleAnchorResolver = () =>
                            {
                                Building b = GetBuilding(idleFilter);
                                return b != null ? b.transform : null;
                            },
                            isCompleted = () => QuestController.GetBuildings<FieldInfoPanel>
                                             (
                                                (b) => b is Field
                                             )
                                             .Count
                                             ((b) => (b as Field).productionController.IsBusyWith(taskObjectType)) >= t.target
                                             &&
                                             quest.PreviousTasksCompleted(t)
                        });

                    break;
                // Renaming from the farm gate: open the diary from the gate text, edit the name
                // with the book locked, then close the diary.
                case GameEvent.Type.FARM_RENAMED:
                    controller.AddStep(new PanelOpenStep<FarmersDiaryPanel>(t.action, () => GameController.farmGate.textMesh)
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(GameController.farmGate.gameObject);
                        },
                        isCompleted = Panel.IsShowing<FarmersDiaryPanel>
                    });
                    controller.AddStep(new InputFieldEditStep<FarmersDiaryPanel>(t.action, p => p.GetFarmNameInputField())
                    {
                        delay = 1,
                        invisibleAnchorResolver = () => GameController.farmGate.transform,
                        onActivated = () =>
                        {
                            (Panel.current as FarmersDiaryPanel).book.interactable = false;
                        },
                        onCompleted = () =>
                        {
                            (Panel.current as FarmersDiaryPanel).book.interactable = true;
                        }
                    });
                    controller.AddStep(new PanelDismissStep<FarmersDiaryPanel>(t.action, () => Panel.current._closeButton)
                    {
                        delay = 0.5f,
                        pointerShowCheck = () => true
                    });

                    break;
                case GameEvent.Type.PET_HEAL:
                case GameEvent.Type.PET_ENERGIZE:
                case GameEvent.Type.PET_FEED:
                    // PetPanelActionForEvent gives the panel category, and the status button is
                    // that number minus one. For example, PET_HEAL gives 5, so button 4 and
                    // category 5.
                    int panelAction2 = PetPanelActionForEvent(t.action);
                    Func<Pet> petGetter = () => GameController.pets.FirstOrDefault();
                    controller.AddStep(new PanelOpenStep<PetInfoPanel>(t.action, () => petGetter())
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(petGetter().gameObject);
                        }
                    });
                    controller.AddStep(new PanelClickStep<PetInfoPanel>(t.action, (p) => p.GetStatusButton(panelAction2 - 1))
                    {
                        invisibleAnchorResolver = () => petGetter().transform,
                        isCompleted = () => Panel.IsShowing<PetInfoPanel>() && (Panel.current as PetInfoPanel).currentCategory == panelAction2
                    });
                    // The drag expects the task's own event and accepts any event object. It is
                    // done once the first pet's state for the action rises above the initial
                    // value.
                    controller.AddStep(new DragAndDropStep<PetInfoPanel>(t.action, taskObjectType,
                            (p) => p.GetActionView(0).transform,
                            t.action, t.target)
                    {
                        eventVerifier = (e) => true,
                        invisibleAnchorResolver = () => petGetter().transform,
                        targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(petGetter().glassesLocation.position) }),
                        panelAnchorChecker = (panel) => panel.currentCategory == panelAction2,
                        isCompleted = () =>
                        {
                            return petGetter() != null && petGetter().GetStateValue(t.action) > Pet.StateInitialValue();
                        }
                    });
                    break;
                // Play: open the first pet, select the play category (3, so button 2), drag the
                // first action expecting PET_PLAY, then keep the panel open until the
                // PET_PLAY_FINISHED state rises above the initial value, followed by a wait of 2.
                case GameEvent.Type.PET_PLAY_FINISHED:
                    int panelAction3 = PetPanelActionForEvent(t.action);
                    Func<Pet> petGetter2 = () => GameController.pets.FirstOrDefault();
                    controller.AddStep(new PanelOpenStep<PetInfoPanel>(t.action, () => petGetter2())
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(petGetter2().gameObject);
                        }
                    });
                    controller.AddStep(new PanelClickStep<PetInfoPanel>(t.action, (p) => p.GetStatusButton(panelAction3 - 1))
                    {
                        invisibleAnchorResolver = () => petGetter2().transform,
                        isCompleted = () => Panel.IsShowing<PetInfoPanel>() && (Panel.current as PetInfoPanel).currentCategory == panelAction3
                    });
                    controller.AddStep(new DragAndDropStep<PetInfoPanel>(t.action, taskObjectType,
                                (p) => p.GetActionView(0).transform,
                                    GameEvent.Type.PET_PLAY, t.target)
                    {
                        eventVerifier = (e) => true,
                        invisibleAnchorResolver = () => petGetter2().transform,
                        targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(petGetter2().transform.position) }),
                        panelAnchorChecker = (panel) => panel.currentCategory == panelAction3,
                    });

                    controller.AddStep(new PanelOpenStep<PetInfoPanel>(t.action, () => petGetter2())
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(petGetter2().gameObject);
                        },
                        isCompleted = () =>
                        {
                            return petGetter2() != null && petGetter2().GetStateValue(t.action) > Pet.StateInitialValue();
                        }
                    });
                    controller.AddStep(new WaitForSecondsStep(t.action, 2));

                    break;
                case GameEvent.Type.WEARABLE_PUT_ON:
                    // A type named Glasses uses status button 1, and any other type uses button 0;
                    // the expected category is the button plus one.
                    int buttonindex = taskObjectType.Name.Equals("Glasses") ? 1 : 0;
                    Func<Pet> petGetter3 = () => GameController.pets.FirstOrDefault();
                    controller.AddStep(new PanelOpenStep<PetInfoPanel>(t.action, () => petGetter3())
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(petGetter3().gameObject);
                        }
                    });
                    controller.AddStep(new PanelClickStep<PetInfoPanel>(t.action, (p) => p.GetStatusButton(buttonindex ))
                    {
                        invisibleAnchorResolver = () => petGetter3().transform,
                        isCompleted = () => Panel.IsShowing<PetInfoPanel>() && (Panel.current as PetInfoPanel).currentCategory == buttonindex + 1
                    });
                    // The event counts only for a wearable of the task type or a subtype; the step
                    // is done once the pet wears an item with that type name.
                    controller.AddStep(new DragAndDropStep<PetInfoPanel>(t.action, taskObjectType,
                              (p) => p.GetActionView(0).transform,
                                   t.action, t.target)
                    {
                        eventVerifier = (e) => taskObjectType.IsAssignableFrom(e.GetObject().GetType()),
                        invisibleAnchorResolver = () => petGetter3().transform,
                        targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(petGetter3().glassesLocation.position) }),
                        panelAnchorChecker = (panel) => panel.currentCategory == buttonindex + 1,
                        isCompleted = () =>
                        {
                            return petGetter3() != null && petGetter3().GetWearable(taskObjectType.Name) != null;
                        },
                        onCompleted = () =>
                        {
                            // Only when button 0 was used does the gadgets hint open, 3 seconds
                            // after completion.
                            if (buttonindex == 0)
                            {
                                UIController.instance.Invoke(() =>
                                {
                                    UIController.instance.ShowAnimalGadgetsHintPanel();
                                }, 3);
                            }
                        }
                    });
                    break;
                // Obstacles: one open-and-drag pair per removal, each aimed at the remaining
                // obstacle of a given kind that is nearest a fixed point.
                case GameEvent.Type.OBSTACLE_REMOVED:
                    Type[] obstacleTypes = new Type[] { typeof(TreeObstacle), typeof(TrunkObstacle), typeof(StonesObstacle) };
                    // The list is built and sorted once, here, by distance from refPos; lookups
                    // later skip entries that have been destroyed since.
                    var sorted = GameController.obstacles.Values
                    .Where(os => !os.isDestroyed).ToList();
                    Vector3 refPos = new Vector3(69,9,72);
                    sorted.Sort((o1, o2) => Vector3.Distance(refPos, o1.instance.transform.position).CompareTo(Vector3.Distance(refPos, o2.instance.transform.position)));

                    for (int i = 0; i < t.target; i++)
                    {
                        // Removal i uses kind i, clamped to the last entry. The first removal
                        // targets a tree, the second a trunk, and the third and later ones stones.
                        var type = obstacleTypes[Mathf.Min(i, obstacleTypes.Length - 1)];
                        int obstacleNum = i + 1;

                        // While an obstacle panel is open, its obstacle is used; otherwise the
                        // first matching entry in the sorted list.
                        Func<Obstacle> obstacleGetter = () =>
                                    (Panel.IsShowing<ObstaclePanel>()) ? Panel.current.contextObject as Obstacle : sorted.Find((os) => !os.isDestroyed && type.IsAssignableFrom(os.instance.GetType())).instance;
                        // The first open has no delay; later ones have a delay of 4.
                        controller.AddStep(new PanelOpenStep<ObstaclePanel>(t.action, () => obstacleGetter())
                        {
                            delay = obstacleNum == 1 ? 0 : 4,
                            onActivated = () =>
                            {
                                CameraController.instance.FocusOnTarget(obstacleGetter().gameObject);
                            }
                        });

                        controller.AddStep(new DragAndDropStep<ObstaclePanel>(t.action, type,
                        (p) => p.GetActionView(0).transform, t.action, 1)
                        {
                            eventVerifier = (e) => type.IsAssignableFrom(e.GetObject().GetType()),
                            invisibleAnchorResolver = () => obstacleGetter().transform,
                            targetResolver = (() => new Vector3[] { Camera.main.WorldToScreenPoint(obstacleGetter().transform.position) }),
                            isCompleted = () =>
                            {
                                // Done when the global removed count reaches this removal's
                                // number, so removal 2 needs 2 obstacles removed in total.
                                return GameController.removedObstaclesCount >= obstacleNum;
                            }
                        });
                    }

                    controller.AddStep(new WaitForSecondsStep(t.action, 2)
                    {
                        isRequired = true
                    });
                    break;
                case GameEvent.Type.DECORATION_BOUGHT:
                    // Both the task's type and the local copy become Decoration, so the drag step
                    // and its checks use the base class whatever type the task named.
                    t._type = typeof(Decoration);
                    taskObjectType = typeof(Decoration);
                    controller.AddStep(new PanelOpenStep<ShopPanel>(t.action, () => UIController.hud.shopButton)
                    {
                        isCompleted = Panel.IsShowing<ShopPanel>
                    });
                    controller.AddStep(new PanelClickStep<ShopPanel>(t.action, (panel) => panel._decorationsButton)
                    {
                        invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                        isCompleted = () => Panel.IsShowing<ShopPanel>() && typeof(Decoration).IsAssignableFrom((Panel.current as ShopPanel).currentCategory),
                        delay = 1
                    });
                    // The second click opens the Plant sub-category. Its anchor is valid only
                    // while a decoration category is showing in a visible shop.
                    controller.AddStep(new PanelClickStep<ShopPanel>(t.action, (panel) => panel._pathsButton)
                    {
                        invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                        anchorChecker = () => Panel.IsShowing<ShopPanel>() && (!Panel.current.IsHidden()) && typeof(Decoration).IsAssignableFrom((Panel.current as ShopPanel).currentCategory),
                        isCompleted = () => Panel.IsShowing<ShopPanel>() && (Panel.current as ShopPanel).currentCategory.Equals(typeof(Plant)),
						delay = 1
                    });
                    // The dragged item is always FlowerPlotBlue, while the event accepts any
                    // decoration; completion compares the total decoration count with the target.
                    var filter3 = new System.Predicate<ListItem>((item) => (item.tagObject as ShopItem).type.Equals(typeof(FlowerPlotBlue)));
                    controller.AddStep(new DragAndDropStep<ShopPanel>(t.action, taskObjectType,
                        (p) => p.layout.GetElement(filter3).GetChild(0),
                        GameEvent.Type.DECORATION_BOUGHT, t.target)
                    {
                        eventVerifier =  (ev) => typeof(Decoration).IsAssignableFrom(ev.GetObject().GetType()),
                        invisibleAnchorResolver = () => UIController.hud.shopButton.transform,
                        targetResolver = (() => new Vector3[] { Panel.current.GetScreenFreeSpace().center }),
                        panelAnchorChecker = (p) => p.layout.GetElement(filter3) != null,
                        isCompleted = () => GameController.decorations.Count >= t.target
                    });

                    break;
                // Cinema: while the step sequence runs, the ad fallback reports success at once,
                // so the movie step can finish without an ad. The fallback is cleared after
                // WATCH_MOVIE.
                case GameEvent.Type.WATCH_MOVIE:
                    Func<Component> cityBuildingGetter2 = () => Town.cinema;
                    controller.AddStep(new PanelOpenStep<CinemaPanel>(t.action, cityBuildingGetter2)
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(cityBuildingGetter2().transform.position);

                            Town.cinema.watchAdFallback = (success, fail) =>
                            {
                                success();
                            };
                        }
                    });
                    controller.AddStep(new PanelClickStep<CinemaPanel>(t.action, cp => cp._watchAdButton)
                    {
                        invisibleAnchorResolver = () => cityBuildingGetter2().transform
                    });
                    controller.AddStep(new WaitForEventStep(t.action, GameEvent.Type.WATCH_MOVIE)
                    {
                        onCompleted = () => Town.cinema.watchAdFallback = null
                    });
                    break;
                case GameEvent.Type.SPIN_FORTUNE_WHEEL:
                    Func<Component> cityBuildingGetter3 = () => Town.casino;

                    // These changes happen when the steps are built, not when they run: a spin is
                    // added if none is left, and casino ads stay off until the panel is dismissed
                    // or Finish runs.
                    if (Town.casino.GetSpins() < 1)
                        Town.casino.AddSpin();

                    Town.casino.adsEnabled = false;

                    controller.AddStep(new PanelOpenStep<CasinoPanel>(t.action, cityBuildingGetter3)
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(cityBuildingGetter3().transform.position);
                        }
                    });
                    controller.AddStep(new WaitForEventStep(t.action, GameEvent.Type.SPIN_FORTUNE_WHEEL));
                    controller.AddStep(new PanelDismissStep<CasinoPanel>(t.action, () => Panel.current._closeButton)
                    {
                        onCompleted = () => Town.casino.adsEnabled = true
                    });

                    break;

                case GameEvent.Type.ROADSHOP_ITEM_PURCHASED:
                    // The controller is marked locked as soon as the steps are built.
                    controller.isLocked = true;
                    var adsPointGetter = new System.Func<Component>(() => GameController.adsPoint);
                    var filter10 = new System.Predicate<ListItem>((li) => (!((li.tagObject as ShopBox).isEmpty)));
                    var foreignShopGetter = new System.Func<Component>(() => GameController.foreignRoadsideShop);

                    // Opens the ads point after a delay of 2, and on activation points both
                    // roadside shops and the ads point at the tutorial data.
                    controller.AddStep(new PanelOpenStep<AdsPanel>(t.action, adsPointGetter)
                    {
                        delay = 2,
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(adsPointGetter().transform.position);
                            PrepareForRoadsideShopQuest();
                        }
                    });

                    // Clicking the first ad is followed by a wait for GAME_POST_LOAD before the
                    // other player's shop is opened.
                    controller.AddStep(new AdsPanelClickStep(t.action, (p) => p.GetFirstItem())
                    {
                        delay = 1,
                        invisibleAnchorResolver = () => adsPointGetter().transform
                    });

                    controller.AddStep(new WaitForEventStep(t.action, GameEvent.Type.GAME_POST_LOAD));

                    controller.AddStep(new PanelOpenStep<RoadsideShopPanel>(t.action, foreignShopGetter)
                    {
                        onActivated = () => CameraController.instance.FocusOnTarget(foreignShopGetter().transform.position),
                        delay = 1
                    });

                    // Clicks a non-empty box in the other shop; the pointer shown for it is made
                    // non-interactable.
                    controller.AddStep(new ListViewPanelClickStep<RoadsideShopPanel>(t.action, filter10)
                    {
                        invisibleAnchorResolver = () => foreignShopGetter().transform,
                        onPointerShown = pointer =>
                        {
                            pointer.interactable = false;
                        }
                    });

                    // The home button click and the GAME_POST_LOAD after it are required, so quest
                    // completion does not prune them.
                    controller.AddStep(new ButtonClickStep(t.action, UIController.hud.homeButton)
                    {
                        onActivated = () =>
                        {
                        },
                        isRequired = true
                    });

                    controller.AddStep(new WaitForEventStep(t.action, GameEvent.Type.GAME_POST_LOAD)
                    {
                        isRequired = true
                    });

                    break;
                // Sale: open the player's own shop, click an empty box, open the sale creator and
                // confirm. The quantity is set to 5 on attach, and the step counts as done once
                // any box in the shop is not empty.
                case GameEvent.Type.ROADSHOP_SALE_CREATED:
                    var emptyBoxFilter = new System.Predicate<ListItem>((li) => ((li.tagObject as ShopBox).isEmpty));
                    var myShopGetter = new System.Func<Component>(() => GameController.roadsideShop);

                    controller.AddStep(new PanelOpenStep<RoadsideShopPanel>(t.action, myShopGetter)
                    {
                        onActivated = () =>
                        {
                            CameraController.instance.FocusOnTarget(myShopGetter().transform.position);
                            PrepareForRoadsideShopQuest();
                        }
                    });
                    controller.AddStep(new ListViewPanelClickStep<RoadsideShopPanel>(t.action, emptyBoxFilter)
                    {
                        invisibleAnchorResolver = () => myShopGetter().transform
                    });
                    controller.AddStep(new PanelOpenStep<SaleCreatorPanel>(t.action, () => myShopGetter().transform));
                    controller.AddStep(new PanelClickStep<SaleCreatorPanel>(t.action, (p) => p.okButton)
                    {
                        onAttach = () => (Panel.current as SaleCreatorPanel).SetProductQuantity(5, true),
                        invisibleAnchorResolver = () => !Panel.IsShowing<RoadsideShopPanel>() ? myShopGetter().transform : (Panel.current as RoadsideShopPanel).layout.GetElement(emptyBoxFilter).transform,
                        isCompleted = () => (GameController.roadsideShop.GetBoxes().Any((b) => !b.isEmpty))
                    });

                    break;
            }
        }

        // A closing wait that shows the visitor tip again; it is required, so it survives pruning
        // on completion.
        controller.AddStep(new WaitForSecondsStep(GameEvent.Type.NONE, 2)
        {
            delay = 1,
            isRequired = true,
            onActivated = () => controller.ShowVisitorTip(quest, null)
        });

        // Duty reward: open the diary on chapter 1, claim the reward, then close the diary; all
        // three steps are required.
        if (ShouldAddDutyRewardSteps(controller.quest))
        {
            GameEvent.Type eventName = GameEvent.Type.NONE;

            controller.AddStep(new PanelOpenStep<FarmersDiaryPanel>(eventName, () => UIController.hud.farmersDiaryButton)
            {
                onPointerShown = p => { p.transform.localRotation = Quaternion.Euler(0, 0, 140); },
                isRequired = true,
                isCompleted = Panel.IsShowing<FarmersDiaryPanel>,
                onCompleted = () =>
                {
                    if (Panel.IsShowing<FarmersDiaryPanel>())
                        (Panel.current as FarmersDiaryPanel).OnChangeChapter(1);
                }
            });
            // Chapter 1 is selected again on activation, since the previous step sets it only if
            // the diary is already showing.
            controller.AddStep(new DutyRewardStep(eventName)
            {
                delay = 1,
                isRequired = true,
                invisibleAnchorResolver = () => UIController.hud.farmersDiaryButton.transform,
                onActivated = () =>
                {
                    (Panel.current as FarmersDiaryPanel).OnChangeChapter(1);
                }
            });
            controller.AddStep(new PanelDismissStep<FarmersDiaryPanel>(eventName, () => Panel.current._closeButton)
            {
                isRequired = true,
                delay = 0.5f,
                pointerShowCheck = () => true,
                checkCompletionBeforeRun = true
            });
        }

        // The last two required steps: open this quest's panel on the visitor, after dismissing
        // the current panel and zooming out to at most 0.6, then click the claim reward button.
        controller.AddStep(new PanelOpenStep<QuestPanel>(GameEvent.Type.NONE, () => GameController.parking.GetParkingSlot(quest.categoryName).visitor)
        {
            isRequired = true,
            onActivated = () =>
            {
                DismissCurrentPanel();

                CameraController cameraController = CameraController.instance;
                cameraController.FocusOnTarget(GameController.parking.GetParkingSlot(quest.categoryName).visitor.gameObject);

                if (cameraController.zoom > 0.6f)
                    cameraController.ZoomTo(0.6f);
            },
            isCompleted = () => Panel.IsShowing<QuestPanel>() && Panel.current.contextObject == quest
        });

        controller.AddStep(new PanelClickStep<QuestPanel>(0, (panel) => panel._claimRewardButton)
        {
            isRequired = true,
            invisibleAnchorResolver = () =>
            {
                // The anchor falls back to the parking slot when no visitor is parked there.
                ParkingSlot slot = GameController.parking.GetParkingSlot(quest.categoryName);
                return (slot.visitor != null) ? slot.visitor.transform : slot.transform;
            },
            anchorChecker = () => Panel.IsShowing<QuestPanel>() && Panel.current.contextObject == quest
        });

        return controller;
    }

    /// <summary>
    /// Only a prioritized "Farmer" quest that has an ANIMAL_ADDED task matching Chicken gets the
    /// diary reward steps.
    /// </summary>
    private static bool ShouldAddDutyRewardSteps(Quest quest)
    {
        return (quest.isPrioritized && quest.categoryName == "Farmer" && quest.tasks.Any((t) => t.action == GameEvent.Type.ANIMAL_ADDED &&
                                                    t.MatchesType(typeof(Chicken))));
    }

    /// <summary>
    /// Points the other player's shop, the player's own shop and the ads point at generated data
    /// and local handlers, with 6 boxes per shop and backend state ignored.
    /// ResetRoadsideShopQuestState restores the other shop and the ads point, and
    /// ResetSaleQuestState restores the own shop's handlers; neither resets the shop info
    /// overrides.
    /// </summary>
    private static void PrepareForRoadsideShopQuest()
    {
        GameController.foreignRoadsideShop.OverrideShopInfo(new RoadsideShopInfo() { player = PlayerManager.fakeFriend, size = 6 });
        GameController.foreignRoadsideShop.OverrideSalesFetcher(GenerateShopItemsForTutorial);
        GameController.foreignRoadsideShop.OverridePurchaseMethod(FakePurchase);
        GameController.foreignRoadsideShop.ignoreBackendState = true;

        GameController.roadsideShop.OverrideShopInfo(new RoadsideShopInfo() { player = GameController.playerManager.player, size = 6 });
        GameController.roadsideShop.OverrideSellMethod(FakeSell);
        GameController.roadsideShop.OverrideCompleteMethod(FakeComplete);
        GameController.roadsideShop.ignoreBackendState = true;

        GameController.adsPoint.ignoreBackendState = true;
        GameController.adsPoint.OverrideAdsFetcher(GenerateAdsForTutorial);
    }

    /// <summary>
    /// Called from FakeSell once the sold event has been raised.
    /// </summary>
    private static void ResetRoadsideShopQuestState()
    {
        GameController.foreignRoadsideShop.OverrideSalesFetcher(null);
        GameController.foreignRoadsideShop.OverridePurchaseMethod(null);
        GameController.foreignRoadsideShop.ignoreBackendState = false;

        GameController.adsPoint.ignoreBackendState = false;
        GameController.adsPoint.OverrideAdsFetcher(null);
    }

    /// <summary>
    /// Called from FakeComplete after it reports success.
    /// </summary>
    private static void ResetSaleQuestState()
    {
        GameController.roadsideShop.OverrideSellMethod(null);
        GameController.roadsideShop.OverrideCompleteMethod(null);
        GameController.roadsideShop.ignoreBackendState = false;
    }

    /// <summary>
    /// Builds four ad entries, one per display name. Each is covered by the item in the box at the
    /// same index and owned by a Player with fakeFriend's id. GenerateShopItemsForTutorial calls
    /// back synchronously, so boxes holds six items before the loop reads the first four. Levels
    /// come from the integer Random.Range(20, 40), so 20 to 39, and avatar indices run from 1 to 4.
    /// </summary>
    private static void GenerateAdsForTutorial(Action<List<RoadsideShopInfo>> callback)
    {
        var boxes = new List<ShopBox>();
        GenerateShopItemsForTutorial((list) =>
        {
            boxes.AddRange(list);
        });

        var shopInfos = new List<RoadsideShopInfo>();
        var otherPlayer = PlayerManager.fakeFriend;

        string[] names = new string[] { "Lisa", "Tom's Farm", "Happyville", otherPlayer.name };
        for (int i = 0; i < names.Length; i++)
        {
            shopInfos.Add(new RoadsideShopInfo()
            {
                size = 10,
                cover = boxes[i].item,
                player = new Player() { id = otherPlayer.id, name = names[i], avatarIndex = (short)(i + 1), level = UnityEngine.Random.Range(20, 40) }
            });
        }
        callback(shopInfos);
    }

    /// <summary>
    /// Builds one shop entry with size 10, owned by fakeFriend.
    /// </summary>
    private static RoadsideShopInfo CreateFakeShop(RoadShopItem cover)
    {
        return new RoadsideShopInfo()
        {
            size = 10,
            player = PlayerManager.fakeFriend,
            cover = cover
        };
    }

    /// <summary>
    /// Marks the item sold and wakes the storage of its product type before reporting success.
    /// </summary>
    private static void FakePurchase(Player player, RoadShopItem item, Action<bool> callback)
    {
        item.isSold = true;
        Storage.ForType(item.GetProductType()).AwakeForceMode();

        callback(true);
    }

    /// <summary>
    /// Gives the item a fixed id and returns it at once. Five seconds later it raises
    /// ROADSHOP_ITEM_SOLD for the player's own box, as if someone had bought it, then restores the
    /// other shop and the ads point.
    /// </summary>
    private static void FakeSell(RoadShopItem item, Action<RoadShopItem> callback)
    {
        item.id = "123456789";
        callback(item);

        GameController.instance.Invoke(() =>
        {
            var eventData = new BackendEvent
            {
                eventName = GameEvent.Type.ROADSHOP_ITEM_SOLD.ToString(),
                boxIndex = item.boxIndex,
                item = item,
                player = GameController.playerManager.player
            };

            Events.Trigger(GameEvent.Type.ROADSHOP_ITEM_SOLD, eventData);
            ResetRoadsideShopQuestState();

        }, 5f);
    }

    /// <summary>
    /// Reports success, then restores the own shop's sell and complete handlers.
    /// </summary>
    private static void FakeComplete(RoadShopItem item, Action<bool> callback)
    {
        callback(true);
        ResetSaleQuestState();
    }

    /// <summary>
    /// Six boxes with box indices 0 to 5, matching the 6-box size set in
    /// PrepareForRoadsideShopQuest: five corn, and one each of the other products.
    /// </summary>
    private static void GenerateShopItemsForTutorial(Action<List<ShopBox>> callback)
    {
        var items = new List<ShopBox>()
        {
            new ShopBox(new RoadShopItem(new ProductCount(new Corn(), 5), 10, true){ id = "1", boxIndex = 0 }),
            new ShopBox(new RoadShopItem(new ProductCount(new Bread(), 1), 20, true){ id = "2", boxIndex = 1 }),
            new ShopBox(new RoadShopItem(new ProductCount(new HealthSirup(), 1), 15, true){ id = "3", boxIndex = 2 }),
            new ShopBox(new RoadShopItem(new ProductCount(new ChickenFeed(), 1), 10, true){ id = "4", boxIndex = 3 }),
            new ShopBox(new RoadShopItem(new ProductCount(new Saw(), 1), 30, true){ id = "5", boxIndex = 4 }),
            new ShopBox(new RoadShopItem(new ProductCount(new Hatchet(), 1), 15, true){ id = "6", boxIndex = 5 })
        };

        callback(items);
    }

    /// <summary>
    /// Reacts only to this quest becoming complete. It removes every optional step, iterating
    /// backward so removals do not shift indices still to be visited, stops the current step if it
    /// is optional, and unsubscribes so later updates are ignored. Required steps, such as the
    /// reward claim, stay queued.
    /// </summary>
    void OnQuestUpdated(Quest quest)
    {
        if (quest == _quest
            && quest.IsCompleted())
        {
            for (int i = _steps.Count - 1; i >= 0; i--)
            {
                if (!_steps[i].isRequired)
                    _steps.RemoveAt(i);
            }

            if (_currentStep != null && !_currentStep.isRequired)
                _currentStep.Finish();

            GameController.dailyQuests.onQuestUpdated -= OnQuestUpdated;
        }
    }

    /// <summary>
    /// Removing this quest finishes the sequence with full cleanup; next is not used.
    /// </summary>
    void OnQuestRemoved(Quest quest, Quest next)
    {
        if (quest == _quest)
            Finish();
    }

    /// <summary>
    /// Leaves an open InstructionPopup alone; otherwise dismisses whatever panel is current.
    /// </summary>
    private static void DismissCurrentPanel()
    {
        if (!Panel.IsShowing<InstructionPopup>())
            Panel.DismissCurrent(true);
    }

    /// <summary>
    /// Any unlisted event falls back to 3, the same value as play.
    /// </summary>
    private static int PetPanelActionForEvent(GameEvent.Type ev)
    {
        switch (ev)
        {
            case GameEvent.Type.PET_FEED:
                return 4;
            case GameEvent.Type.PET_HEAL:
                return 5;
            case GameEvent.Type.PET_ENERGIZE:
                return 6;
            case GameEvent.Type.PET_PLAY:
            case GameEvent.Type.PET_PLAY_FINISHED:
                return 3;
        }
        return 3;
	}
	
    /// <summary>
    /// Returns a new list ordered by distance from the object of the open PanelT, or an unsorted
    /// copy when that panel is not showing or has no object.
    /// </summary>
    private static List<T> RefPointSort<T, PanelT>(List<T> list) where T : Component where PanelT : Panel
    {
        if (Panel.IsShowing<PanelT>() && Panel.current.contextObject != null)
        {
            var refPosition = (Panel.current.contextObject as Component).transform.position;
            return Sort<T>(list, (a1, a2) => Vector3.Distance(a1.transform.position, refPosition).CompareTo(Vector3.Distance(a2.transform.position, refPosition)));
        }
        else
        {
            return new List<T>(list);
        }
    }

    /// <summary>
    /// Sorts a copy, so the caller's list keeps its order.
    /// </summary>
    private static List<T> Sort<T>(List<T> list, Comparison<T> comparer) where T : Component
    {
        var sorted = new List<T>(list);
        sorted.Sort(comparer);
        return sorted;
    }

    /// <summary>
    /// Null passes through as null. Unlisted types come back unchanged, which is how building types
    /// map to themselves.
    /// </summary>
    public static Type GetBuildingForType(Type type)
    {
        if (type == null)
            return null;

        if (type.Equals(typeof(Egg)) || type.Equals(typeof(Chicken)))
            return typeof(Henhouse);

        if (type.Equals(typeof(Milk)) || type.Equals(typeof(Cow)))
            return typeof(Cowshed);

        if (type.Equals(typeof(Wheat)))
            return typeof(Field);

        if (type.Equals(typeof(ChickenFeed)))
            return typeof(Windmill);

        return type;
    }

    /// <summary>
    /// Only Chicken is mapped, to Egg.
    /// </summary>
    private static Type GetProductForType(Type type)
    {
        if (type.Equals(typeof(Chicken)))
            return typeof(Egg);

        return type;
    }

    /// <summary>
    /// The filter is built on each call and matches the exact runtime type, so subclasses are not
    /// found. The first match in GameController.buildings order wins, or null if there is none.
    /// </summary>
    private static System.Func<Building> CreateGetter(System.Type type)
    {
        return () => GameController.buildings.FirstOrDefault(CreateFilter(type));
    }

    /// <summary>
    /// Passes the base Panel type, so GetBuildings puts the open panel's building first when it
    /// matches the filter.
    /// </summary>
    private static Building GetBuilding(System.Func<Building, bool> filter)
    {
        return GetBuildings<Panel>(filter).FirstOrDefault();
    }

    /// <summary>
    /// Filters the buildings, sorts them by name and rotates the list so the open PanelT's building
    /// comes first. Example: names A, B, C, D with the panel open on C give C, D, A, B. If that
    /// building is not in the list, or is already first, the name order is returned.
    /// </summary>
    private static List<Building> GetBuildings<PanelT>(System.Func<Building, bool> filter) where PanelT : Panel
    {
        var list = GameController.buildings.Where(filter).ToList();

        if (list.Count == 0)
            return list;

        list.Sort((b1, b2) => b1.name.CompareTo(b2.name));

        var first = Panel.IsShowing<PanelT>() && Panel.current.contextObject is Building ?
            Panel.current.contextObject as Building : list[0];

        var idx = list.IndexOf(first);

        if (idx <= 0)
            return list;

        var arr = new List<Building>(list.Count);

        for (int i = 0; i < list.Count; i++)
        {
            arr.Add(list[(idx + i) % list.Count]);
        }

        return arr;
    }

    /// <summary>
    /// Like CreateGetter, but yields every exact-type match, evaluated again on each enumeration.
    /// </summary>
    private static System.Func<IEnumerable<Building>> CreateArrayGetter(System.Type type)
    {
        return () => GameController.buildings.Where(CreateFilter(type));
    }

    private static System.Func<Building, bool> CreateFilter(System.Type type)
    {
        return (Building b) =>
        {
            return b.GetType().Equals(type);
        };
    }

    /// <summary>
    /// The visitor click is asked for unless the quest is a tutorial, the previous quest had the
    /// same category, or the category is "PetPatron".
    /// </summary>
    private bool ShouldAskForFirstClick()
    {
        return !quest.isTutorial && 
               !wasPreviousSameCategory &&
               quest.categoryName != "PetPatron";
    }

    /// <summary>
    /// Storage is counted once and added to the sum over all buildings.
    /// </summary>
    private static int CountProducts(IEnumerable<Building> buildings, Type type)
    {
        return Storage.GetCount(type) + buildings.Sum((b) => CountNotInStorage(b, type));
    }

    public static int CountProducts(Building building, Type type)
    {
        return Storage.GetCount(type) + CountNotInStorage(building, type);
    }

    /// <summary>
    /// Queued buildings add waiting products, queued runs and the running recipe's quantity, so 1
    /// waiting, 2 queued and a running quantity of 1 give 4. Other production buildings count only
    /// a running recipe. Animal buildings count non-idle animals, so 5 animals with 2 idle give 3.
    /// Anything else gives 0.
    /// </summary>
    public static int CountNotInStorage(Building building, Type type)
    {
        if (building is QueuedProductionBuilding)
        {
            var qb = building as QueuedProductionBuilding;
            QueuedProductionController c = qb.productionController;

            int count = qb.productsWaitingToCollect + c.productsInQueue + (!c.IsInProduction() ? 0 : c.currentRecipe.quantity);

            return count;
        }
        else if (building is ProductionBuilding)
        {
            ProductionController c = (building as ProductionBuilding).productionController;
            return (!c.IsInProduction() ? 0 : c.currentRecipe.quantity);
        }
        else if (building is AnimalBuilding)
        {
            var aBuilding = building as AnimalBuilding;
            int total = aBuilding.animals.Count;
            int idle = aBuilding.GetIdleAnimalCount();

            return total - idle;
        }

        return 0;
    }

    /// <summary>
    /// Fixed areas for a few building types, with sizes in multiples of Map.SECTOR_SIZE; any other
    /// type gets zero center and size before the map search.
    /// </summary>
    public static Bounds GetTargetBoundsForBuilding(System.Type buildingType)
    {
        Vector3 size = Vector3.zero;
        Vector3 center = Vector3.zero;

        if (buildingType.Equals(typeof(Windmill)))
        {
            center = new Vector3(74.25f, 0, 61.75f);
            size = Vector3.one * Map.SECTOR_SIZE * 3;
        }
        else if (buildingType.Equals(typeof(Henhouse)))
        {
            center = new Vector3(71.25f, 0, 63.25f);
            size = Vector3.one * Map.SECTOR_SIZE * 3;
        }
        else if (buildingType.Equals(typeof(Field)))
        {
            size = Vector3.one * Map.SECTOR_SIZE;
            int fieldCount = GameController.buildings.Count((b) => b is Field);
            // Fields fill a grid three deep along z. A field count of 4 shifts x back one sector
            // (4 / 3 = 1) and z forward one sector (4 % 3 = 1); a count of 3 shifts x back one
            // sector and leaves z at the base.
            center = new Vector3(62.25f - (fieldCount / 3) * Map.SECTOR_SIZE, 0, 60.25f + (fieldCount % 3) * Map.SECTOR_SIZE);
        }
		else if (buildingType.Equals(typeof(Bakery)))
		{
			center = new Vector3(61.5f, 0f, 67f);
			size = Vector3.one * Map.SECTOR_SIZE * 2;
		}
		else if (buildingType.Equals(typeof(Cowshed)))
		{
			center = new Vector3(70.5f, 0f, 68.5f);
			size = Vector3.one * Map.SECTOR_SIZE * 4;
		}

        // Height is zeroed, so only x and z matter to the map search.
        size.y = 0;
        Bounds b = new Bounds(center, size);
        Vector3 newCenter;
        // When FindSpaceForBounds finds space, its center replaces the fixed one; otherwise the
        // fixed bounds are returned as they are.
        if (GameController.map.FindSpaceForBounds(b, out newCenter))
            b.center = newCenter;
        return b;
    }
}
