/*
 * Tests the shop screen and the weapon list, each on its own scene, since xUnit makes a new
 * instance per test. They cover swapping list entries and previewing a touched gun on the main
 * icon: sprite, size, blade colour, and a flash that decays. They also check how the shop material
 * resets on close, and which sprite and colour each gun button shows when it is touched, current,
 * owned or not owned.
 */
using UnityEngine;
using Xunit;

public class ShopTests {
	readonly Scene s = Scene.Build();

	[Fact]
	public void Transfer_SwapsTwoWeaponEntries(){
		WeaponSettings first = s.weapons.arrows[0], last = s.weapons.arrows[2];
		// Transfer takes no arguments, so the two indices it swaps are set as fields before the
		// call.
		Engine.SetField(s.weapons, "from", 0);
		Engine.SetField(s.weapons, "to", 2);
		s.weapons.Transfer();

		Assert.Same(last, s.weapons.arrows[0]);
		Assert.Same(first, s.weapons.arrows[2]);
	}

	[Fact]
	public void ShopScreen_PreviewsTouchedGun_FlashesAndRestoresOnClose(){
		s.dm.curSkin = 0;
		s.shop.gameObject.SetActive(true);
		Assert.Same(s.weaponSpr[0], s.mainIcon.sprite);
		Assert.Equal(new Vector2(128, 256), s.mainIcon.rectTransform.sizeDelta);
		Assert.Equal(s.weapons.arrows[0].color, s.mainMat.GetColor("_BladeColor"));

		s.shop.GunBtnTouched(1);
		Assert.Same(s.weaponSpr[1], s.mainIcon.sprite);
		// Only the width follows the touched gun, 128 for gun 0 and 160 for gun 1, while the
		// height stays 256.
		Assert.Equal(new Vector2(160, 256), s.mainIcon.rectTransform.sizeDelta);
		Assert.Equal(s.weapons.arrows[1].color, s.mainMat.GetColor("_BladeColor"));
		Assert.Same(s.btnViewSpr, s.btnImg[1].sprite);

		s.shop.FlashGun(1);
		Assert.Equal(1f, s.mainMat.GetFloat("_Flash"));
		// Running 0.6 s of engine time brings the flash from 1 back to 0.
		Engine.Run(0.6f);
		Assert.Equal(0f, s.mainMat.GetFloat("_Flash"));

		// On close the shared material is set to the UI colour with white sides, so it stops
		// showing the previewed gun.
		s.shop.gameObject.SetActive(false);
		Assert.Equal(s.weapons.uiColor, s.mainMat.GetColor("_BladeColor"));
		Assert.Equal(Color.white, s.mainMat.GetColor("_SideColor"));
	}

	[Fact]
	public void GunButtons_MarkTouchedOwnedCurrentOwnedAndNotOwned(){
		// One flag per gun: guns 0 and 1 are owned, gun 2 is not, and gun 0 is current.
		s.dm.allGuns = new System.Collections.Generic.List<int> { 1, 1, 0 };
		s.dm.curSkin = 0;
		s.shop.gameObject.SetActive(true);
		s.shop.GunBtnTouched(2);

		Assert.Same(s.btnActiveSpr, s.btnImg[0].sprite);
		Assert.Equal(Color.white, s.btnImg[0].color);
		Assert.Same(s.btnViewSpr, s.btnImg[1].sprite);
		Assert.Equal(s.weapons.uiColor, s.btnImg[1].color);
		Assert.Same(s.btnViewSpr, s.btnImg[2].sprite);
		Assert.Equal(Color.white, s.btnImg[2].color);
		Assert.Equal(s.weapons.arrows[2].color, s.btnIcon[2].material.GetColor("_BladeColor"));

		// Moving the touch away turns the unowned gun 2 back to the inactive sprite, and its icon
		// back to the UI colour.
		s.shop.GunBtnTouched(1);
		Assert.Same(s.btnInactiveSpr, s.btnImg[2].sprite);
		Assert.Equal(s.weapons.uiColor, s.btnIcon[2].material.GetColor("_BladeColor"));
	}
}
