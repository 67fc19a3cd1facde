// Replacement for the beat-detection AudioProcessor script: its beat and spectrum events. The stand-in plays
// no audio, so there is nothing to analyse and the events are never raised.
using System;
using UnityEngine;
using UnityEngine.Events;

public class AudioProcessor : MonoBehaviour
{
    [Serializable]
    public class OnBeatEventHandler : UnityEvent { }

    [Serializable]
    public class OnSpectrumEventHandler : UnityEvent<float[]> { }

    public OnBeatEventHandler onBeat = new OnBeatEventHandler();
    public OnSpectrumEventHandler onSpectrum = new OnSpectrumEventHandler();
}
