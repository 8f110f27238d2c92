using UnityEngine;
using Evdarel;

/// <summary>
/// Hands cargo between itself and a delivery drone; serves only one drone at a time.
/// </summary>
public class DronePickUpSpot : MonoBehaviour
{
    public GameObject currentCargo = null;

    private DroneView currentDeliveryDrone = null;
    private bool droneAssigned = false;

    private void OnTriggerEnter(Collider col)
    {
        if(col.GetComponent<DroneView>() != null)
        {
            // While a drone is assigned, other drones passing through are ignored.
            if (!droneAssigned)
            {
                currentDeliveryDrone = col.GetComponent<DroneView>();

                //Rotate incomin drone before loading cargo to smooth out corners
                if(currentCargo != null)
                {
                    currentDeliveryDrone.RotateForPickUp(currentDeliveryDrone.runtimeModel.NodeMoveSpeed, currentCargo.transform.rotation);
                }

                // The drone is held until the swap in onReached calls SendDrone or GetCargo.
                currentDeliveryDrone.HoldDrone();
                droneAssigned = true;

                currentDeliveryDrone.OnNodeReached += onReached;
            }
        }
    }

    private void onReached(INode node)
    {
        // Gives cargo only to an empty drone; otherwise it takes whatever the drone carries.
        if (currentCargo != null && currentDeliveryDrone.MyCargo == null)
        {
            // There is Cargo here --> Drone gets Cargo
            TransferCargo(currentDeliveryDrone);
        }
        else
        {
            // There is no Cargo here --> Drone gets nothing
            GetCargo(currentDeliveryDrone);
        }
    }

    // Gets cargo from attached drone
    public void GetCargo(DroneView DeliveryDrone)
    {
        // Unsubscribes and frees the spot before taking the cargo, even when the drone carries
        // none.
        DeliveryDrone.OnNodeReached -= onReached;
        droneAssigned = false;

        GameObject go = DeliveryDrone.GetCargo();

        if(go == null) // No cargo to get? Just return
        {
            return;
        }

        currentCargo = go;
        currentCargo.transform.SetParent(transform);
    }

    // Gives cargo to drone
    public void TransferCargo(DroneView DeliveryDrone)
    {
        DeliveryDrone.OnNodeReached -= onReached;
        droneAssigned = false;

        // Requires currentCargo to be non-null, which onReached checks.
        DeliveryDrone.SendDrone(currentCargo.transform);
        currentCargo = null;
    }
}
