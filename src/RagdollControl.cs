using UnityEngine;

/// <summary>
/// The runner's ragdoll: the rigid bodies of its body parts stay kinematic, carried by the
/// animation, until the ragdoll is enabled; then the animator lets the body go and the bodies are
/// left to physics. Disabling the ragdoll gives the body back to the animator.
/// </summary>
public class RagdollControl : MonoBehaviour
{
	/// <summary>
	/// The ragdoll's bodies; all rigid bodies under the runner when none are set.
	/// </summary>
	public Rigidbody[] bodies;

	Animator animator;

	void Awake()
	{
		animator = GetComponent<Animator>();
		if (bodies == null || bodies.Length == 0) {
			bodies = GetComponentsInChildren<Rigidbody>(true);
		}
	}

	public void enableRagdoll(bool enable = true)
	{
		if (animator != null) {
			animator.enabled = !enable;
		}
		foreach (Rigidbody body in bodies) {
			body.isKinematic = !enable;
		}
	}
}
