/*
 * Deactivates its GameObject at Awake when QualityManager disables Setting on this device.
 */
using UnityEngine;

public class DisableOnDevice : MonoBehaviour {
	public string	Setting;
	
	private void Awake() {
		if (QualityManager.Instance.IsDisabledOnDevice(Setting)) {
			gameObject.SetActive(false);
		}
	}
}
