/*
 * Spawns droppings behind random animals and keeps them across saves. On load it disposes the live
 * objects. On the player's own farm it then restores saved positions, adds droppings earned while
 * away and schedules repeated spawns. On another farm it spawns a clamped count without recording
 * positions. _poos holds the own farm's saved positions, _allPoos the live objects, and
 * _poosToSpawnOnOtherFarm a count raised by collecting at home and lowered by collecting
 * elsewhere. WriteState and ReadState must keep the same field order.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class PooController : LazyMonoBehaviour, SerializableObject {
    private int _pooAbsenceDelay;
    private int _pooIngameDelay;
    private int _poosMax;

    private List<GameObject> _allPoos = new List<GameObject>();
    private List<Vector3> _poos = new List<Vector3>();
    private System.DateTime _lastPooDate;
    private int _poosToSpawnOnOtherFarm;
    private System.Action _spawnPooAction;

    protected override void Awake() {
        base.Awake();
        GameSerializer.RegisterController(this);
    }

    protected override void OnGameInitialized() {
        base.OnGameInitialized();
        _lastPooDate = Utils.CurrentTimeUtc();
    }

    protected override void InitRemoteProperties()
    {
        base.InitRemoteProperties();
        _pooAbsenceDelay = Params.GetGeneralGameParam<int>("POO_ABSENCE_DELAY");
        _pooIngameDelay = Params.GetGeneralGameParam<int>("POO_INGAME_DELAY");
        _poosMax = Params.GetGeneralGameParam<int>("POOS_MAX");
    }

    protected override void OnGameLoaded() {
        base.OnGameLoaded();
        Cleanup();
        if(GameController.playerManager.IsCurrentPlayerMe()) {
            foreach (var poo in _poos) {
                InstantiatePoo(poo);
            }
            AddPoosOnComeBack();
                
            _spawnPooAction = () => SpawnAnimalPoo(true, true);
            InvokeRepeating(_spawnPooAction, _pooIngameDelay, _pooIngameDelay);
        } else {
            // Stops the repeating spawn started when the own farm was loaded, so it does not keep
            // adding droppings while another farm is shown.
            CancelInvoke(_spawnPooAction);
            _poosToSpawnOnOtherFarm = ClampPoosToSpawn(_poosToSpawnOnOtherFarm);
            for (int i = 0; i < _poosToSpawnOnOtherFarm; ++i) {
                SpawnAnimalPoo(false, false);
            }
        }
    }

    private void Cleanup() {
        for (var i = _allPoos.Count - 1; i >= 0; i--) {
            var poo = _allPoos[i];
            ObjectPool.Dispose(poo);
            _allPoos.Remove(poo);
        }
    }
    
    private void AddPoosOnComeBack() {
        var currentDate = Utils.CurrentTimeUtc();
        var diff = currentDate.Subtract(_lastPooDate);
        // For example, 600 seconds away with a 120-second delay gives 5, before clamping.
        var poosCount = Mathf.FloorToInt(Convert.ToSingle(diff.TotalSeconds) / _pooAbsenceDelay);
        poosCount = ClampPoosToSpawn(poosCount);
        for (int i = 0; i < poosCount; ++i) {
            SpawnAnimalPoo(false, true);
        }

        _lastPooDate = currentDate;
    }

    private int ClampPoosToSpawn(int amount) {
        int count = amount;
        // Capped by both the maximum and the animal count: 7 requested, with a maximum of 5 and 3
        // animals, gives 3.
        count = Mathf.Clamp(count, 0, _poosMax);
        count = Mathf.Clamp(count, 0, GameController.animals.Count);
        return count;
    }

    private void SpawnAnimalPoo(bool withAnim, bool playersFarm) {
        if (GameController.animals.Count > 0 && _poos.Count < _poosMax) {
            var animalIndex = UnityEngine.Random.Range(0, GameController.animals.Count);
            var animal = GameController.animals[animalIndex];
            // Half a unit behind the animal, opposite the way it faces.
            Vector3 pooPosition = animal.transform.position - animal.transform.forward * 0.5f;
            if (withAnim) {
                animal.MakePoo();
                _lastPooDate = Utils.CurrentTimeUtc();
            }

            // With animation the object appears 1.5 seconds later, while the position is recorded
            // immediately.
            Invoke(() => InstantiatePoo(pooPosition), withAnim ? 1.5f : 0f);
            if (playersFarm) {
                _poos.Add(pooPosition);
            }
        }
    }

    public void CollectPoo(Poo poo) {
        if(GameController.playerManager.IsCurrentPlayerMe()) {
            // Removal matches the exact position, so it depends on the object still sitting where
            // it was spawned.
            _poos.Remove(poo.transform.position);
            _poosToSpawnOnOtherFarm++;
        } else {
            _poosToSpawnOnOtherFarm = Mathf.Max(0, _poosToSpawnOnOtherFarm - 1);
        }
        Events.Trigger(GameEvent.Type.POO_COLLECTED, poo);
    }

    private void InstantiatePoo(Vector3 position) {
        // The object is positioned and tracked only when the asynchronous fetch calls back.
        ObjectPool.GetObjectAsync<GameObject>(Prefabs.POO, (p) => {
            p.transform.position = position;
            _allPoos.Add(p);
        });
    }
    
    public void WriteState(ES2Writer writer) {
        writer.Write(_poos);
        writer.Write(_poosToSpawnOnOtherFarm);
        // Stored as ticks, and ReadState rebuilds the DateTime from that long in the same order.
        writer.Write(_lastPooDate.Ticks);
    }

    public void ReadState(StateReader reader) {
        _poos = reader.reader.ReadList<Vector3>();
        _poosToSpawnOnOtherFarm = reader.Read<int>();
        _lastPooDate = new DateTime(reader.Read<long>());
    }
}
