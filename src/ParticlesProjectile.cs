using UnityEngine;

/// A projectile with the particles.
public class ParticlesProjectile : ProjectileController
{
	/// Destroys itself after finished to fly.
	protected override void Destroy ()
	{
		var smokeNode = transform.Find ("smoke");
		// Stops emission so the smoke fades out during the half second before the object is
		// destroyed.
		smokeNode.GetComponent<ParticleSystem> ().Stop ();
		GameObject.Destroy (this.gameObject, 0.5f);
		// Removes the controller at once so Update cannot call OnHit again.
		GameObject.Destroy (this);
	}
}
