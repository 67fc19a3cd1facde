using UnityEngine;

public class UnscalledParticle : MonoBehaviour
{
    private ParticleSystem part;

    // Use this for initialization
    private void Start()
    {
        part = GetComponent<ParticleSystem>();
    }

    // Update is called once per frame
    private void Update()
    {
        // Advances by unscaled time so the effect keeps playing while Time.timeScale is slowed or
        // zero. Passing false for restart continues from the current state.
        part.Simulate(Time.unscaledDeltaTime, true, false);
    }
}
