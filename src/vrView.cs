/*
 * Holds the settings for one panorama view and manages its cached face textures. Awake collects
 * the children that start active, skipping any with FadeOutMember or PlayMyVideoLink, and switches
 * on child lights. Start passes the view to SphereBuilder when autobuild is set and starts caching
 * when cacheTextures is set. CacheTextures and ClearCache fill or empty cubeTextures, and
 * cachingReady reports when a fill has finished. isLocked decides access from the key, a
 * PlayerPrefs flag and any object named MASTERKEY.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using SimpleJSON;

public class vrView : MonoBehaviour {
	public int id;
	public string key = string.Empty;
	public bool isMaster = false;
	public bool isEditorMaster = false;
	[Header ("ImageData")]
	public bool transparent = false;
	public bool stereo = true;
	public Transform sceneCenter;
	public float exitDelay;
	public bool locked = false;

	public string path;
	public string frame = "0001";
	public bool pathIsLocalNumberArray;
	public bool cube;
	public bool parallel;
	public float convergence;
	public bool useLowerCase;
	public float yRotCorrection = 0;
	public float LoadDelay = 0;
	public AudioClip loop;

	public List<GameObject> excludeActiveChilds = new List<GameObject>();
	[Header("Lighting")]
	public bool useLighting = false;
	public float ambientIntensity = 1f;
	public float lightIntensity = 1f;
	public Color ambientColor = Color.white;
	public Color lightColor = Color.white;
	public Vector3 lightDirection = new Vector3(45f,45f,0);
	[Tooltip("1=EAST,2=WEST,3=ZENITH,4=NADIR,5=NORTH,6=SOUTH")]
	public int[] withAlpha = new int[0];

	public bool cacheTextures;
	/// <summary>
	/// Set when the download loop finishes, even if some downloads failed, or when the cache is
	/// already filled.
	/// </summary>
	public bool cachingReady = false;

	public List<GameObject> activeChilds = new List<GameObject>();
	public UnityEngine.Cubemap cubeMap;
	public List<Texture2D> cubeTextures = new List<Texture2D>();
	
	public int renderqueue;
	
	[Tooltip("Not necessary, if spherebuilder already has one")]
	public Shader ShaderToUse;

	public bool buildME,autobuild;

	void Awake(){
		foreach (Transform child in transform) {
			//nur für den fade out ins präferierte Target:
			FadeOutMember fom = child.GetComponent<FadeOutMember>();
			PlayMyVideoLink pmvl = child.GetComponent<PlayMyVideoLink>();
			if(child.gameObject.activeSelf && fom==null && pmvl==null) {
				activeChilds.Add(child.gameObject);
			}
			Light movieLight = child.GetComponent<Light>();
			if(movieLight) {
				movieLight.enabled = true;
			}
		}
	}

	void Update(){
	}

	void Start() {
		if(autobuild) {
			SphereBuilder sb = GetComponent<SphereBuilder>();
			sb.buildByVrView(this);
		}
		if(cacheTextures) {
				StartCoroutine(CacheTexturesIE());
		}
	}
	
	public void CacheTextures() {
		cacheTextures = true;
		// A non-empty list is reused as it is, and no new download starts.
		if(cubeTextures.Count > 0) {
			UnityEngine.Debug.Log("already cached");
			cachingReady = true;
		}
		else {
			StartCoroutine(CacheTexturesIE());
		}
	}
	public void ClearCache(bool includeTex=false) {
		if(cubeTextures.Count > 0) {
			Debug.Log("ClearCache on "+id);
			cacheTextures = false;
			cachingReady = false;

			// Textures are destroyed only when includeTex is true; otherwise they are just removed
			// from the list.
			if(includeTex) {
				foreach(Texture2D texturetoremove in cubeTextures) {
					Destroy(texturetoremove);
				}
			}

			cubeTextures.Clear();
		}
	}
	public bool isLocked() {
		GameObject masterkey = GameObject.Find("MASTERKEY");
		// Unlocked if the key is empty, the key's PlayerPrefs value is 1, or an object named
		// MASTERKEY exists. PlayerPrefs returns 0 for a key that was never set, which counts as
		// locked.
		if(key==string.Empty || PlayerPrefs.GetInt(key)==1 || masterkey!=null) {
			locked = false;
			return false;
		} else {
			locked = true;
			return true;
		}
	}

	//http://answers.unity3d.com/questions/436321/a-better-waynew-todown-cube-mapping.html
	private IEnumerator CacheTexturesIE() {
		JSONNode paths = StaticTools.createBlenderCubeArray(this.path,frame,useLowerCase);
		// Downloads paths 0 to 11 one at a time, finishing each request before starting the next.
		for(int i=1;i<13;i++) {
			WWW www = new WWW(paths[i-1]);
			while(!www.isDone) {
				yield return null;
			}
			// A failed download is logged and skipped, so cubeTextures can hold fewer than twelve
			// textures, and the later ones move to lower indexes.
			if(www.error!=null) {
				UnityEngine.Debug.Log(www.error);
			} else {
				Texture2D tempTexture = www.textureNonReadable;
				cubeTextures.Add(tempTexture);
				tempTexture.wrapMode = TextureWrapMode.Clamp;
			}
			www.Dispose();
		}
		cachingReady = true;
	}
}
