/*
 * Builds the game's scene in a set order. The engine's and backend's static state are reset first.
 * The three manager components follow, each getting Awake at once. Then come the Weapons asset,
 * the shop with its private fields filled by reflection, the thrown weapon and three colliders.
 * Last are the backend's config and a Levels object pointing at a saved levels file. No Start runs
 * until the caller calls Engine.Run.
 */
using System.Collections.Generic;
using System.Text;
using Parse;
using UnityEngine;
using UnityEngine.UI;

// The game's scene, built from the real classes as the engine's scene loader would, with the
// backend's data put on as its dashboard would. The start and the tests both use it.
public class Scene {
	public DataManager dm;
	public GameController gc;
	public ParseManager pm;
	public Weapons weapons;
	public WeaponsUIController shop;
	public Image mainIcon;
	public Image[] btnImg, btnIcon;
	public Sprite[] weaponSpr;
	public Sprite btnInactiveSpr, btnActiveSpr, btnViewSpr;
	/// <summary>
	/// The shop gets this same material as weaponMainMat, so the start can read the shop's _Flash
	/// value from it.
	/// </summary>
	public Material mainMat = new Material();
	public Weapon weapon;
	public TrailRenderer trail;
	public ParticleSystem parts;
	public Collider2D circle, coin, stone;

	public static Scene Build(){
		// Both resets must come first, because AddComponent below registers each behaviour with
		// the engine and calls its Awake at once.
		Engine.NewScene();
		ParseBackend.Clear();
		ParseManager.instance = null; // a fresh start of the game
		var s = new Scene();

		s.dm = new GameObject("DataManager").AddComponent<DataManager>();
		// One entry per arrow below; a new user's Guns are saved from this as "1,0,0".
		s.dm.allGuns = new List<int> { 1, 0, 0 };
		s.gc = new GameObject("GameController").AddComponent<GameController>();
		s.pm = new GameObject("ParseManager").AddComponent<ParseManager>();

		s.weapons = ScriptableObject.CreateInstance<Weapons>();
		s.weapons.uiColor = new Color(0.5f, 0.5f, 0.5f);
		s.weapons.arrows = new[] {
			new WeaponSettings { name = "Knife", color = new Color(1, 0, 0) },
			new WeaponSettings { name = "Axe", globalIndex = 1, buyCost = 250, color = new Color(0, 1, 0) },
			new WeaponSettings { name = "Spear", globalIndex = 2, buyCost = 500, color = new Color(0, 0, 1) }
		};

		var shopObj = new GameObject("WeaponsShop");
		// The object is made inactive before its component is added, so the shop gets Awake but no
		// OnEnable. It also gets no Start until the start activates it.
		shopObj.SetActive(false);
		s.shop = shopObj.AddComponent<WeaponsUIController>();
		s.mainIcon = new GameObject("MainIcon").AddComponent<Image>();
		s.btnImg = new Image[3];
		s.btnIcon = new Image[3];
		s.weaponSpr = new Sprite[3];
		for (int i = 0; i < 3; i++) {
			s.btnImg[i] = new GameObject("GunBtn" + i).AddComponent<Image>();
			s.btnIcon[i] = new GameObject("GunIcon" + i).AddComponent<Image>();
			// The widths are 64, 80 and 96, so an image's size tells which gun's sprite it holds.
			s.weaponSpr[i] = new Sprite(64 + 16 * i, 128);
		}
		s.btnInactiveSpr = new Sprite(96, 96);
		s.btnActiveSpr = new Sprite(96, 96);
		s.btnViewSpr = new Sprite(96, 96);
		// GetField returns null for a misspelled name, so any typo here ends in a
		// NullReferenceException.
		Engine.SetField(s.shop, "weapons", s.weapons);
		Engine.SetField(s.shop, "weaponMainIcon", s.mainIcon);
		Engine.SetField(s.shop, "weaponBtnImg", s.btnImg);
		Engine.SetField(s.shop, "weaponBtnIcon", s.btnIcon);
		Engine.SetField(s.shop, "weaponSpr", s.weaponSpr);
		Engine.SetField(s.shop, "btnInactiveSpr", s.btnInactiveSpr);
		Engine.SetField(s.shop, "btnActiveSpr", s.btnActiveSpr);
		Engine.SetField(s.shop, "btnViewSpr", s.btnViewSpr);
		Engine.SetField(s.shop, "weaponMainMat", s.mainMat);

		var weaponObj = new GameObject("Weapon");
		weaponObj.transform.position = new Vector3(0, s.weapons.WeaponSpotPosY, 0);
		weaponObj.AddComponent<SpriteRenderer>();
		s.weapon = weaponObj.AddComponent<Weapon>();
		// This is set after AddComponent<Weapon>, so any Awake of the weapon has already run
		// without it.
		Engine.SetField(s.weapon, "rb", weaponObj.AddComponent<Rigidbody2D>());
		s.trail = Child("Trail").AddComponent<TrailRenderer>();
		s.parts = Child("Particles").AddComponent<ParticleSystem>();
		Engine.SetField(s.weapon, "trail", s.trail);
		Engine.SetField(s.weapon, "parts", s.parts);
		s.circle = Collider("Circle", 8, 0, s.weapons.CirclePosY);
		s.coin = Collider("Coin", 10, 0.5f, 0.6f);
		s.stone = Collider("Stone", 11, -0.5f, 0.7f);

		// Stored as strings; ParseBackend.TryGetValue converts them on reading, which is how the
		// tests get a skipCost of 75.
		ParseBackend.config["SkipCost"] = "75";
		ParseBackend.config["CoinsShopAmmount"] = "120,400,1500";
		var file = new ParseFile("levels.txt", Encoding.UTF8.GetBytes("1;3;coin,stone\n2;5;coin,coin,stone\n3;7;stone,stone\n"));
		// Saved before the Levels object, so its Url is already set when the object's data is
		// copied.
		file.SaveAsync();
		var levels = new ParseObject("Levels");
		levels["Version"] = 2;
		levels["LevelsFile"] = file;
		levels.SaveAsync();
		s.pm.levelsFileObjectID = levels.ObjectId;
		return s;
	}

	/// <summary>
	/// Inactive and never parented, so Engine.Run never calls Start on components added here.
	/// </summary>
	static GameObject Child(string name){
		var obj = new GameObject(name);
		obj.SetActive(false);
		return obj;
	}

	public static Collider2D Collider(string name, int layer, float x, float y){
		var obj = new GameObject(name) { layer = layer };
		obj.transform.position = new Vector3(x, y, 0);
		return obj.AddComponent<Collider2D>();
	}
}
