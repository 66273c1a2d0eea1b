/*
 * Holds the player's progress and the config values read from the backend as public fields that
 * other scripts set and read directly. Awake makes the newest instance the static one they reach
 * it through.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class DataManager : MonoBehaviour {
	public static DataManager instance;

	public List<int> allGuns = new List<int>();
	public List<int> allLvls = new List<int>();
	public int curSkin;
	public int curLvl;
	public int bestScore;
	public int curCoins;
	public int levelsFileIndex;
	public string levelsFile;
	public bool userPaying;
	public bool userFBLogged;

	[Header("Config")]
	public List<int> allCoinsAmmount = new List<int>();
	public int freeGiftAmmount;
	public int videoRewardAmmount;
	public int skipCost;
	public string GUN_COST;
	public int IAPCheckStrengthIOS;
	public int IAPCheckStrengthDroid;
	public int reviewLevel1;
	public int reviewLevel2;

	void Awake(){
		instance = this;
	}

	public void UpdateBestScore(int score){
		// Overwrites without comparing; GameController checks that the score is higher first.
		bestScore = score;
	}

	public void UpdateLevels(string levels){
		levelsFile = levels;
	}

	/// <summary>
	/// Decodes a hidden config value. It has no decoder here, so its callers fall back to their defaults.
	/// </summary>
	public string Decr(string value){
		throw new NotSupportedException("Decr has no decoder");
	}
}
