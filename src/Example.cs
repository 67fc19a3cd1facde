/*
 * Subscribes to the scene's AudioProcessor on Start, logging each beat and drawing each spectrum
 * frame as debug lines.
 */
using UnityEngine;

public class Example : MonoBehaviour {

	void Start() {
        AudioProcessor processor = FindObjectOfType<AudioProcessor>();
        processor.onBeat.AddListener(onOnbeatDetected);
		processor.onSpectrum.AddListener(onSpectrum);
	}
    
    //this event will be called every time a beat is detected.
    void onOnbeatDetected() {
        Debug.Log("Beat!!!");
    }
    
    void onSpectrum(float[] spectrum) {
        // One vertical line per bin: x is the bin index, height is its value.
        for (int i = 0; i < spectrum.Length; ++i) {
            Vector3 start = new Vector3(i, 0, 0);
            Vector3 end = new Vector3(i, spectrum[i], 0);
            Debug.DrawLine(start, end);
        }
    }
}
