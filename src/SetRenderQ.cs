/*
 * Sets the render queue of each material on this object's renderer, on enable and again on start.
 * The first two material slots can take their own values.
 */
using UnityEngine;

public class SetRenderQ : MonoBehaviour {
	public int renderQueue = 2000;
	public bool DestroyAfterSet;
	public int index_0_override;
	public int index_1_override;
	public bool useSharedMaterials;

	void Start () {
		// A zero override counts as unset and falls back to renderQueue; for example, with 3000
		// and no overrides, every slot gets 3000.
		if(index_0_override == 0)
			index_0_override = renderQueue;
		if(index_1_override == 0)
			index_1_override = renderQueue;
		SetQueues();
	}

	void OnEnable () {
		SetQueues();
	}

	void SetQueues(){
		Renderer rend = this.gameObject.GetComponent<Renderer>();
		int index = 0;

		// Editing sharedMaterials changes the material assets for every renderer that uses them.
		// The materials list gives this renderer its own instances.
		if(useSharedMaterials){
			foreach(Material mat in rend.sharedMaterials){
				if(index == 0 && index_0_override != 0){
					mat.renderQueue = index_0_override;
				}else if(index== 1 && index_1_override != 0){
					mat.renderQueue = index_1_override;
				}else{
					mat.renderQueue = renderQueue;
				}
				index ++;
			}
		}else{
			foreach(Material mat in rend.materials){
				if(index == 0 && index_0_override != 0){
					mat.renderQueue = index_0_override;
				}else if(index== 1 && index_1_override != 0){
					mat.renderQueue = index_1_override;
				}else{
					mat.renderQueue = renderQueue;
				}
				index ++;
			}
		}

		if(DestroyAfterSet)Destroy(this);
	}
}
