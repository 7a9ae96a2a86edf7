/*
 * Turns a store button into a live 3D preview. On update it finds a scene object named by the
 * product, then parents, scales and places it under the button. For streaker items it also hides
 * the board and loads the store animation clips. PlayAnimations plays the idle clip and then the
 * big clip, then schedules IdleAnimations to play small or big clips at random between idles.
 * StopAnimations cancels that schedule and any running coroutines.
 */
using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// A product button that takes a 3d model of a streaker and shows a preview of it
/// </summary>
public class ProdBut3DModel : ProductButtonBehavior {
	GameObject modelToShow;
	Animation anim;
	int animCounter = 0;
	int animRandom;
	string streakerName = String.Empty;
	
	public override void InitButtonBehavior() {
	}
		
	/// <summary>
	/// Public function to update button state.
	/// Subclasses should implement this function
	/// </summary>
	public override void UpdateButtonBehavior() {
		ProductButton productButton = this.gameObject.GetComponent<ProductButton>();
		// The model is looked up only while modelToShow is null, so once a model is attached,
		// later updates change nothing.
		if((productButton.product is Store3DItem) && modelToShow == null) {
			Store3DItem item = (Store3DItem)productButton.product;
			
			// Try and find a instance of this 3d model and show it if we find it
			modelToShow = GameObject.Find(item.objectName);
			// If no object has that name, modelToShow stays null and the next update searches
			// again.
			if(modelToShow) {
				modelToShow.transform.parent = this.transform;
				modelToShow.transform.localScale = new Vector3(180,180,180);
				modelToShow.transform.localPosition = new Vector3(0,-180,-20);
				if(productButton.product is StreakerItem) {
					modelToShow.transform.localRotation = Quaternion.Euler(new Vector3(0,270,0));
				}
				modelToShow.layer = this.gameObject.layer;
				// Show items get the store animations added, and they pull them from Resources/Animations/StoreAnimations/
				if(productButton.product is StreakerItem) {
					StreakerItem streakerItem = (StreakerItem)item;
					PlayerModelHooks modelHooks = modelToShow.GetComponent<PlayerModelHooks>();
					modelHooks.boardRenderer.enabled = false;
					SkinnedMeshRenderer renderer = modelToShow.GetComponent<PlayerModelHooks>().bodyRenderer;
					Prod3DAnimCtrl anim = renderer.gameObject.AddComponent<Prod3DAnimCtrl>();
					anim.button3D = this;
					this.anim = modelToShow.GetComponent<Animation>();
					if(this.anim != null) {
						Animation show = (Animation)Resources.Load("Animations/StoreAnimations/" + streakerItem.streakerName, typeof(Animation));
						// A clip already on the model keeps the model's version, but every clip
						// named in the loaded set is set to two-thirds speed.
						foreach(AnimationState clip in show) {	
							if(this.anim.GetClip(clip.name) == null) {
								this.anim.AddClip(clip.clip, clip.name);
							}
							this.anim[clip.name].speed = 0.666666f;
						}
						this.streakerName = streakerItem.streakerName;
					}
				}
			}
		} else if(modelToShow == null) {
			Debug.LogError("No 3D model for non-StreakerItem products, " + productButton.product.productName);
		}
		
	}
	
	public void PlayAnimations() {
		if(anim == null) return;
		
		// Stopping first keeps two play routines from running over each other when this is called
		// again.
		StopAllCoroutines();
		StartCoroutine("PlayAnimationRoutine");
	}
	
	IEnumerator PlayAnimationRoutine() {
		CancelInvoke("IdleAnimations");
		anim.Play("storeIdle" + streakerName);
		yield return new WaitForSeconds(1f);
		yield return StartCoroutine(PlayStoreAnimation("storeBig" + streakerName));			
		animCounter = 0;
		animRandom = 1;
		// The check repeats every 1.5 idle-clip lengths; a 2-second idle is checked every 3
		// seconds.
		InvokeRepeating("IdleAnimations", anim["storeIdle" + streakerName].length * 1.5f, anim["storeIdle" + streakerName].length * 1.5f);
	}
	
	public void StopAnimations() {
		if(anim == null) return;
		CancelInvoke("IdleAnimations");
		StopAllCoroutines();
		anim.Stop();
		
	}
	
	void IdleAnimations() {
		// The counter is incremented after the comparison. With animRandom at 1, the checks
		// compare 0, then 1, then 2 against it, so only the third check plays a clip.
		// Random.Range(1,3) then picks 1 or 2, and a clip only starts while idle is playing.
		if(animCounter++ > animRandom && anim.IsPlaying("storeIdle" + streakerName)) {
			animCounter = 0;
			animRandom = UnityEngine.Random.Range(1,3);
			if(UnityEngine.Random.value < .5f) {
				StartCoroutine(PlayStoreAnimation("storeSmall" + streakerName));
			} else {
				StartCoroutine(PlayStoreAnimation("storeBig" + streakerName));
			}
		}
	}
	
	IEnumerator PlayStoreAnimation(string animToPlay) {
		anim.Play(animToPlay);
		// Waiting 1.5 clip lengths before idle resumes leaves a short hold after the clip ends.
		yield return new WaitForSeconds(anim[animToPlay].length * 1.5f);
		anim.Play("storeIdle" + streakerName);
	}
}
