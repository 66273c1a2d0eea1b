/*
 * Runs one game session: build the scene, log in anonymously, preview gun 1 in the shop, throw a
 * weapon through a coin, the circle and a stone, log in with Facebook, then print the resulting
 * state. The Engine.Run calls between steps let the coroutines and tweens started by the step
 * before them finish.
 */
using UnityEngine;

// The start: plays the engine's part. It builds the scene, runs frames and delivers the lifecycle
// calls, contacts and button clicks that the engine would.
public static class Program {
	public static void Main(){
		var s = Scene.Build();
		Engine.Run(1f);
		s.pm.LoginAnon();
		Engine.Run(2f);

		s.shop.gameObject.SetActive(true);
		s.shop.GunBtnTouched(1);
		s.shop.FlashGun(1);
		Engine.Run(1f);
		Debug.Log("shop: previewing gun 1 at " + s.mainIcon.rectTransform.sizeDelta.x + "x" + s.mainIcon.rectTransform.sizeDelta.y + ", flash " + s.mainMat.GetFloat("_Flash"));
		s.shop.gameObject.SetActive(false);
		// Sets the Weapons asset's field named to, as the inspector would, before Transfer reads
		// it.
		Engine.SetField(s.weapons, "to", 2);
		s.weapons.Transfer();

		s.weapon.SetupWeapon(s.weapons.arrows[s.dm.curSkin].color);
		s.weapon.Shot();
		// Each SendMessage passes one collider to the weapon's OnTriggerEnter2D, standing in for a
		// physics contact.
		s.weapon.gameObject.SendMessage("OnTriggerEnter2D", s.coin);
		s.weapon.gameObject.SendMessage("OnTriggerEnter2D", s.circle);
		s.weapon.gameObject.SendMessage("OnTriggerEnter2D", s.stone);
		Engine.Run(5f);

		s.pm.LoginWithFacebookUser("1000001", "fb-access-token");
		// Two seconds let the Facebook login's coroutines finish before the state is printed.
		Engine.Run(2f);

		var mediation = new MoPubMediationSetting("AdMob");

		Vector3 p = s.weapon.transform.position;
		Debug.Log("score: " + s.gc.score + ", round lost: " + s.gc.roundLost + ", coins: " + s.dm.curCoins + ", best score: " + s.dm.bestScore);
		Debug.Log("guns: " + string.Join(",", s.dm.allGuns) + ", arrows: " + string.Join(",", System.Array.ConvertAll(s.weapons.arrows, a => a.name)));
		Debug.Log("weapon parent: " + (s.weapon.transform.parent == null ? "none" : s.weapon.transform.parent.gameObject.name) + ", position: " + p.x + " " + p.y + ", turned: " + s.weapon.transform.eulerAngles.z);
		Debug.Log("skip cost: " + s.dm.skipCost + ", coin packs: " + string.Join(",", s.dm.allCoinsAmmount));
		Debug.Log("levels file version " + s.dm.levelsFileIndex + ":\n" + s.dm.levelsFile);
		Debug.Log("app opens: " + Parse.ParseBackend.appOpens + ", ad vendor: " + mediation["adVendor"]);
	}
}
