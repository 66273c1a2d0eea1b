/*
 * Asset holding the weapon list, a UI tint color and debug tuning values. An inspector button
 * reorders the list by swapping two entries.
 */
using System;
using UnityEngine;

[CreateAssetMenu(menuName = "Game/Arrows")]
public class Weapons : ScriptableObject {
	[Header("Array transfer")]
	[SerializeField] int from, to;

	[Space(20)][Header("WEAPONS")]
	public Color uiColor;
	public WeaponSettings[] arrows;
	[Header("DEBUG")]
	public bool autoPlay;
	public bool randomWeapon;
	public float CirclePosY = 1.8f;
	public float CircleScale = 1.3f;
	public float WeaponSpeed = 0.1f;
	public float WeaponPenetration = 0.1f;
	public float WeaponSpotPosY = -3.15f;

	[EasyButtons.Button(EasyButtons.ButtonMode.AlwaysEnabled)]
	public void Transfer(){
		// Swaps the entries at from and to. Equal indices leave the array unchanged, and
		// out-of-range indices throw.
		WeaponSettings temp = arrows[to];
		this.arrows[to] = this.arrows[from];
		this.arrows[from] = temp;
	}
}
