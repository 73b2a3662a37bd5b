/*
 * Spawns and tracks ambient wildlife: a repeating cycle tops up each species by at most one per
 * tick, up to its cap. Animals come from the object pool asynchronously and are placed on hidden
 * spawn points or trees. Each list counts only animals actually placed, and animals remove
 * themselves through OnDestroyAnimal when disabled. Birds may carry a reward rolled from remote
 * parameters, and a gem reward switches them to the ad bird prefab.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;

public class WildLifeController : LazyMonoBehaviour
{
    private static WildLifeController _instance;

    public static WildLifeController instance { get { return _instance; } }

    public static readonly int MAX_BIRDS = 14;
    public static readonly int MAX_FROGS = 8;
    public static readonly int MAX_FOXES = 2;
    public static readonly int MAX_RABBITS = 13;
    public static readonly int MAX_BUTTERFLIES = 25;
    public static readonly int MAX_DUCKS = 5;
    public static readonly int MAX_SWANS = 3;

    [SerializeField]
    private Transform[] _frogsSpawnPoints;
    [SerializeField]
    private Transform[] _foxSpawnPoints;
    [SerializeField]
    private Transform[] _rabbitsSpawnPoints;
    [SerializeField]
    private Transform[] _butterfliesSpawnPoints;
    [SerializeField]
    private Transform[] _waterBirdSpawnPoints;

    private List<Bird> _birds = new List<Bird>();
    private List<Frog> _frogs = new List<Frog>();
    private List<Fox> _foxes = new List<Fox>();
    private List<Rabbit> _rabbits = new List<Rabbit>();
    private List<Butterfly> _butterflies = new List<Butterfly>();
    private List<WaterBird> _ducks = new List<WaterBird>();
    private List<WaterBird> _swans = new List<WaterBird>();

    private string[] _butterfliesColors = new string[] { "Red", "Blue", "White" };
    private Transform _treesContainer;
    private static float _birdTreasureChance;

    public WildLifeController()
    {
        // The newest instance takes the static reference; Destroy on the previous one removes only
        // that component.
        if (WildLifeController._instance != null)
        {
            Destroy(WildLifeController._instance);
        }
        WildLifeController._instance = this;
    }

    protected override void Awake()
    {
        _treesContainer = GameObject.Find("Board/Trees").transform;
        base.Awake();
    }

    protected override void OnGameInitialized()
    {
        // First cycle 5 seconds after initialization, then every 10 seconds.
        InvokeRepeating(Cycle, 5f, 10f);
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();
        _birdTreasureChance = Params.GetGeneralGameParam<float>("BIRD_TREASURE_CHANCE");
    }

    private void Cycle()
    {
        // No wildlife spawns while an intro mode is set.
        if (GameController.introMode != null) return;
        CycleBirds();
        CycleFrogs();
        CycleFoxes();
        CycleRabbits();
        CycleButterflies();
        CycleWaterBirds();
    }

    private void CycleBirds()
    {
        if (_birds.Count < MAX_BIRDS)
        {
            var tree = FindNotVisibleTree();
            var birdReward = GenerateBirdReward();
            // The reward is rolled before the pool request so the prefab can depend on it: any
            // gems select the ad bird.
            string birdName = birdReward != null && birdReward.Count<Gems>() > 0 ? Prefabs.ANIMAL_AD_BIRD : Prefabs.ANIMAL_BIRD;
            ObjectPool.GetObjectAsync<GameObject>(birdName, delegate(GameObject a)
            {
                a.transform.position = Vector3.zero;
                a.transform.rotation = Quaternion.identity;
                var bird = a.GetComponent<Bird>();
                _birds.Add(bird);
                if (birdReward != null)
                {
                    bird.AttachTreasure(new Reward(birdReward.items));
                }
                // With no free hidden tree, the bird starts at the origin and flies at once;
                // transforms are synced first so physics sees the reset position.
                if (tree == null)
                {
                    Utils.PhysicsSyncTransforms();
                    bird.movement.StartMoving();
                }
                else
                {
                    // Otherwise it sits on the tree's spawn point, which FindNotVisibleTree then
                    // treats as occupied.
                    bird.transform.SetParent(tree.Find("Model/SpawnPoint"), false);
                }
            });
        }
    }

    private void CycleFrogs()
    {
        if (_frogs.Count < MAX_FROGS)
        {
            SpawnAndAdd<Frog>(Prefabs.ANIMAL_FROG, _frogsSpawnPoints, _frogs);
        }
    }

    private void CycleFoxes()
    {
        if (_foxes.Count < MAX_FOXES)
        {
            string name = Prefabs.GetAnimalName("Fox");
            SpawnAndAdd<Fox>(name, _foxSpawnPoints, _foxes);
        }
    }

    private void CycleRabbits()
    {
        if (_rabbits.Count < MAX_RABBITS)
        {
            string name = Prefabs.GetAnimalName("Rabbit");
            SpawnAndAdd<Rabbit>(name, _rabbitsSpawnPoints, _rabbits);
        }
    }

    private void CycleButterflies()
    {
        if (_butterflies.Count < MAX_BUTTERFLIES)
        {
            string name = Prefabs.GetAnimalName("Butterfly" + Utils.Random(_butterfliesColors));
            SpawnAndAdd<Butterfly>(name, _butterfliesSpawnPoints, _butterflies);
        }
    }

    private void CycleWaterBirds()
    {
        if (_ducks.Count < MAX_DUCKS)
        {
            string name = Prefabs.GetAnimalName("Duck");
            SpawnAndAdd<WaterBird>(name, _waterBirdSpawnPoints, _ducks, a => a.movement.StartMoving(0.2f));
        }
        else if (_swans.Count < MAX_SWANS)
        {
            // Swans spawn only once the duck list is full, and both share the water spawn points.
            string name = Prefabs.GetAnimalName("Swan");
            SpawnAndAdd<WaterBird>(name, _waterBirdSpawnPoints, _swans, a =>a.movement.StartMoving(0.2f));
        }
    }

    void SpawnAndAdd<T>(string name, Transform[] spawnPoints, List<T> list, Action<T> callback = null) where T: Animal
    {
        if (spawnPoints == null || spawnPoints.Length == 0) return;

        ObjectPool.GetObjectAsync<GameObject>(name, delegate(GameObject a)
        {
            T comp = a.GetComponent<T>();
            Bounds bounds = comp.GetBounds();
            LayerMask mask = comp.movement.collisionMask;
            // Points are filtered when the object arrives rather than when requested, so the
            // checks reflect the current camera and animals. Each point must be off-camera and
            // clear of colliders on this animal's collision mask.
            Transform spawnPoint = Utils.Random(spawnPoints.Where(t => Utils.IsOutOfCamera(t.position) && !OverlapsAnotherAnimal(t.position, bounds, mask)).ToArray());
            if (spawnPoint != null)
            {
                a.transform.SetParent(spawnPoint, false);
                list.Add(comp);

                if (callback != null)
                {
                    callback(comp);
                }
            }
            else
            {
                // With no usable point, the object is handed back through Dispose and the list
                // does not grow, so the next cycle retries.
                comp.Dispose();
            }
        });
    }

    bool OverlapsAnotherAnimal(Vector3 position, Bounds bounds, LayerMask layerMask)
    {
        // An axis-aligned box of the animal's half-size is tested at the point: bounds of size
        // 2×1×2 give extents 1×0.5×1, reaching one unit either side horizontally.
        var cols = Physics.OverlapBox(position, bounds.extents, Quaternion.identity, layerMask);
        return cols.Length > 0;
    }

    /// <summary>
    /// This overload parents directly under the given transform with no visibility or overlap
    /// check; a null parent requests nothing.
    /// </summary>
    public void SpawnAndAdd<T>(string name, Transform parent, List<T> list, Action<GameObject> callback = null)
    {
        if (parent != null)
        {
            ObjectPool.GetObjectAsync<GameObject>(name, delegate(GameObject a)
            {
                a.transform.SetParent(parent, false);
                list.Add(a.GetComponent<T>());

                if (callback != null)
                {
                    callback(a);
                }
            });
        }
    }

    private Reward GenerateBirdReward()
    {
        // Only farms above level 0 roll, and only a BIRD_TREASURE_CHANCE fraction of birds get any
        // treasure.
        if (GameController.farmLevel > 0 && UnityEngine.Random.value < _birdTreasureChance)
        {
            // One roll serves every threshold, so they are cumulative. With gem chance 0.2 and
            // experience chance 0.5, a roll of 0.1 gives gems when a rewarded ad is available and
            // experience otherwise; 0.3 gives experience and 0.7 gives coins.
            float val = UnityEngine.Random.value;
            if (AdManager.instance.IsRewardedAdAvailable(false) && val < Params.GetGeneralGameParam<float>("BIRD_TREASURE_GEM_CHANCE"))
            {
                return new Reward().SetGems(Params.GetGeneralGameParam<int>("BIRD_TREASURE_GEM_COUNT"));
            }
            if (val < Params.GetGeneralGameParam<float>("BIRD_TREASURE_EXP_CHANCE"))
            {
                int expCount = Params.GetGeneralGameParam<int>("BIRD_TREASURE_EXP_PER_LEVEL") * GameController.farmLevel;
                // The integer Range excludes its max: 10 experience per level at level 3 gives 30,
                // so the reward is 15 to 29.
                return new Reward().SetExperience(UnityEngine.Random.Range(expCount / 2, expCount));
            }
            else
            {
                // Coins per level are a float, rounded after scaling: 2.4 at level 3 gives 7, and
                // integer halving then yields 3 to 6 coins.
                int coinsCount = Mathf.RoundToInt(Params.GetGeneralGameParam<float>("BIRD_TREASURE_COINS_PER_LEVEL") * GameController.farmLevel);
                return new Reward().SetCoins(UnityEngine.Random.Range(coinsCount / 2, coinsCount));
            }
        }
        return null;
    }

    private Transform FindNotVisibleTree()
    {
        var cam = CameraController.instance;
        // Both decorations and tree obstacles are expected to have a Model/SpawnPoint child, since
        // the filter below reads it.
        List<MapObject> nonCollectibles = GameController.decorations
            .Where(d => d.AttractsBirds())
            .OfType<MapObject>()
            .ToList();
        nonCollectibles
            .AddRange(
                GameController.obstacles.Values
                .Where(os => !os.isDestroyed && os.instance is TreeObstacle)
                .Select(os => os.instance)
            );
        nonCollectibles = nonCollectibles.Where(
            t =>
            {
                // A tree qualifies only when out of view and its spawn point holds no child, so
                // each tree hosts at most one bird.
                return !cam.IsInViewport(t.transform.position) && t.transform.Find("Model/SpawnPoint").childCount == 0;
            }
        ).ToList();
        if (nonCollectibles.Count > 0)
        {
            return Utils.Random(nonCollectibles).transform;
        }
        return null;
    }

    public void OnDestroyAnimal(Animal a)
    {
        // Keeping these lists accurate is what lets the caps admit replacements on later cycles.
        if (a is Bird || a is AdBird)
        {
            _birds.Remove(a as Bird);
        }
        else if (a is Frog)
        {
            _frogs.Remove(a as Frog);
        }
        else if (a is Fox)
        {
            _foxes.Remove(a as Fox);
        }
        else if (a is Rabbit)
        {
            _rabbits.Remove(a as Rabbit);
        }
        else if (a is Butterfly)
        {
            _butterflies.Remove(a as Butterfly);
        }
        else if (a is WaterBird)
        {
            // One type serves both ducks and swans, so it is removed from both lists; Remove on
            // the list not holding it changes nothing.
            _ducks.Remove(a as WaterBird);
            _swans.Remove(a as WaterBird);
        }
    }
}
