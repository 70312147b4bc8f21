/*
 * Charges a growing payment from the game's money each time a MinuteTimer reaches paymentTime
 * seconds, and raises OnSuccessfulPayment or OnFailedPayment. StartTimer must be called to begin
 * counting; the check runs in Update.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class PaymentManager : MonoBehaviour
{
    public UnityEvent OnSuccessfulPayment, OnFailedPayment;
    public int totalPayment { get; private set; }
    
    private int nextPayment;

    public int paymentTime = 60;
    public int FirstPayment = 1000;
    public float PaymentMultiplier = 1.5f;

    private MinuteTimer _timer = new MinuteTimer();

    // Start is called before the first frame update
    void Start()
    {
        // Set in Start rather than the field initializer, so an inspector edit to FirstPayment is
        // the value used.
        nextPayment = FirstPayment;
    }

    public void StartTimer()
    {
        _timer.Reset();
        _timer.Start();
    }

    public void PauseTimer()
    {
        _timer.Pause();
    }

    // Update is called once per frame
    void Update()
    {
        if(_timer.IsRunning && _timer.getTotalSeconds() >= paymentTime)
        {
            // Pausing first makes the check fire once per period; after a failed payment the timer
            // stays paused until StartTimer is called again.
            _timer.Pause();
            if (GameManager.Instance.CanTakeMoney(nextPayment))
            {
                GameManager.Instance.TakeMoney(nextPayment);
                totalPayment += nextPayment;
                // Rounds up, so with defaults the payments go 1000, 1500, 2250, 3375.
                nextPayment = Mathf.CeilToInt(nextPayment * PaymentMultiplier);
                OnSuccessfulPayment.Invoke();
                StartTimer();
                
            }
            else
            {
                OnFailedPayment.Invoke();
            }
        }
    }

    public int GetSecondsToNextPayment()
    {
        return paymentTime - _timer.getTotalSeconds();
    }

    public int GetNextPayment()
    {
        return nextPayment;
    }
}
