/*
 * Drives a thrown weapon through trigger contacts with the circle, a stuck weapon, a stone and a
 * coin. Each test checks where the weapon ends up, its colours and flash, and how score, best
 * score, coins and the round-lost flag change. Every test gets its own scene, which has already
 * run 0.1 s of engine time. Contacts are delivered by sending OnTriggerEnter2D to the weapon
 * instead of waiting for physics.
 */
using UnityEngine;
using Xunit;

// The scene, the engine's loop and the backend are shared by all tests, so they run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class WeaponTests {
	readonly Scene s = Scene.Build();

	public WeaponTests(){
		Engine.Run(0.1f);
	}

	void Touch(Collider2D other){
		// Calls the weapon's trigger handler directly with the given collider, so no actual
		// overlap is needed.
		s.weapon.gameObject.SendMessage("OnTriggerEnter2D", other);
	}

	[Fact]
	public void SetupWeapon_ColoursTrailBladeAndParticles(){
		var color = new Color(0.2f, 0.4f, 0.6f);
		s.weapon.SetupWeapon(color);

		Assert.Equal(color, s.trail.startColor);
		// The trail ends in the same RGB with alpha 0, so it fades out along its length.
		Assert.Equal(new Color(0.2f, 0.4f, 0.6f, 0), s.trail.endColor);
		Assert.Equal(color, s.weapon.GetComponent<SpriteRenderer>().material.GetColor("_BladeColor"));
		Assert.True(s.parts.colorOverLifetime.enabled);
		Gradient grad = s.parts.colorOverLifetime.color;
		Assert.All(grad.colorKeys, k => Assert.Equal(color, k.color));
		// Particles keep the weapon colour and fade from alpha 1 to 0 over their lifetime.
		Assert.Equal(new[] { 1f, 0f }, new[] { grad.alphaKeys[0].alpha, grad.alphaKeys[1].alpha });
	}

	[Fact]
	public void ShotWeapon_SticksInCircle_AndTheHitIsCounted(){
		s.weapon.Shot();
		Touch(s.circle);

		Assert.Same(s.circle.transform, s.weapon.transform.parent);
		Assert.False(s.trail.gameObject.activeSelf);
		Assert.True(s.parts.gameObject.activeSelf);
		Material mat = s.weapon.GetComponent<SpriteRenderer>().material;
		Assert.Equal(1f, mat.GetFloat("_Flash"));
		// The hit flash is gone within 0.5 s.
		Engine.Run(0.5f);
		Assert.Equal(0f, mat.GetFloat("_Flash"));
		Assert.Equal(1, s.gc.score);
		Assert.Equal(1, s.dm.bestScore);
		Assert.False(s.gc.roundLost);
	}

	[Fact]
	public void ShotWeapon_HittingAStuckWeapon_TumblesAwayAndLosesTheRound(){
		s.weapon.Shot();
		Touch(Scene.Collider("StuckWeapon", 9, 1, 0));

		Assert.False(s.weapon.GetComponent<Rigidbody2D>().simulated);
		Assert.True(s.gc.roundLost);
		Engine.Run(4.5f);
		Vector3 p = s.weapon.transform.position;
		// After 4.5 s the weapon has fallen 10 units below the weapon spot and landed to the left,
		// between x −10 and −5.
		Assert.InRange(p.x, -10.01f, -4.99f);
		Assert.Equal(s.weapons.WeaponSpotPosY - 10, p.y, 3);
		Assert.Equal(1480f, s.weapon.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void Stone_FreesAStuckWeaponFromTheCircle_AndLosesTheRound(){
		s.weapon.Shot();
		Touch(s.circle);
		Touch(s.stone);

		Assert.Null(s.weapon.transform.parent);
		Assert.True(s.gc.roundLost);
		Engine.Run(4.5f);
		// A weapon knocked off by the stone lands to the right instead, between x 5 and 10.
		Assert.InRange(s.weapon.transform.position.x, 4.99f, 10.01f);
	}

	[Fact]
	public void WeaponNotShot_IgnoresCircleAndWeapons_ButTakesACoin(){
		// An unshot weapon ignores the circle and other weapons, but still collects the coin and
		// adds one to the coin count.
		Touch(s.circle);
		Touch(Scene.Collider("StuckWeapon", 9, 1, 0));
		Touch(s.coin);

		Assert.Null(s.weapon.transform.parent);
		Assert.Equal(0, s.gc.score);
		Assert.False(s.gc.roundLost);
		Assert.False(s.coin.gameObject.activeSelf);
		Assert.Equal(1, s.dm.curCoins);
	}
}
