/// <summary>
/// A building that collects energy for harvesters to take.
/// </summary>
public interface IEnergyCollector
{
    /// <summary>
    /// Takes the requested joules and returns at most what the collector holds.
    /// </summary>
    float TakeEnergy(float joules);
}
