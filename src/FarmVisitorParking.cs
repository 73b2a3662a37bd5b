using System.Collections;
using UnityEngine;

/// <summary>
/// Parking para la entrada y salida de visitantes externos.
/// Contiene 4 zonas:
/// - El inicio de los 3 cortos
/// - El fin de y el inicio de 2 largos
/// - El fin de los 3 cortos
/// - El fin del largo
/// Los dos primeros son para la llegada, los dos ultimos para la salida
/// </summary>
public class FarmVisitorParking : Parking {
    private ParkingSlot _deliveryTruckSlot;

    protected override IEnumerator Initialize() {
        // The last child is kept for the delivery truck before the base builds the slot list.
        _deliveryTruckSlot = transform.GetChild(transform.childCount - 1).GetComponent<ParkingSlot>();
        return base.Initialize();
    }

    protected override void OnGameInitialized() {
        base.OnGameInitialized();
        // Drops the last slot from general use so visitors never take the delivery truck slot.
        _parkingSlots.RemoveAt(_parkingSlots.Count - 1);    // Exclude the last slot to be used as parking/toll start
    }

    public ParkingSlot deliveryTruckSlot {
        get { return _deliveryTruckSlot; }
    }
}
