using UnityEngine;

/// <summary>
/// Counts the whole seconds of game time that pass while it runs. Pause keeps the count, Start goes
/// on from it and Reset sets it to 0.
/// </summary>
public class MinuteTimer
{
    private float countedSeconds;
    private float runningSince;
    private bool running;

    public bool IsRunning { get { return running; } }

    public void Reset()
    {
        countedSeconds = 0;
        runningSince = Time.time;
    }

    public void Start()
    {
        if (!running)
        {
            runningSince = Time.time;
            running = true;
        }
    }

    public void Pause()
    {
        countedSeconds = CountedSeconds();
        running = false;
    }

    public int getTotalSeconds()
    {
        return Mathf.FloorToInt(CountedSeconds());
    }

    private float CountedSeconds()
    {
        return running ? countedSeconds + Time.time - runningSince : countedSeconds;
    }
}
