/*
 * Drives one AI ship each frame. On Start it may roll a fuel need. If it has one, it reserves a
 * free ChargingStation, flies to its park point and draws energy through the station until the
 * rolled amount is reached. It then releases the station and flies to EndPortal, where it destroys
 * itself. needToCharge and isCharging together pick the phase, and Spawner sets EndPortal and the
 * fuel fields right after instantiation, before Start rolls the need.
 */
using UnityEngine;

public class AIShip : MonoBehaviour
{
    //How much fuel the ship needs to reach its destination
    public float fuelNeeded = 0;
    private float totalFuelCharged = 0;
    public bool needToCharge = false;
    public Transform EndPortal;

    public float Speed = 5f;
    public float batteryCapacity = 10f;
    public float joulesASecond = 2f;

    public float fuelNeedChance = 0.5f;

    public float minimumRefillAmount = 0.2f;

    ChargingStation cs;

    bool isCharging = false;

    private const int MAX_FIND_ATTEMPTS = 10;
    private int failedFindAttempts;

    // Use this for initialization
    void Start()
    {
        if (Random.Range(0f, 1f) <= fuelNeedChance)
        {
            needToCharge = true;
            // Example: batteryCapacity 10 and minimumRefillAmount 0.2 give a need between 2 and 10
            // joules.
            fuelNeeded = Random.Range(batteryCapacity * minimumRefillAmount, batteryCapacity);
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (needToCharge)
        {
            if (!isCharging)
            {
                if (!cs)
                {
                    FindChargingStation();
                }


                if (cs)
                {
                    //Checking out arrived destination
                    if (Vector2.Distance(transform.position, cs.ShipParkPosition.position) < 1f)
                    {
                        // Within 1 unit the ship snaps onto the park transform and switches to
                        // charging.
                        transform.position = cs.ShipParkPosition.position;
                        transform.rotation = cs.ShipParkPosition.rotation;
                        isCharging = true;
                    }
                    else
                    {//Navigating towards destination
                        Vector2 diff = cs.ShipParkPosition.position - transform.position;
                        diff.Normalize();
                        // Atan2(x, y) measures the angle clockwise from +Y, and negating it turns
                        // the ship's up axis toward the target; a target due right gives diff (1,
                        // 0), 90 degrees, so a z rotation of -90.
                        float rot_z = Mathf.Atan2(diff.x, diff.y) * Mathf.Rad2Deg;
                        transform.rotation = Quaternion.Euler(0f, 0f, -rot_z);

                        // Moves a fixed 0.1 units each frame, not scaled by frame time.
                        transform.position = Vector2.MoveTowards(transform.position, cs.ShipParkPosition.position, 0.1f);
                    }
                }
            }
            else
            {//Charging
                // The station returns what the grid could actually supply, which can be less than
                // asked; at 2 J/s and 60 fps each frame asks for about 0.033 J.
                float takenEnergy = cs.TakeEnergy(joulesASecond * Time.deltaTime);
                totalFuelCharged += takenEnergy;

                if (totalFuelCharged >= fuelNeeded)
                {//Charged enough for the journey
                    // Frees the station for the next ship; from now on the portal branch runs.
                    cs.Leave();
                    needToCharge = false;
                }
            }

        }
        else
        {
            //Go towards the portal
            Vector2 diff = (EndPortal.position - transform.position);
            diff.Normalize();

            float rot_z = Mathf.Atan2(diff.x, diff.y) * Mathf.Rad2Deg;
            transform.rotation = Quaternion.Euler(0f, 0f, -rot_z);

            transform.position = Vector2.MoveTowards(transform.position, EndPortal.position, 0.1f);

            if (EndPortal)
            {
                float destinationDistance = Vector2.Distance(transform.position, EndPortal.position);
                //We've reached the portal so delete the ship
                if (destinationDistance <= 1f)
                {
                    Destroy(gameObject);

                }
            }
        }
    }

    public void FindChargingStation()
    {
        ChargingStation[] chargingStations = FindObjectsOfType<ChargingStation>();

        foreach (ChargingStation cs_ in chargingStations)
        {
            if (cs_.RequestUse(this))
            {
                cs = cs_;
                break; //break, as we just need one.
            }
        }

        if (cs == null)
        {
            failedFindAttempts++;

            // Because this runs every frame while no station is held, the ship is destroyed on the
            // eleventh failed frame.
            if (failedFindAttempts > MAX_FIND_ATTEMPTS)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
