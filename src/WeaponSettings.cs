/*
 * Serializable per-weapon entry: arrow, name, index, buy cost and tint color.
 */
using System;
using UnityEngine;

[Serializable]
public class WeaponSettings {
	public Weapon arrow;
	public string name;
	public int globalIndex;
	public int buyCost;
	public Color color;
}
