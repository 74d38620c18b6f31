/*
 * Shows openState while the sibling Toggle is on and closeState while it is off.
 */
using UnityEngine;
using UnityEngine.UI;

public class MyToggleControl : MonoBehaviour {

    public GameObject openState;
    public GameObject closeState;


    Toggle toggle;

	// Use this for initialization
	void Start () {
        toggle = this.GetComponent<Toggle>();
        // Syncs both objects to the toggle's starting state.
        OnValueChanged(toggle.isOn);
    }

    public void OnValueChanged(bool isOn) {
        openState.SetActive(isOn);
        closeState.SetActive(!isOn);
    }
}
