/*
 * Concrete UnityEvent with one bool argument, usable as a non-generic field type.
 */
using UnityEngine.Events;

public class BooleanEvent : UnityEvent<bool>
{

}
