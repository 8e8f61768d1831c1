/*
 * Keeps blur and vignetting on one or two cameras in line with the EffectsOn preference. Start
 * switches both off when effects are disabled, and each OnImageEffectsChange event switches them
 * off or back on. When they come back on, vignetting is always enabled, but blur only while the
 * game is paused or the MainMenu scene is loaded.
 */
using UnityEngine;

public class ImageEffectsManager : MonoBehaviour {
	public Camera cam1;
	public Camera cam2;
	
	// Use this for initialization
	void Start () {
		if(PrefManager.EffectsOn == 0){
			BlurEffect be = cam1.GetComponent<BlurEffect>();
			if(be != null){
				be.enabled = false;
			}
			Vignetting vig = cam1.GetComponent<Vignetting>();
			vig.enabled = false;
	
			if(cam2 != null){
				be = cam2.GetComponent<BlurEffect>();
				be.enabled = false;
				vig = cam2.GetComponent<Vignetting>();
				vig.enabled = false;
			}
		}
	}
	
	void OnEnable(){
		EventManager.OnImageEffectsChange += OnImageEffectsChange;
	}
	
	
	void OnDisable(){
		EventManager.OnImageEffectsChange -= OnImageEffectsChange;
	}
	
	void OnImageEffectsChange(){
		
		BlurEffect be;
		Vignetting vig;
		
		if(PrefManager.EffectsOn == 0){
			be = cam1.GetComponent<BlurEffect>();
			if(be != null){
				be.enabled = false;
			}
			
			vig = cam1.GetComponent<Vignetting>();
			vig.enabled = false;
	
			if(cam2 != null){
				be = cam2.GetComponent<BlurEffect>();
				if(be != null){
					be.enabled = false;
				}
				vig = cam2.GetComponent<Vignetting>();
				vig.enabled = false;
			}
			
		} else {
			if((GameManager.Instance != null && GameManager.Instance.Paused) || Application.loadedLevelName == "MainMenu"){
				be = cam1.GetComponent<BlurEffect>();
				if(be != null){
					be.enabled = true;
				}
			}
			
			vig = cam1.GetComponent<Vignetting>();
			vig.enabled = true;
	
			if(cam2 != null){
				// Unlike cam1, cam2's blur returns only while paused, not in MainMenu.
				if(GameManager.Instance != null && GameManager.Instance.Paused){
					be = cam2.GetComponent<BlurEffect>();
					if(be != null){
						be.enabled = true;
					}
				}
				vig = cam2.GetComponent<Vignetting>();
				vig.enabled = true;
			}
			
		}
		
	}

	

}
