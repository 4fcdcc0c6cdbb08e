using UnityEngine;
using System;

public class BuildingControl : EngineBehaviour {
	[Serializable]
	public struct ControlInfo{
		public Color[] ColorList;
		public float MinimumUIScale;
		public float BattleScale;
		
		public EFloorSize FloorPrefab;
		public EFloorTex FloorTexture;
	}//end ControlInfo struct	
	
	public enum EFloorSize{
		None	 = 0,
		bld_base2_2 = 10,
		bld_base2_2B = 12,
		bld_base3_2 = 20,
		bld_base3_3 = 30,
		bld_base4_2 = 40,
		bld_base4_3 = 50,
		bld_base4_4 = 60
	}//end EFloorSize enum
	
	public enum EFloorTex{
		None = 0,
		bld_base_type00 = 10,
		bld_base_type01 = 20,
		bld_base_type02 = 30,
		bld_base_type03 = 40,
		bld_base_type04 = 50,
		bld_base_type05 = 60,
		bld_base_type06 = 70,
		bld_base_type07 = 80,
		bld_base_type08 = 90
	}//end EFloorTex enum
	
	public ControlInfo Info;
	
	private Renderer[] modelMesh;
	private int colorIndex;
	private int prevIndex;
	private Animation anim;
	private GameObject floorObj;
	private Renderer floorMesh;
	
	//cache the material names
	private readonly string materialNameMainTex = "_MainTex";
	private readonly string materialNameLightBrigtness = "_LightBrigtness";
	private readonly string materalNameToggleAmbient = "_ToggleAmbient";
	
	/// <summary>
	/// Int of the current color
	/// </summary>
	/// <value>The color index.</value>
	public int ColorIndex{
		get{return colorIndex;}
	}//end ColorIndex
	
	/// <summary>
	/// Called when the BuildingControl Awakes
	/// Loads the modelMesh and animation
	/// </summary>
	private void Awake() {
		//grab building mesh and animations
		modelMesh = GetComponentsInChildren<Renderer>();
		// Only the first Animation found in the children is used, so every clip name passed to
		// PlayAnimation or QueueAnimation must be on that component.
		anim = GetComponentInChildren<Animation>();
		
		//set ambient on by default, especially for battle since lighting is always set up the same for every map in battle
		ToggleAmbientEffect(true);
		
		//if we don't have a ColorList, set one as a white-to-black fade
		if(Info.ColorList == null || Info.ColorList.Length <= 0){
			// The two-entry default keeps SetColor(0), SetColor(1) and GetColor(0) or GetColor(1)
			// working on buildings set up without colours.
			Info.ColorList = null;
			Info.ColorList = new Color[2];
			Info.ColorList[0] = Color.white;
			Info.ColorList[1] = Color.black;
		}//end if colorlist
	}//end function
	
	/// <summary>
	/// Shows or hides the floor for the building
	/// </summary>
	/// <param name="set">If set to <c>true</c> set.</param>
	public void ShowFloor(bool set){
		//show or hide based on the set
		if(Info.FloorPrefab == EFloorSize.None){return;}//no prefab for this building
		
		//if set to false, hide the floor
		if(!set){
			// Hiding also clears floorMesh, so the floor shadow settings in SetTownSettings and
			// SetBattleSettings are skipped until the floor is shown again.
			if(floorObj != null){
				GameObject.DestroyObject(floorObj);
				floorObj = null;
				floorMesh = null;
			}
			return;
		}//end if set false
		
		//plop the floor in if the mesh is null
		if(floorObj == null){
			GameObject prefabObj = ResourceManager.GetCardFloorPrefab(this.Info.FloorPrefab);
			Texture floorTex = ResourceManager.GetCardFloorTexture(this.Info.FloorTexture);
			// If the prefab or texture is missing, nothing is built and floorObj stays null, so a
			// later call tries again.
			if(prefabObj == null || floorTex == null){return;}
			floorObj = InstantiatePrefab(prefabObj, this.gameObject, false);
			floorMesh = floorObj.GetComponent<Renderer>();
			// Only the first material of the floor receives the texture.
			floorMesh.materials[0].SetTexture(materialNameMainTex, floorTex);
		}//end if mesh null
	}//end ShowFloor
	
	/// <summary>
	/// Sets the color and updates the LightBrightness shader
	/// </summary>
	/// <param name="index">Index.</param>
	public void SetColor(int index){
		if(this.Info.ColorList == null){return;}
		// Indices at or past the list length are ignored, leaving both colorIndex and prevIndex
		// unchanged.
		if(index >= this.Info.ColorList.Length){return;}
		
		// The indices are recorded before the mesh check, so ColorIndex follows the request even
		// when there are no renderers to tint.
		prevIndex = colorIndex;
		colorIndex = index;
		
		if(modelMesh == null || modelMesh.Length <= 0){return;}
		
		for(int i=0; i < modelMesh.Length; i++){
			// Reading Renderer.materials gives this renderer its own material instances, so the
			// tint does not reach other objects sharing the material.
			for(int j=0; j < modelMesh[i].materials.Length; j++){
				modelMesh[i].materials[j].SetColor(materialNameLightBrigtness, this.Info.ColorList[index]);
			}//end for j
		}//end foreach modelMesh
	}//end SetColor
	
	/// <summary>
	/// Sets to UI scale.
	/// </summary>
	/// <param name="scaleAdd">Scale add.</param>
	public void SetToUIScale(float scaleAdd){
		// Zero means no UI scale is configured, and the current scale is kept. For example,
		// MinimumUIScale 0.5 with scaleAdd 0.25 gives a uniform scale of 0.75.
		if(Info.MinimumUIScale == 0){return;}
		float scale = Info.MinimumUIScale + scaleAdd;
		transform.localScale = new Vector3(scale, scale, scale);
	}//end SetToUIScale
	
	/// <summary>
	/// Sets the town settings.
	/// </summary>
	public void SetTownSettings(){
		// The floor has to exist before the floor shadow block below, or floorMesh would still be
		// null there.
		ShowFloor(true);
		
		//renderer settings
		if(modelMesh != null){
			for(int i=0; i < modelMesh.Length; i++){
				if(modelMesh[i] != null){
					modelMesh[i].receiveShadows = false;
					modelMesh[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
				}//end if !null
			}//end for i
		}//end if modelMesh
		
		//floor settings
		if(floorMesh != null){
			floorMesh.receiveShadows = true;
			floorMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}//end if floorMesh
	}//end SetTownSettings
	
	/// <summary>
	/// Sets the battle settings.
	/// </summary>
	public void SetBattleSettings(){
		// The floor is destroyed first, so floorMesh is null and the floor block below does
		// nothing in battle.
		ShowFloor(false);
		SetBattleScale();
		
		//renderer settings
		if(modelMesh != null){
			for(int i=0; i < modelMesh.Length; i++){
				if(modelMesh[i] != null){
					modelMesh[i].receiveShadows = false;
					modelMesh[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
				}//end if !null
			}//end for i
		}//end if modelMesh
		
		//floor settings
		if(floorMesh != null){
			floorMesh.receiveShadows = true;
			floorMesh.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
		}//end if floorMesh
	}//end SetBattleSettings
	
	/// <summary>
	/// Sets the scale.
	/// </summary>
	public void SetBattleScale(){
		// Zero means no battle scale is configured, and the current scale is kept.
		if(Info.BattleScale == 0f){return;}
		float scale = this.Info.BattleScale;
		transform.localScale = new Vector3(scale, scale, scale);
	}//end SetBattleScale
	
	/// <summary>
	/// Toggles the shadows.
	/// </summary>
	/// <param name="set">If set to <c>true</c> set.</param>
	public void ToggleShadows(bool set){
		if(modelMesh == null){return;}//no mesh to apply shadows to
		
		for(int i=0; i < modelMesh.Length; i++){
			// Casting and receiving are switched together, unlike the town and battle settings,
			// which never turn receiving on for the model.
			if(!set){
				modelMesh[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
			}else{
				modelMesh[i].shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On;
			}//end else if !set
			modelMesh[i].receiveShadows = set;
		}//end foreach modelMesh
	}//end ToggleShadows
	
	/// <summary>
	/// Toggles the ambient effect
	/// </summary>
	/// <param name="set">If set to <c>true</c> set.</param>
	public void ToggleAmbientEffect(bool set){
		if(modelMesh == null || modelMesh.Length <= 0){return;}
		
		// The shader property is set as an int flag, 1 for on and 0 for off.
		int setInt = set ? 1 : 0;
		for(int i=0; i < modelMesh.Length; i++){
			for(int j=0; j < modelMesh[i].materials.Length; j++){
				modelMesh[i].materials[j].SetInt(materalNameToggleAmbient, setInt);
			}//end for j
		}//end foreach modelMesh
	}//end ToggleAmbientEffect
	
	/// <summary>
	/// Sets the color of the building. Use to control the outline color
	/// </summary>
	/// <param name="color">Color.</param>
	public void SetColor(Color color){
		// A NaN red channel is treated as "no colour" and leaves the materials untouched.
		if(float.IsNaN(color.r)){return;}//set to nan
		if(modelMesh != null && modelMesh.Length > 0){
			for(int i=0; i < modelMesh.Length; i++){
				for(int j=0; j < modelMesh[i].materials.Length; j++){
					modelMesh[i].materials[j].SetColor(materialNameLightBrigtness, color);
				}//end for j
			}//end foreach modelMesh
		}//end if modelMesh
	}//end SetColor
	
	/// <summary>
	/// Sets the color of the building. Use to control the outline color
	/// </summary>
	/// <param name="r">The red component.</param>
	/// <param name="g">The green component.</param>
	/// <param name="b">The blue component.</param>
	/// <param name="a">The alpha component.</param>
	public void SetColor(float r, float g, float b, float a){
		// A NaN red value is treated as "no colour" and leaves the materials untouched.
		if(float.IsNaN(r)){return;}//set to nan
		if(modelMesh != null && modelMesh.Length > 0){
			for(int i=0; i < modelMesh.Length; i++){
				for(int j=0; j < modelMesh[i].materials.Length; j++){
					Color color = modelMesh[i].materials[j].GetColor(materialNameLightBrigtness);
					color.r = r;
					color.g = g;
					color.b = b;
					color.a = a;
					modelMesh[i].materials[j].SetColor(materialNameLightBrigtness, color);
				}//end for j
			}//end foreach modelMesh
		}//end if modelMesh
	}//end SetColor
	
	/// <summary>
	/// Gets the color from the ColorList at the given index
	/// </summary>
	/// <param name="colorIndex">Color index.</param>
	public Color GetColor(int colorIndex){
		if(this.Info.ColorList == null){return Color.black;}
		// Out-of-range indices give black rather than throwing.
		if(colorIndex >= this.Info.ColorList.Length){return Color.black;}
		return this.Info.ColorList[colorIndex];
	}//end GetColor
	
	/// <summary>
	/// Plays the animation based on the given anim name
	/// </summary>
	/// <param name="animName">Anim name.</param>
	public void PlayAnimation(string animName){
		if(anim.GetClip(animName) == null){return;}//animation not allowed
		// PlayNow starts the clip at once, stopping whatever is playing.
		anim.PlayQueued(animName, QueueMode.PlayNow);
	}//end PlayAnimation
	
	/// <summary>
	/// Queues an animation to play after the current animation
	/// </summary>
	/// <param name="animName">Anim name.</param>
	public void QueueAnimation(string animName){
		if(anim.GetClip(animName) == null){return;}//animation not allowed
		// CompleteOthers waits until the other animations finish before this clip starts.
		anim.PlayQueued(animName, QueueMode.CompleteOthers);
	}//end QueueAnimation
	
	/// <summary>
	/// Resets the scale to (1,1,1)
	/// </summary>
	public void ResetScale(){
		transform.localScale = new Vector3(1f, 1f, 1f);
	}//end ResetScale
}//end BuildingControl
