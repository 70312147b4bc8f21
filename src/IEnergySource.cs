/*
 * Contract for components that accept joules and yield requested joules.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public interface IEnergySource
{
    void GiveEnergy(float joules);

    float TakeEnergy(float targetJoules);
}
