/*
 * A component under a pet that turns rest points the pet walks into into movement targets and
 * lists beds on the map. Subclasses decide which map objects the pet may rest on and whether it
 * wants to. It depends on the parent Pet and its PetMovementController, set in Awake.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public abstract class PetController : Handler
{
    protected Pet _pet;
    protected PetMovementController _movement;

    public virtual void Awake()
    {
        _pet = GetComponentInParent<Pet>();
        _movement = _pet.movement as PetMovementController;
    }

    public abstract bool DoesPetWantThat();

    /// <summary>
    /// Ignored while playing, when not placed, or when a rest point is already assigned.
    /// </summary>
    protected virtual void OnTriggerEnter(Collider collider)
    {
        if (_pet.playing || !_pet.isPlacedOnMap)
        {
            return;
        }

        if (collider.CompareTag("RestPoint") && _movement.currentRestPoint == null)
        {
            var rp = collider.GetComponent<RestPoint>();
            if (CanTakeRestPoint(rp))
            {
                if (DoesPetWantToGoToBed() || DoesPetWantThat())
                {
                    _movement.MoveToRestPoint(rp);
                }
            }
        }
    }

    private bool CanTakeRestPoint(RestPoint rp)
    {
        return (rp != null && CanRestThere(rp.parent));
    }

    protected abstract bool CanRestThere(MapObject mo);


    public List<PetHouse> GetBedsOnMap()
    {
         return GameController.decorations.Where(d => CanRestThere(d)).Select(d => d as PetHouse).ToList();
    }

    private bool DoesPetWantToGoToBed()
    {
        return _pet.state.energy < _pet.energyWarningLevel ;
    }
}
