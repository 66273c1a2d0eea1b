/*
 * Drives the weapon selection screen. UpdateBtns recomputes each button's sprite, tint and icon
 * material colors, along with the large preview icon and its material. It works from DataManager's
 * allGuns list, its curSkin and the last touched index. Enabling the screen resets the touched
 * index to curSkin, and disabling it restores the preview material's default colors. Buttons call
 * GunBtnTouched to change which weapon is previewed.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
public class WeaponsUIController : MonoBehaviour {
	DataManager dm;
	[SerializeField] private Weapons weapons;
	[SerializeField] private Image weaponMainIcon;
	[SerializeField] private Image[] weaponBtnImg;
	[SerializeField] private Image[] weaponBtnIcon;
	[SerializeField] private Sprite[] weaponSpr;
	[SerializeField] private Sprite btnInactiveSpr, btnActiveSpr, btnViewSpr;
	[SerializeField] private Material weaponMainMat;
	/// <summary>
	/// Index of the weapon being previewed. It is set to curSkin on enable and changed by button
	/// touches.
	/// </summary>
	int curTouchWeaponIndex;
	void Start(){
		dm = DataManager.instance;
		UpdateBtns();
	}

	public void GunBtnTouched(int index){
		curTouchWeaponIndex = index;
		UpdateBtns();
	}

	private void OnEnable() {
		// OnEnable runs before Start, so dm may not be assigned yet and the instance is read
		// directly.
		curTouchWeaponIndex = DataManager.instance.curSkin;
		UpdateBtns();
	}

	private void OnDisable() {
		// Material color changes are not undone automatically, so the preview material is reset to
		// the UI tint and white sides on hide.
		weaponMainMat.SetColor("_BladeColor", weapons.uiColor);
		weaponMainMat.SetColor("_SideColor", Color.white);
	}

	/// <summary>
	/// Sets _Flash to 1, then tweens it back to 0 over 0.5 seconds.
	/// </summary>
	public void FlashGun(int i){
		weaponMainMat.SetFloat("_Flash", 1f);
		weaponMainMat.DOFloat(0f, "_Flash", 0.5f);
	}
	
	void UpdateBtns(){
		// Covers calls from OnEnable, which happen before Start has assigned dm.
		if(dm == null){
			dm = DataManager.instance;
		}
		
		// Iterates over allGuns, so weaponBtnImg, weaponBtnIcon, weaponSpr and weapons.arrows each
		// need at least allGuns.Count entries.
		for (int i = 0; i < dm.allGuns.Count; i++) {
			// When the value is 0, an unselected button always shows the inactive sprite with
			// blade and side colors swapped.
			if(dm.allGuns[i] == 0){
				if(curTouchWeaponIndex == i){
					weaponBtnImg[i].sprite = btnViewSpr;
					weaponBtnImg[i].color = Color.white;
					weaponMainIcon.sprite = weaponSpr[i];
					weaponMainIcon.SetNativeSize();
					// SetNativeSize first resets the icon to the sprite's pixel size, so doubling
					// does not compound across calls. For example, a 64x64 sprite becomes 128x128
					// every time.
					weaponMainIcon.rectTransform.sizeDelta *= 2f;
					weaponMainMat.SetColor("_BladeColor", weapons.arrows[i].color);
					weaponMainMat.SetColor("_SideColor", Color.white);
					weaponBtnIcon[i].material.SetColor("_BladeColor", weapons.arrows[i].color);
					weaponBtnIcon[i].material.SetColor("_SideColor", weapons.uiColor);
				}else{
					weaponBtnImg[i].sprite = btnInactiveSpr;
					weaponBtnImg[i].color = Color.white;
					weaponBtnIcon[i].material.SetColor("_SideColor", Color.white);
					weaponBtnIcon[i].material.SetColor("_BladeColor", weapons.uiColor);
				}

			}else{
				if(curTouchWeaponIndex == i){
					weaponBtnImg[i].sprite = btnViewSpr;
					weaponBtnImg[i].color = Color.white;
					weaponMainIcon.sprite = weaponSpr[i];
					weaponMainIcon.SetNativeSize();
					weaponMainIcon.rectTransform.sizeDelta *= 2f;
					weaponMainMat.SetColor("_BladeColor", weapons.arrows[i].color);
					weaponMainMat.SetColor("_SideColor", Color.white);
					weaponBtnIcon[i].material.SetColor("_BladeColor", weapons.arrows[i].color);
					weaponBtnIcon[i].material.SetColor("_SideColor", weapons.uiColor);
				}else{
					// An unpreviewed non-zero entry shows the active sprite if it is curSkin.
					// Otherwise it shows the view sprite tinted with the UI color.
					if(dm.curSkin == i){
						weaponBtnImg[i].sprite = btnActiveSpr;
						weaponBtnImg[i].color = Color.white;
					}else{
						weaponBtnImg[i].sprite = btnViewSpr;
						weaponBtnImg[i].color = weapons.uiColor;
					}
					
					weaponBtnIcon[i].material.SetColor("_BladeColor", weapons.arrows[i].color);
					weaponBtnIcon[i].material.SetColor("_SideColor", Color.white);
				}
			}
			
		}
		
		
		
	}
	
	
}
