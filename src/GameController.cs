using UnityEngine;

public class GameController : MonoBehaviour {
	public static GameController instance;

	public int score;
	public bool roundLost;

	void Awake(){
		instance = this;
	}

	// The thrown weapon stuck in the circle.
	public void WeaponOnCircle(){
		score++;
		if(score > DataManager.instance.bestScore){
			DataManager.instance.UpdateBestScore(score);
		}
	}

	// The thrown weapon hit a stuck weapon or a stone.
	public void WeaponOnWeapon(){
		roundLost = true;
	}

	public void WeaponOnCoin(){
		DataManager.instance.curCoins++;
	}
}
