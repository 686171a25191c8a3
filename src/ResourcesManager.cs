/*
 * Loads and caches the assets for parts, stickers, avatars and icons, taking every file from
 * DLCManager through asynchronous callbacks. Initialize must run before any other static member:
 * it creates the caches and parses the JSON tables from the resource bundle into part and sticker
 * lookups. Meshes, textures and materials are shared by name, and a cache hit calls back at once.
 * Retain/Release keep reference counts and queue names whose count reaches zero, and
 * RemoveMaterials later destroys whatever is queued. Icon bundles are loaded once per bundle name,
 * with concurrent requests merged, and their sprites are flattened into one lookup by icon id.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections.Generic;

using Twitchy;
using PlayKit.EventManager;
using MiniJSON;

/// <summary>
/// Singleton reached through the inherited instance. Nearly every static member dereferences
/// instance and the caches without checking for null, so they need Awake and a successful
/// Initialize first.
/// </summary>
public class ResourcesManager : TwitchySingleton<ResourcesManager>
{
        //---------------------------------------------------------------------
		// Resources Manager
        //---------------------------------------------------------------------

		Dictionary<string, Action<bool>> loadIconCallbackDictionary = new Dictionary<string, Action<bool>>();
    
		/// <summary>
		/// Part definitions keyed by each entry's "id" field, not by the key of the outer JSON
		/// object. DeserializeCarResDict replaces this dictionary on every parse.
		/// </summary>
		private Dictionary<string, PartsResData> _allPartsResDict;
		/// <summary>
		/// Keyed first by the body key of the "stickers" section, then by sticker id, which is the
		/// sticker's texture name.
		/// </summary>
		private Dictionary<string, Dictionary<string, StickerResData>> _allStickerResDict;
		
		//
		//---------------------------------------------------------------------
		// Mesh / Texture / Material Manager
		//---------------------------------------------------------------------
		//

		private Dictionary<string, Mesh> _shareMeshDict;
		/// <summary>
		/// Keyed by texture name. It is shared by sprites and materials, so destroying an entry
		/// affects every user of that texture.
		/// </summary>
		private Dictionary<string, Texture2D> _shareTexture2DDict;
		/// <summary>
		/// Keyed by texture name, not by material or shader name. MaterialRef carries the refCount
		/// that RetainMaterial and ReleaseMaterial adjust.
		/// </summary>
		private Dictionary<string, MaterialRef> _shareMaterialDict;

		/// <summary>
		/// Sprites from all loaded icon bundles, flattened by icon id. When a later bundle has a
		/// key that is already present, its sprite replaces the earlier one.
		/// </summary>
		private Dictionary<string, Sprite> _preloadIconDataDict;
		/// <summary>
		/// The loaded AssetBundle for each icon bundle name. It is kept so its SpriteDataList can
		/// be reread at unload time to find which sprite keys to drop.
		/// </summary>
		private Dictionary<string, AssetBundle> _preloadIconListDict;

		/// <summary>
		/// Filled from the "Avatar" section of SpriteResData as a two-level dictionary.
		/// </summary>
		private Dictionary<string, Dictionary<string,object>> _avatarResDict;

		private bool _initialized = false;
        /// <summary>
        /// Unlike the dictionary accessors below, this reads instance with no null check.
        /// </summary>
        public static bool IsInitialized{ get{ return instance._initialized; } }

		/// <summary>
		/// Mesh reference counts live here. Material counts live inside MaterialRef instead.
		/// </summary>
		private Dictionary<string, int> _meshRefCountDict;

		/// <summary>
		/// Names of materials whose count dropped to zero or below. They wait here until
		/// RemoveMaterials destroys them.
		/// </summary>
		[SerializeField]
		private List<string> _removeMaterialList;

		/// <summary>
		/// Names of meshes waiting for destruction in RemoveMaterials, queued by ReleaseMaterial's
		/// mesh counterpart, ReleaseMesh.
		/// </summary>
		[SerializeField]
		private List<string> _removeMeshList;

		/// <summary>
		/// Set by GetAvatarSprite when player is true. Later requests for the id "PLAYER" resolve
		/// to this value.
		/// </summary>
		private string _playerAvatarId;

		//---------------------------------------------------------------------
		// datas
		//---------------------------------------------------------------------

		public static Dictionary<string, PartsResData> PartsResDict
		{
			// Returns null rather than throwing when no singleton exists. Even with a singleton,
			// the value stays null until the resource tables have been parsed.
			get { 
                if(instance!=null){
                    return instance._allPartsResDict;
                }
                else{
                    return null;
                }
            }
		}

        public static Dictionary<string, Dictionary<string, StickerResData>> AllStickerResDict
		{
			// Same null-instance rule as PartsResDict. The value is null until
			// DeserializeStickerResDict has run.
			get { 
                if(instance!=null){
                    return instance._allStickerResDict;
                }
                else{
                    return null;
                }
            }
		}

        public static Dictionary<string, Mesh> ShareMeshDict
        {
            // Null before the first Initialize call, which is where this cache is created.
            get { 
                if(instance!=null){
                    return instance._shareMeshDict;
                }
                else{
                    return null;
                }
            }
        }
        public static Dictionary<string, Texture2D> ShareTexture2DDict
        {
            get { 
                if(instance!=null){
                    return instance._shareTexture2DDict;
                }
                else{
                    return null;
                }
            }
        }

        public static Dictionary<string, MaterialRef> ShareMaterialDict
        {
            get { 
                if(instance!=null){
                    return instance._shareMaterialDict;
                }
                else{
                    return null;
                }
            }
        }
        public static Dictionary<string, Sprite> PreloadIconDataDict
        {
            // Holds only sprites from icon bundles that are currently loaded; unloading a bundle
            // removes its keys.
            get { 
                if(instance!=null){
                    return instance._preloadIconDataDict;
                }
                else{
                    return null;
                }
            }
        }
        public static Dictionary<string, AssetBundle> PreloadIconListDict
        {
            get { 
                if(instance!=null){
                    return instance._preloadIconListDict;
                }
                else{
                    return null;
                }
            }
        }

        /// <summary>
        /// The bundle holding both resource tables. It is unloaded as soon as they are parsed.
        /// </summary>
        public static string resDataAssetName = "resData.unity3d";
        /// <summary>
        /// Names of the two TextAssets inside resDataAssetName: part and sticker data, and avatar
        /// data.
        /// </summary>
        public static string partsResDataTxtFile = "PartsResData";
        public static string sprtieResDataTxtFile = "SpriteResData";

        /// <summary>
        /// Base names of icon bundles. LoadIconAsset appends ".unity3d" before downloading.
        /// </summary>
        public static string avatarIconAssetName = "avataricon";
        public static string materialIconAssetName = "materialicon";
        public static string currencyPackageIconAssetName = "currencypackageicon";

		//---------------------------------------------------------------------

		public static void Initialize(Action<bool> callback)
		{
			// A successful earlier run makes this a synchronous no-op. After a failed load the
			// flag stays false, so a later call starts over.
			if(instance._initialized == true)
			{
				callback(true);
				return;
			}

			// The caches are replaced on every call that is not already initialized. Anything
			// cached during an earlier failed attempt is dropped.
			instance._shareMeshDict	= new Dictionary<string, Mesh>();
			instance._shareTexture2DDict   = new Dictionary<string, Texture2D>();
			instance._shareMaterialDict    = new Dictionary<string, MaterialRef>();

			instance._meshRefCountDict		= new Dictionary<string, int>();
			instance._removeMaterialList	= new List<string>();
			instance._removeMeshList		= new List<string>();

            instance._preloadIconDataDict   = new Dictionary<string, Sprite>();
            instance._preloadIconListDict   = new Dictionary<string, AssetBundle>();
            
			// Only success sets _initialized. The caller's callback receives the same bool in
			// either case.
			instance.LoadResourcesData(delegate(bool success)
			{
				if(success){
					instance._initialized = true;
				}
				callback(success);
			});
		}
		//---------------------------------------------------------------------
		// Private
		//---------------------------------------------------------------------
		static void StringToResPoint(out Vector3[] refPos, out Vector3[] refRot, string text)
		{
			// Expects two bracket groups, positions first and rotations second. Entries are
			// separated by ';' and each entry is passed to Util.StringToVector3 with ',' as
			// separator. For example "[0,1,0;1,0,0][0,90,0]" gives two refPos entries and one
			// refRot entry.
			int strPos = text.IndexOf('[' , 0);
			int strEnd = text.IndexOf(']' , strPos);

			string posString =  text.Substring(strPos+1, strEnd-strPos-1);

			// The second search starts at the first ']', so the rotation group must come after the
			// position group. Any text between the two groups is ignored.
			strPos = text.IndexOf('[' , strEnd);
			strEnd = text.IndexOf(']' , strPos);

			string rotString =  text.Substring(strPos+1, strEnd-strPos-1);

			// An empty group such as "[]" still splits into one empty string, so the array gets
			// one element rather than zero.
			string[] strs = posString.Split(';');
			refPos = new Vector3[strs.Length];

			for(int idx = 0; idx < strs.Length; idx++)
			{
				refPos[idx] = Util.StringToVector3(strs[idx],',');
			}

			string[] strr = rotString.Split(';');
			refRot = new Vector3[strr.Length];

			for(int idx = 0; idx < strr.Length; idx++)
			{
				refRot[idx] = Util.StringToVector3(strr[idx],',');
			}
		}


		//---------------------------------------------------------------------
		// external
		//---------------------------------------------------------------------

		public static void LoadPartsResource(string id, string textureName, Action<Parts3DRes> callback )
		{
			// An empty id or texture name still calls back, synchronously, with an empty
			// Parts3DRes, so callers always receive a result.
			if(string.IsNullOrEmpty(id) || string.IsNullOrEmpty(textureName))
			{
				TwitchyDebug.LogError("Load Parts Resource id null or textureName null");
				callback(new Parts3DRes());
				return;
			}

			// The result is filled across three nested asynchronous steps: mesh, then material,
			// then reference points. The callback fires only after the last step.
			Parts3DRes res       = new Parts3DRes();

			// Indexes PartsResDict directly, so id must exist there. The overload that takes only
			// an id checks this before calling in.
			GetMesh(PartsResDict[id].mesh, delegate(Mesh mesh)
			{
				res.mesh = mesh;
                // The mesh is renamed to the name from the part data. Because the Mesh object is
                // shared through the cache, every other user sees the same name.
                res.mesh.name = PartsResDict[id].mesh;

				// Materials are cached by texture name. The first part to request a texture
				// decides that material's shader and color, and later parts with the same texture
				// reuse it even if their own part data differs.
				GetMaterial(textureName, PartsResDict[id], delegate(Material mat)
				{
					res.mat = mat;
					// The part color is returned separately, in addition to being applied to a
					// newly created material.
					res.color = PartsResDict[id].color;
					
					DLCManager.GetDownloadedRef(
						id, 
						delegate(string strData)
						{
							if(strData != null)
							{
								// Reference points are filled only when DLCManager returns data.
								// Otherwise refPos and refRot keep their default values.
								StringToResPoint(out res.refPos, out res.refRot, strData);
							}
							callback(res);
						}
					);
				});
			});
		}

		/// <summary>
		/// Uses the part's own texture from the parts table. An unknown id logs an error and calls
		/// back with an empty Parts3DRes instead of throwing.
		/// </summary>
		public static void LoadPartsResource(string id, Action<Parts3DRes> callback )
		{
			if(PartsResDict.ContainsKey(id))
			{
				LoadPartsResource(id, PartsResDict[id].texture, callback);
			}
			else
			{
				TwitchyDebug.LogError("Parts Resource Not Found:" + id);
				callback(new Parts3DRes());
			}
		}

		public static void RefreshShader(GameObject go)
		{
			// In Unity, reading renderer.material gives this renderer its own material instance,
			// so the shared cached material is not the one refreshed.
			Material mat = go.GetComponent<MeshRenderer>().material;
			RefreshShader(mat);
		}

		public static void RefreshShader( Material m )
		{
			// Looks the shader up again by its own name and reassigns it. If no shader of that
			// name is found, the material is left unchanged.
			Shader s = Shader.Find(m.shader.name);
			
			if( s != null )
			{
				m.shader = s;
			}
		}

		public static PartsResData GetPartsRes(string id)
		{
			// Plain dictionary indexing: an unknown id throws KeyNotFoundException, unlike
			// GetStickerRes, which logs and returns an empty value.
			return PartsResDict[id];
		}

		public static Dictionary<string, StickerResData> GetStickerResList(string bodyId)
		{
			return AllStickerResDict[bodyId];
		}

		public static StickerResData GetStickerRes(string bodyId, string stickerId)
		{
			// A missing body and a missing sticker each log their own message and return a new
			// empty StickerResData.
			if(AllStickerResDict.ContainsKey(bodyId))
			{
				if(AllStickerResDict[bodyId].ContainsKey(stickerId))
				{
					return AllStickerResDict[bodyId][stickerId];
				}
				else
				{
					TwitchyDebug.LogError("Body Sticker Not Found - Body:" + bodyId + " Sticker:" + stickerId);
					return new StickerResData();
				}
			}
			else
			{
				TwitchyDebug.LogError("Sticker Resource Not Found - Body:" + bodyId);
				return new StickerResData();
			}
		}

        //---------------------------------------------

        private static void GetMesh( string meshName, Action<Mesh> callback )
		{
            // A cache hit answers synchronously. A miss downloads through AddNewMesh and answers
            // later.
            if (instance._shareMeshDict.ContainsKey(meshName))
            {
                callback(instance._shareMeshDict[meshName]);
            }
            else
            {
                AddNewMesh(meshName, callback);
            }
        }

        private static void AddNewMesh (string meshName, Action<Mesh> callback)
		{
            // The dictionary is checked again inside the callback because another request for the
            // same name may have finished first. The first stored mesh wins, and a null result is
            // stored under the name as well.
            DLCManager.GetDownloadedMesh(meshName, (Mesh mesh)=>
            {
                if(mesh!=null){
                    mesh.name = meshName;
                }

                if (!instance._shareMeshDict.ContainsKey(meshName))
                {
                    instance._shareMeshDict.Add(meshName, mesh);
                }
                
                callback(instance._shareMeshDict[meshName]);
            });
		}

        //---------------------------------------------

        public static void GetAvatarSprite(string avatarId, Action<Sprite> callback, bool player = false){
			// The id is recorded before the lookup, so a call with player set to true also updates
			// what "PLAYER" means for later calls.
			if(player){
				instance._playerAvatarId = avatarId;
			}

			if(avatarId == "PLAYER"){
				GetSprite(instance._playerAvatarId , callback);
			}
			else{
				GetSprite(avatarId , callback);
			}
		}

		/// <summary>
		/// Minimap textures go through the same shared texture cache, keyed by the track id.
		/// </summary>
		public static void GetTrackMiniMapSprite(string trackId, Action<Sprite> callback){ 
			GetSprite(trackId , callback);
		}

        public static void RemoveSprite(Sprite target)
        {
            // A null sprite is ignored. Otherwise the cached texture named like the sprite's
            // texture is destroyed, so other sprites or materials built on that texture lose it
            // too.
            if (target==null)
                return;

            string texName = target.texture.name;
            RemoveTexture(texName);

            Destroy(target);
        }

        public static void GetSprite(string texName, Action<Sprite> callback)
        {
            GetTexture(texName, (Texture2D tex) =>
            {
                if (tex == null)
                {
                    callback(null);
                }
                else
                {
                    // Covers the whole texture with a centered pivot at 100 pixels per unit; for
                    // example, a 256x128 texture becomes 2.56 by 1.28 world units. Every call
                    // creates a new Sprite over the one shared texture.
                    Sprite sp = Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(.5f, .5f), 100);
                    callback(sp);
                }
            });
        }

        private static void GetTexture(string texName, Action<Texture2D> callback)
        {
            // A cache hit answers synchronously. A miss downloads through AddNewTexture.
            if (instance._shareTexture2DDict.ContainsKey(texName))
            {
                callback(instance._shareTexture2DDict[texName]);
            }
            else
            {
                AddNewTexture(texName, callback);
            }
        }

        private static void RemoveTexture(string texName)
         {
            // Removing an unknown name does nothing.
            if (instance._shareTexture2DDict.ContainsKey(texName))
            {
                Destroy(instance._shareTexture2DDict[texName]);
                instance._shareTexture2DDict.Remove(texName);
            }
        }

        private static void AddNewTexture(string texName, Action<Texture2D> callback)
        {
            // A failed download is reported as null and, unlike meshes, is not cached, so the next
            // request tries the download again.
            DLCManager.GetDownloadedTexture(texName, (Texture2D tex) =>
            {
                if( tex == null ){
                    callback(null);
                    return;
                }

                // The name must equal the cache key so that RemoveSprite can find the texture
                // again through sprite.texture.name.
                tex.name = texName;

                // If a concurrent request stored this texture first, that earlier texture is
                // returned instead of this one.
                if (!instance._shareTexture2DDict.ContainsKey(texName))
                {
                    instance._shareTexture2DDict.Add(texName, tex);
                }

                callback(instance._shareTexture2DDict[texName]);
            });
        }
        //---------------------------------------------

        //---------------------------------------------
        public static void RetainMesh( string meshName)
		{
			// Only meshes already in the cache can be counted. The first retain starts the count
			// at 1. Each later retain also takes the name off the removal queue, which cancels a
			// pending destruction.
			if(string.IsNullOrEmpty(meshName) || !instance._shareMeshDict.ContainsKey(meshName)) { return; }

			if(instance._meshRefCountDict.ContainsKey(meshName))
			{
				instance._meshRefCountDict[meshName]++;
				instance._removeMeshList.Remove(meshName);
			}
			else
			{
				instance._meshRefCountDict.Add(meshName, 1);
			}
		}

		public static void ReleaseMesh( string meshName )
		{
			// Releasing a mesh that was never retained is ignored.
			if(string.IsNullOrEmpty(meshName) || !instance._shareMeshDict.ContainsKey(meshName) || !instance._meshRefCountDict.ContainsKey(meshName)) { return; }

			instance._meshRefCountDict[meshName]--;

			// For example, retaining twice gives 2 and releasing twice gives 0, which queues the
			// mesh. Retaining again gives 1 and takes it off the queue. The Contains check keeps
			// duplicate names out of the queue.
			if(instance._meshRefCountDict[meshName] <= 0 && !instance._removeMeshList.Contains(meshName))
			{
				instance._removeMeshList.Add(meshName);
			}
		}

		public static void RetainMaterial( string matName )
		{
			// Every retain, including the first, cancels any pending removal of this material.
			if(string.IsNullOrEmpty(matName) || !instance._shareMaterialDict.ContainsKey(matName)) { return; }

			instance._shareMaterialDict[matName].refCount++;
			instance._removeMaterialList.Remove(matName);
		}
		
		public static void ReleaseMaterial( string matName )
		{
			if(string.IsNullOrEmpty(matName) || !instance._shareMaterialDict.ContainsKey(matName)) { return; }

			// The count may go below zero when releases outnumber retains. The queue check still
			// adds the name only once.
			instance._shareMaterialDict[matName].refCount--;
			
			if(instance._shareMaterialDict[matName].refCount <= 0 && !instance._removeMaterialList.Contains(matName)) 
			{
				instance._removeMaterialList.Add(matName);
			}
		}

        //---------------------------------------------

        public static void GetMaterial(string texName, PartsResData resData,Action<Material> callback)
		{
			// Cached by texture name. resData is used only when a new material has to be built.
			if(instance._shareMaterialDict.ContainsKey(texName))
			{	
				callback(instance._shareMaterialDict[texName].material);
			}
			else
			{
				AddNewMaterial(texName, resData, callback);
			}
		}
		
		public static void RemoveMaterials()
		{
			// Drains the material queue first. Each entry indexes the material dictionary
			// directly, so the name must still be cached when this runs.
			while(instance._removeMaterialList.Count != 0)
			{
				string matName = instance._removeMaterialList[0];

				// Also destroys the texture of the same name, because materials are keyed by their
				// texture's name.
				RemoveTexture(matName);

				Destroy(instance._shareMaterialDict[matName].material);
				instance._shareMaterialDict.Remove(matName);

				instance._removeMaterialList.RemoveAt(0);
			}

			// Drains the mesh queue next. Ref counts in _meshRefCountDict are left as they are for
			// any later reload of the same mesh.
			while(instance._removeMeshList.Count != 0)
			{
				string meshName = instance._removeMeshList[0];

				Destroy(instance._shareMeshDict[meshName]);
				instance._shareMeshDict.Remove(meshName);
				
				instance._removeMeshList.RemoveAt(0);
			}
		}

		private static void AddNewMaterial(string texName, PartsResData resData,Action<Material> callback)
		{
			// The shader is found by the name in the part data. The material exists before its
			// texture arrives, and mainTexture stays null if the texture download fails.
			Material mat = new Material(Shader.Find(resData.material));
			mat.color = resData.color;
			mat.name = texName;
            GetTexture(texName, (Texture2D tex)=>
            {
                mat.mainTexture = tex;
                // If another request stored a material for this texture first, the one built here
                // is not cached, and the caller receives the cached one.
                if (!instance._shareMaterialDict.ContainsKey(texName))
                {
                    instance._shareMaterialDict.Add(texName, new MaterialRef(mat));
                }

                callback(instance._shareMaterialDict[texName].material);
            });
        }

        //---------------------------------------------

        public static void GetIcon(string id, Action<Sprite> callback)
		{
			string iconName	= id;

            // Reads only sprites that are already preloaded and never downloads. The callback runs
            // synchronously with null when the icon is missing or its bundle is not loaded.
            if (instance._preloadIconDataDict != null && 
                instance._preloadIconDataDict.ContainsKey(iconName))
            {
                callback(instance._preloadIconDataDict[iconName]);
            }
            else
            {
                callback(null);
            }
		}

        public static Sprite GetIcon(string id)
        {
            string iconName = id;

            if (instance._preloadIconDataDict != null &&
                instance._preloadIconDataDict.ContainsKey(iconName))
            {
                return instance._preloadIconDataDict[iconName];
            }
            else
            {
                return null;
            }
        }

        public static void LoadPartsIcon (PartsType type, Action<bool> callback)
        {
            // The bundle name is the enum member's name plus "icon"; a member X maps to "Xicon".
            string partsPath = Enum.GetName(typeof(PartsType),type)+"icon";
            LoadIconAsset(partsPath,callback);
        }

        private static void unloadPartsIcon(PartsType type){
            string partsPath = Enum.GetName(typeof(PartsType), type) + "icon";
            // Drops only the sprites and bundle for this type. UnloadPartIcons also resets the
            // loaded flag.
            RemoveIconInPreloadDict(partsPath);
        }

        public static void LoadAvatarIcon(Action<bool> callback)
        {
            LoadIconAsset(avatarIconAssetName, callback);
        }


        public static void UnloadAvatarIcon ()
        {
            RemoveIconInPreloadDict(avatarIconAssetName);
        }

        public static void LoadPackageIcon(Action<bool> callback)
        {
            LoadIconAsset(currencyPackageIconAssetName, callback);
        }

        public static void UnloadPackageIcon()
        {
            RemoveIconInPreloadDict(currencyPackageIconAssetName);
        }

        public static void LoadMaterialIcon(Action<bool> callback)
        {
            LoadIconAsset(materialIconAssetName, callback);
        }

        public static void UnloadMaterialIcon ()
        {
            RemoveIconInPreloadDict(materialIconAssetName);
        }

		public static void GetTrackData (string trackId, Action<AssetBundle> callback)
		{
            // Passes straight through to DLCManager with no caching here.
            DLCManager.GetDownloadedTrack(trackId, callback);
		}

        public static void GetDownloadedEnvironment(string environmentId, Action<AssetBundle> callback){
            DLCManager.GetDownloadedEnvironment(environmentId, callback);
        }

        private static void LoadIconAsset(string assetName, Action<bool> callback)
        {
            // A bundle that is already loaded answers true at once.
            if (instance._preloadIconListDict.ContainsKey(assetName) && instance._preloadIconListDict[assetName]!=null){
                callback(true);
                return;
            }

            // The first request registers its callback and starts the download. Concurrent
            // requests for the same name are chained onto that delegate and return, so one
            // download serves them all.
            if(!instance.loadIconCallbackDictionary.ContainsKey(assetName))
            {
                instance.loadIconCallbackDictionary.Add(assetName, callback);
            }else{
                instance.loadIconCallbackDictionary[assetName] += callback;
                return;
            }

            // The ".unity3d" extension is appended here, so callers pass bare names.
            DLCManager.GetDownloadedAssetBundle(assetName+ ".unity3d",
            (string errorMsg, AssetBundle asset) => 
            {
                if(string.IsNullOrEmpty(errorMsg)){

                    // Sprites are registered before the callbacks run, so callbacks can use
                    // GetIcon straight away.
                    AddIconToPreloadDict(assetName, asset);
                    
                    if(instance.loadIconCallbackDictionary.ContainsKey(assetName))
                    {
                        instance.loadIconCallbackDictionary[assetName](true);
                        // Clearing and removing the entry means the next request after a failure
                        // starts a fresh download.
                        instance.loadIconCallbackDictionary[assetName] = null;
                        instance.loadIconCallbackDictionary.Remove(assetName);
                    }
                    
                }else{
                    if(instance.loadIconCallbackDictionary.ContainsKey(assetName))
                    {
                        instance.loadIconCallbackDictionary[assetName](false);
                        instance.loadIconCallbackDictionary[assetName] = null;
                        instance.loadIconCallbackDictionary.Remove(assetName);
                    }
                }
            });
        }

        private static void AddIconToPreloadDict(string assetName, AssetBundle asset){
            // The bundle's main asset must be a SpriteDataList. Each of its keys replaces any
            // sprite already stored under that key.
            SpriteDataList spriteList = asset.mainAsset as SpriteDataList;
            foreach(var item in spriteList.Keys){
                if(instance._preloadIconDataDict.ContainsKey(item)){
                    instance._preloadIconDataDict.Remove(item);
                }
                instance._preloadIconDataDict.Add(item, spriteList.Get(item));
            }

            // Removing and then setting by index leaves one entry holding the newest bundle.
            if(instance._preloadIconListDict.ContainsKey(assetName)){
                instance._preloadIconListDict.Remove(assetName);
            }
            instance._preloadIconListDict[assetName] = asset;

            // The list asset is unloaded once its sprites have been registered by key.
            Resources.UnloadAsset(spriteList);
        }

        private static void RemoveIconInPreloadDict(string assetName){
            // Removes every key the bundle lists, even if a later bundle has since replaced that
            // key's sprite. Unload(true) also unloads objects already loaded from the bundle.
            if(instance._preloadIconListDict.ContainsKey(assetName)){
                //remove
                SpriteDataList spriteList = instance._preloadIconListDict[assetName].mainAsset as SpriteDataList;
                foreach(var item in spriteList.Keys){
                    if(instance._preloadIconDataDict.ContainsKey(item)){
                        instance._preloadIconDataDict.Remove(item);
                    }
                }
                if(instance._preloadIconListDict[assetName]!=null){
                    instance._preloadIconListDict[assetName].Unload(true);
                }
                instance._preloadIconListDict.Remove(assetName);

            }
        }

        public static void UnloadAllIconAssets(params string[] ignoreAssetNames){
            // remove from preload dict
            List<string> unloadingAssetNames = new List<string>(instance._preloadIconListDict.Keys);
            // not remove default assets in preload scene
            foreach (var ignoreAsset in ignoreAssetNames)
            {
                // For example, with "avataricon" and "materialicon" loaded, passing "avataricon"
                // unloads only "materialicon".
                unloadingAssetNames.Remove(ignoreAsset);
            }
            while(unloadingAssetNames.Count!=0){
                RemoveIconInPreloadDict(unloadingAssetNames[0]);
                unloadingAssetNames.RemoveAt(0);
            }
        }

        private void LoadIconList(Action callback)
        {
        }

        private void LoadResourcesData(Action<bool> callback)
		{
            // Both tables are parsed before the bundle is unloaded. The callback reports false on
            // a download error without touching existing data.
            DLCManager.GetDownloadedAssetBundle(resDataAssetName,
            (string errorMsg, AssetBundle asset) => 
            {
                if(string.IsNullOrEmpty(errorMsg)){

                    TextAsset partsFile = asset.Load(partsResDataTxtFile) as TextAsset;
                    // The parts table also carries the "stickers" section, so this call fills the
                    // sticker lookup too.
                    DeserializeCarResDict(partsFile.text);

                    TextAsset stickerFile = asset.Load(sprtieResDataTxtFile) as TextAsset;
                    DeserializeSpriteResDict(stickerFile.text);

                    // The true argument to Unload also releases the TextAssets, whose text has
                    // already been parsed by this point.
                    asset.Unload(true);   // unload the whole AssetBoundle

                    callback(true);
                }else{
                    callback(false);
                }                
            });
		}


        private void DeserializeSpriteResDict(string jsonString)
        {
            Dictionary<string, object> outmost = (Dictionary<string, object>)Json.Deserialize(jsonString);

            // Only the "Avatar" section is read from SpriteResData.
            _avatarResDict = MiniJsonTools.DeserializeTo2DDict<object>((Dictionary<string, object>)outmost["Avatar"]);
        }

        private void DeserializeCarResDict (String jsonString)
		{
			// Every parse starts with a new dictionary. Duplicate ids in the JSON make Add throw.
			_allPartsResDict = new Dictionary<string, PartsResData>();

            Dictionary<string, object> outmost = (Dictionary<string, object>)Json.Deserialize(jsonString);

            Dictionary<string, object> carDict = (Dictionary<string, object>)outmost["parts"];

            foreach (KeyValuePair<string, object> pair in carDict)
            {
                Dictionary<string, object> body = (Dictionary<string, object>)pair.Value;

                PartsResData data = new PartsResData();

                data.id = (string)body["id"];
                data.mesh = (string)body["mesh"];
                data.material = (string)body["material"];
                data.texture = (string)body["texture"];
                // Colors are stored in the JSON as integers. Convert.ToInt32 accepts whichever
                // numeric type the parser produced.
                data.color = (Color)Util.IntToColor(System.Convert.ToInt32(body["color"]));

				_allPartsResDict.Add(data.id, data);
            }

			DeserializeStickerResDict((Dictionary<string, object>)outmost["stickers"]);
        }

		private void DeserializeStickerResDict (Dictionary<string, object> stickerResDict)
		{
			_allStickerResDict = new Dictionary<string, Dictionary<string, StickerResData>>();

			foreach (KeyValuePair<string, object> pair in stickerResDict)
			{
				// Each key is a body id that maps to a list of sticker objects. The key becomes
				// each sticker's target.
				List<object> body = (List<object>)pair.Value;

				foreach(Dictionary<string, object> sticker in body)
				{
					StickerResData data = new StickerResData();

					data.texture	= (string)sticker["texture"];
					// The sticker id is its texture name, so two stickers with the same texture
					// under one body make Add throw.
					data.id			= (string)data.texture;
					data.color		= (Color)Util.IntToColor(System.Convert.ToInt32(sticker["color"]));
					data.target		= pair.Key;

					if(_allStickerResDict.ContainsKey(data.target))
					{
						_allStickerResDict[data.target].Add(data.id, data);
					}
					else
					{
						Dictionary<string, StickerResData> temp = new Dictionary<string, StickerResData>();
						temp.Add(data.id, data);
						_allStickerResDict.Add(data.target, temp);
					}
				}
			}
		}
        protected void Awake()
        {
            // The static members all reach this component through the inherited instance.
            EstablishTwitchySingleton(this);
            ReportSet();
        }

        /// <summary>
        /// These arrays are indexed by (int)PartsType and sized in Set. They track per-type icon
        /// loading separately from LoadIconAsset's own merging.
        /// </summary>
        protected bool[] isPartTypesIconsLoaded;
        protected bool[] isPartTypesIconsLoading;
        protected Action[] partTypesLoadedCallback;

        protected void loadingPartsTypeIcon(PartsType _partType, Action _callback)
        {
            // The completion handler runs on success and on failure alike, and marks the type as
            // loaded either way.
            isPartTypesIconsLoading[(int)_partType] = true;

            Action<bool> localcallback = (success)=>
            {
                isPartTypesIconsLoaded[(int)_partType] = true;
                isPartTypesIconsLoading[(int)_partType] = false;

                // Waiters queued by CheckgateLoadPartIcons while the load was running fire before
                // the callback of the caller that started it.
                if(partTypesLoadedCallback[(int)_partType]!=null)
                    partTypesLoadedCallback[(int)_partType]();

                partTypesLoadedCallback[(int)_partType] = null;

                if(_callback!=null)
                    _callback();
            };

            LoadPartsIcon(_partType, localcallback);            
        }

        protected override void Set()
        {
            base.Set();
            
            // Sizing by the number of enum values assumes the PartsType values run from 0 to
            // length-1, because indexing uses the (int) cast.
            int length = Enum.GetValues(typeof(PartsType)).Length;
            isPartTypesIconsLoaded = new bool[length];
            isPartTypesIconsLoading = new bool[length];
            partTypesLoadedCallback = new Action[length];

            for (int i = 0; i < isPartTypesIconsLoaded.Length; i++)
            {
                isPartTypesIconsLoaded[i] = false;
                isPartTypesIconsLoading[i] = false;
                partTypesLoadedCallback[i] = null;
            }
        }
        
        public static void CheckgateLoadPartIcons (PartsType partType, Action _callback)
        {
            // An already-loaded type calls _callback synchronously, with no null check on this
            // path.
            if(TwitchySingleton<ResourcesManager>.instance.isPartTypesIconsLoaded[(int)partType])
            {
                _callback();
                return;
            }

            // Captured separately by each call, so each caller's callback fires at most once.
            bool isCallbackCalled = false;

            Action localcallback = ()=>
            {
                if(isCallbackCalled)
                    return;

                isCallbackCalled = true;

                if(_callback!=null)
                    _callback();
            };

            // While a load is in progress, the caller is added to the waiters. Otherwise this call
            // starts the load itself.
            if(TwitchySingleton<ResourcesManager>.instance.isPartTypesIconsLoading[(int)partType])
            {
                TwitchySingleton<ResourcesManager>.instance.partTypesLoadedCallback[(int)partType] += localcallback;
            }
            else
            {
                TwitchySingleton<ResourcesManager>.instance.loadingPartsTypeIcon (partType, localcallback);
            }
        }

         public static void UnloadPartIcons (PartsType partType)
        {
            // Only a loaded type is unloaded. Resetting the flag makes the next
            // CheckgateLoadPartIcons load the type again.
            if(! TwitchySingleton<ResourcesManager>.instance.isPartTypesIconsLoaded[(int)partType] )
            {
                return;
            }

            unloadPartsIcon(partType);
            TwitchySingleton<ResourcesManager>.instance.isPartTypesIconsLoaded[(int)partType] = false;
        }

		//---------------------------------------------------------------------

        void OnDestroy(){
            // Unloads every remaining icon bundle together with its loaded objects.
            if(_preloadIconListDict!=null){
                foreach (var item in _preloadIconListDict)
                {
                    if(item.Value!=null)
                        item.Value.Unload(true);
                }
            }
        }
}
