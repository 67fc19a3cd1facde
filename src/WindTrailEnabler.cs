/*
 * Turns this particle object on or off with the quality level, subscribed in Start and
 * unsubscribed in OnDestroy, and emits wind trails only while motionControl reports no walking or
 * running. At high enough quality, Awake also has baker run after a short real-time delay.
 */
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class WindTrailEnabler : MonoBehaviour
{
	public TextureToVertexColor baker;
	public ParticleSystem particles;
	public MotionControl motionControl;
	bool emitting;
	public int useIfHigher = 3;
	public int bakeColorIfHigher = 2;

	void Start()
	{
		Quality.QualityManager.OnQualityChanged += QualityChanged;
		QualityChanged(Quality.QualityManager.Quality);
	}

	void Awake()
	{
		if (Quality.QualityManager.Quality >= bakeColorIfHigher)
		{
			Invoker.InvokeDelayed(()=>
			{
				baker.Bake();
			}, 0.05f, TimeType.RealTime);
		}

		particles = GetComponent<ParticleSystem>();
		emitting = particles.emission.enabled;
	}

	public void OnDestroy()
	{
		Quality.QualityManager.OnQualityChanged -= QualityChanged;
	}

	void QualityChanged(int quality)
	{
		if (useIfHigher <= quality)
		{
			gameObject.SetActive(true);
		}
		else
		{
			gameObject.SetActive(false);
		}
	}

	void Update()
	{
		// emitting caches the last state so the emission module is written only when it changes.
		var emit = (!motionControl.inWalkRun);
		if (emit != emitting)
		{
			var emission = particles.emission;
			emission.enabled = emit; 
			emitting = emit;
		}
	}
}
