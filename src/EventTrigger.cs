/*
 * Fires a UnityEvent once, in one of two ways: when a collider with a given tag or named component
 * enters this trigger, or after Timer seconds have passed. _triggered latches after the first
 * firing, so later entries and the timer are ignored from then on. The Odin ShowIf attributes show
 * only the field that fits the chosen trigger type in the inspector.
 */
using UnityEngine;
using UnityEngine.Events;
using Sirenix.OdinInspector;




public class EventTrigger : MonoBehaviour
{
    public enum TriggerType { Tag, Component, Timer}
    public TriggerType Trigger;
    [ShowIf("Trigger", TriggerType.Tag, true)]
    public string Tag;
    [ShowIf("Trigger", TriggerType.Component, true)]
    public string Component;
    [ShowIf("Trigger", TriggerType.Timer, true)]
    public float Timer;


    public UnityEvent Event;

    float _elapsedTimer;

    bool _triggered;

    void Update()
    {
        if (_triggered)
        {
            return;
        }
        // Time is added only in frames when this component is enabled and updating, so time spent
        // disabled doesn't count.
        if (Trigger == TriggerType.Timer)
        {
            _elapsedTimer += Time.deltaTime;
            if (_elapsedTimer >= Timer)
            {
                _triggered = true;
                Event.Invoke();
            }
        }
    }

    private void OnTriggerEnter(Collider other)
    {
        if (_triggered)
        {
            return;
        }
        switch (Trigger)
        {
            case TriggerType.Tag:
                if (other.CompareTag(Tag))
                {
                    _triggered = true;
                    Event.Invoke();
                }
                break;
            case TriggerType.Component:
                // The string overload of GetComponent looks the component up by type name and
                // returns null when there is no match.
                if (other.GetComponent(Component))
                {
                    _triggered = true;
                    Event.Invoke();
                }
                break;
        }
    }

}
