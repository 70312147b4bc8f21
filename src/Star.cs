/*
 * Each physics step, feeds energy to every SolarPanel whose centre lies beyond DeathRadius within
 * the overlap circle. The amount falls off linearly from the DeathRadius edge out to EnergyRadius.
 */
using UnityEngine;

public class Star : MonoBehaviour
{
    public float EnergyRadius = 40f;
    public float DeathRadius = 28f;
    public float EnergyOutput = 10f;

    void FixedUpdate()
    {
        Collider2D[] hit = Physics2D.OverlapCircleAll(transform.position, EnergyRadius);

        foreach(Collider2D col in hit)
        {
            float dis = Vector2.Distance(transform.position, col.transform.position);
            if(dis > DeathRadius)
            {
                SolarPanel panel = col.GetComponent<SolarPanel>();
                if(panel != null)
                {
                    float deltaDistance = dis - DeathRadius;
                    float maxDelta = EnergyRadius - DeathRadius;

                    // With defaults maxDelta is 12; a panel at distance 34 has deltaDistance 6, so
                    // multiplier is 0.5 and it gets 5 per second.
                    float multiplier = (maxDelta - deltaDistance) / maxDelta;

                    float amount = multiplier * EnergyOutput;

                    // Scaling by the physics step makes EnergyOutput a per-second rate.
                    amount *= Time.fixedDeltaTime;
                    
                    panel.GiveEnergy(amount);
                }
            }
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.red;
        Gizmos.DrawWireSphere(transform.position, DeathRadius);

        Gizmos.color = Color.blue;
        Gizmos.DrawWireSphere(transform.position, EnergyRadius);
    }
}
