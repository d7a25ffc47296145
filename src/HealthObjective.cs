/*
 * Each frame it shows an ObjectHealth's health fraction on a fill bar. It fires ThresholdEvent
 * once when health falls to HealthThreshold or below, and after that the bar stops updating.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class HealthObjective : MonoBehaviour
{
    public ObjectHealth Health;
    public float HealthThreshold;
    public Image HealthBar;
    public UnityEvent ThresholdEvent;

    private bool _hasPopped;
    
    private void Start()
    {
        
    }

    private void Update()
    {
        if (_hasPopped)
        {
            return;
        }
        
        HealthBar.fillAmount = Health.Health / Health.MaxHealth;
        
        if (Health.Health <= HealthThreshold)
        {
            ThresholdEvent.Invoke();
            _hasPopped = true;
        }
    }
}
