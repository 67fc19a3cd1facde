/*
 * Composes a character's worn clothing into one square render texture, spawns the physics parts
 * those clothes need, and keeps the worn ids persisted. LoadCloths reads the ids from PersistData,
 * falling back to the setup's defaults. UpdateCloths resolves the ids to sorted items and blits
 * each item's tinted texture and stamp into a new RenderTexture through processingMaterial. It
 * then parents physics prefabs under matching transforms of root and assigns the texture to
 * materialToOverwrite. setItem and SaveCloths change and store the ids, a server-sourced
 * PersistData update reloads everything, and the remaining members drive an inspector panel for
 * adding items to the ClothSetup.
 */
using AdvancedInspector;
using Beldera.Persist;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Beldera.Wearable2
{
    /// <summary>
    /// With ExecuteInEditMode, Start also runs in the editor, so clothes are loaded and built there
    /// as well as in play mode.
    /// </summary>
    [ExecuteInEditMode]
    public class WearableComponent : MonoBehaviour
    {
        /// <summary>
        /// Key under which the worn id array is stored in PersistData and under which this
        /// component subscribes for updates.
        /// </summary>
        public const string wearedIdKey = "wearedId";
        public ClothSetup cloth;
        public Material materialToOverwrite;
        public Material processingMaterial;
        /// <summary>
        /// Worn item ids; setItem appends to the end, and drawing order comes from sorting the
        /// resolved items, not from this order.
        /// </summary>
        public int[] wearedIds;
        /// <summary>
        /// Snapshot of the ids last written or read, which lets SaveCloths skip a write when
        /// nothing changed.
        /// </summary>
        private int[] lastSavedIds;
        /// <summary>
        /// Items resolved by the latest loadItems, already sorted; entries may be null and are
        /// skipped when drawing.
        /// </summary>
        private Item[] toLoad;
        public Transform root;
        /// <summary>
        /// Width and height in pixels of the composed texture, which is always square.
        /// </summary>
        public int TEXTURE_SIZE = 1024;

        private void loadItems()
        {
            var loadedItems = new List<Item>();
            for (int i = 0; i < wearedIds.Length; i++) {
                loadedItems.Add(cloth.GetItem(wearedIds[i]));
            }
            // Sorted with Item's default comparison, and since each item is blitted over the
            // previous result, this order decides which layer ends up on top.
            loadedItems.Sort();
            loadedItems.ToArray();
            toLoad = loadedItems.ToArray();
        }
        private void deleteAllParts()
        {
            if (root == null) {
                return;
            }
            // Passing true includes inactive parts, so every part spawned by an earlier
            // UpdateCloths is removed before new ones are made; DestroyImmediate removes them at
            // once, which also works in edit mode.
            foreach (var item in root.GetComponentsInChildren<Part>(true)) {
                DestroyImmediate(item.gameObject);
            }
        }
        [Inspect]
        public void UpdateCloths()
        {
            loadItems();
            deleteAllParts();
            Debug.Log("updating cloths");
            RenderTexture result = new RenderTexture(TEXTURE_SIZE, TEXTURE_SIZE, 0);
            // Union of the categories of all loaded items; a physics object with onlyWithCategory
            // A|B spawns only if some worn item carries A or B.
            Category c = Category.None;

            for (int i = 0; i < toLoad.Length; i++) {
                if (toLoad[i] != null)
                    c |= toLoad[i].category;
            }

            for (int i = 0; i < toLoad.Length; i++) {
                Item item = toLoad[i];

                if (item != null) {
                    /////////////////////////////////
                    /// draw item
                    /// 
                    if (item.texture != null) {
                        // First pass tints the item texture with its three colors wherever the
                        // layer's mask color matches, over the whole texture: _Area 0 to 1,
                        // identity _ST, no rotation.
                        processingMaterial.SetFloat("_Rotation", 0);
                        processingMaterial.SetVector("_Center", new Vector4(0, 0, 0, 1f));
                        processingMaterial.SetColor("_MaskColor", item.layer.maskColor);
                        processingMaterial.SetColor("_Color", item.color);
                        processingMaterial.SetColor("_Color2", item.color2);
                        processingMaterial.SetColor("_Color3", item.color3);
                        processingMaterial.shaderKeywords = new string[] { "SINGLE_COLOR_OFF" };
                        processingMaterial.SetVector("_Area", new Vector4(0, 1, 0, 1));
                        processingMaterial.SetVector("_ST", new Vector4(0, 0, 1, 1));
                        processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation);
                        processingMaterial.SetFloat("_CorelWidth", item.layer.colorCorelationWitdth);
                        processingMaterial.SetTexture("_ItemTex", item.texture);

                        // Source and destination are the same texture, so each pass works on the
                        // composite so far and items accumulate in sorted order.
                        Graphics.Blit(result, result, processingMaterial);

                        //skin color cloths
                        processingMaterial.SetFloat("_CorelWidth", 0);
                        // Second pass reuses the same item texture as a single white color at half
                        // the layer's correlation and zero width, limited to the layer's detail
                        // mask color.
                        processingMaterial.SetFloat("_Corelation", item.layer.maxCorelation / 2);
                        processingMaterial.SetColor("_Color", Color.white);
                        processingMaterial.SetColor("_Color2", Color.black);
                        processingMaterial.SetColor("_Color3", Color.black);
                        processingMaterial.shaderKeywords = new string[] { "SINGLE_COLOR_ON" };
                        processingMaterial.SetColor("_MaskColor", item.layer.detailMaskColor);
                        Graphics.Blit(result, result, processingMaterial);
                    }

                    /////////////////////////////////
                    /// draw stamp
                    /// 
                    if (item.stampSetup != null && item.stampSetup.texture != null) {
                        processingMaterial.SetFloat("_Rotation", item.stampSetup.rotation);
                        processingMaterial.SetColor("_MaskColor", Color.white);
                        processingMaterial.SetColor("_Color", Color.white);
                        // The stamp covers offset plus the clip size scaled by the absolute scale:
                        // offset.x 0.2, clip width 0.1 and scale.x 2 give an x range of 0.2 to
                        // 0.4.
                        processingMaterial.SetVector("_Area", new Vector4(item.stampSetup.offset.x, item.stampSetup.offset.x + item.stampSetup.clip.width * Mathf.Abs(item.stampSetup.scale.x), item.stampSetup.offset.y, item.stampSetup.offset.y + item.stampSetup.clip.height * Mathf.Abs(item.stampSetup.scale.y)));
                        // Maps output coordinates back into the clip: tiling is 1/scale and the
                        // offset is clip*scale - offset, so with clip.x 0.5, scale.x 2 and
                        // offset.x 0.2 this is 0.8 and 0.5.
                        processingMaterial.SetVector("_ST", new Vector4(item.stampSetup.clip.x * item.stampSetup.scale.x - item.stampSetup.offset.x, item.stampSetup.clip.y * item.stampSetup.scale.y - item.stampSetup.offset.y, 1f / item.stampSetup.scale.x, 1f / item.stampSetup.scale.y));
                        Vector4 area = new Vector4(item.stampSetup.offset.x, item.stampSetup.offset.x + item.stampSetup.clip.width, item.stampSetup.offset.y, item.stampSetup.offset.y + item.stampSetup.clip.height);
                        // Center of the unscaled clip rectangle placed at offset; in the example
                        // above this is x 0.25, even though the scaled area spans 0.2 to 0.4.
                        processingMaterial.SetVector("_Center", new Vector4((area.x + area.y) / 2, (area.z + area.w) / 2, 1f, 1f));
                        processingMaterial.SetFloat("_Corelation", item.stampSetup.corelation);
                        processingMaterial.SetTexture("_ItemTex", item.stampSetup.texture);

                        Graphics.Blit(result, result, processingMaterial);
                    }
                    if (item.hasPhysicsPart) {
                        for (int j = 0; j < item.physicsObject.Length; j++) {
                            // An object spawns when it has no category restriction or shares a
                            // flag with the worn categories.
                            if(item.physicsObject[j].onlyWithCategory == Category.None||(item.physicsObject[j].onlyWithCategory & c) != Category.None) {
                                var matchingTr = root.Find(item.physicsObject[j].parentId.pathName);
                                // Parented under the bone found by path in root, so it follows
                                // that bone; a part whose path is not present under root is
                                // skipped.
                                if (matchingTr == null) {
                                    continue;
                                }
                                // Created at the transform's position and rotation and parented to
                                // it, so it follows that transform.
                                GameObject gm = Instantiate(item.physicsObject [j].prefab.gameObject, matchingTr.position, matchingTr.rotation, matchingTr);
                                var r = gm.GetComponent<Renderer>();
                                if (r != null) {
                                    // Spawned renderers share the material that receives the
                                    // composed texture.
                                    r.sharedMaterial = materialToOverwrite;
                                }
                                // The first object that actually spawns ends the loop, so later
                                // entries act as alternatives; one skipped for a missing path does
                                // not end it.
                                if(item.physicsObject[j].skipNextPartsIfSpawned) {
                                    break;
                                }
                            }
                        }
                    }
                }
            }

            // The new composite replaces the shared material's main texture, which the spawned
            // parts also use, and is also handed to TextureHolder.
            materialToOverwrite.mainTexture = result;

            TextureHolder.updateTexture(result);
        }

        [Inspect]
        public void SaveCloths()
        {
            // Skips the write when lengths match and every current id is in the snapshot, ignoring
            // order: [1,2] against [2,1] is skipped, and so is [1,1] against [1,2].
            if (lastSavedIds != null && wearedIds.Length == lastSavedIds.Length && wearedIds.Except(lastSavedIds).Count() == 0) {
                return;
            }
            // The snapshot is taken as a copy, so later changes to wearedIds are detected on the
            // next call.
            PersistData.Instance.Set(wearedIdKey, wearedIds);
            lastSavedIds = new int[wearedIds.Length];
            wearedIds.CopyTo(lastSavedIds, 0);
        }
        public void SendClothsToAnalytics()
        {
            var dict = new Dictionary<string,string>();
            // Reads toLoad, so it reflects the latest UpdateCloths; two items with the same layer
            // name make Dictionary.Add throw.
            for (int i = 0; i < toLoad.Length; i++) {
                dict.Add(toLoad[i].layer.name, toLoad[i].name);
            }
        }
        [Inspect]
        public void LoadCloths()
        {
            // Reloading replaces any unsaved changes made through setItem.
            wearedIds = PersistData.Instance.Get<int[]>(wearedIdKey);

            if (wearedIds == null || wearedIds.Length == 0) {
                // With nothing stored, the setup's defaults are worn and written back at once.
                wearedIds = cloth.defaultIds;
                SaveCloths();
            } else {
                // Mirrors the stored ids, so a SaveCloths call without changes does nothing.
                lastSavedIds = new int[wearedIds.Length];
                wearedIds.CopyTo(lastSavedIds, 0);
            }

            UpdateCloths();
        }

        public void setItem(int id, bool forceUpdate = true)
        {
            Item item = cloth.GetItem(id);

            List<int> ids = new List<int>(wearedIds);
            // On a RemoveOthers layer, only the first worn item found on the same layer is removed
            // before the new one is added.
            if (item.layer.mode == LayerMode.RemoveOthers) {
                for (int i = 0; i < wearedIds.Length; i++) {
                    if (cloth.GetItem(wearedIds[i]).layer == item.layer) {
                        ids.Remove(wearedIds[i]);
                        break;
                    }
                }
            }

            // The id is appended even if it is already worn, so repeating an id lists it twice.
            ids.Add(id);

            wearedIds = ids.ToArray();

            // Passing false lets a caller apply several setItem calls and rebuild once.
            if (forceUpdate) {
                UpdateCloths();
            }
        }

        [Inspect(12)]
        void SaveChanges()
        { }

        public void Start()
        {
            LoadCloths();
            // Subscribes after the first load, so only later changes to the key trigger
            // LoadClothsOnServerUpdate.
            PersistData.Instance.Subscribe(LoadClothsOnServerUpdate, wearedIdKey);
        }
        public void OnDestroy()
        {
            PersistData.Unsubscribe(wearedIdKey, LoadClothsOnServerUpdate);
        }

        private void LoadClothsOnServerUpdate(Source source)
        {
            // Changes from other sources are ignored, so local edits do not cause a reload.
            if (source == Source.Server) {
                LoadCloths();
            }
        }

        /// <summary>
        /// Blends pixels on the CPU, editing original in place and returning it; all textures must
        /// be readable for GetPixel. A pixel changes when its mask color lies within toleraion in
        /// RGB distance of maskColor, and it moves toward the new pixel (newTexture times
        /// colorMultiply, or colorMultiply alone) more strongly the closer the match: distance 0
        /// gives the new pixel, 0.05 gives 5% of the old.
        /// </summary>
        public Texture2D AddLayer(Texture2D original, Texture2D mask, Color maskColor, Texture2D newTexture, Color colorMultiply, float toleraion = 0.1f)
        {
            int upperLeftX = 0;
            int upperLeftY = 0;
            for (int x = upperLeftX; x < original.width; x++) {
                for (int y = upperLeftY; y < original.height; y++) {
                    Color currentPixel = original.GetPixel(x, y);
                    Color maskPixel = mask.GetPixel(x, y);

                    float distance = (new Vector3(maskPixel.r, maskPixel.g, maskPixel.b) - new Vector3(maskColor.r, maskColor.g, maskColor.b)).magnitude;
                    if (distance < toleraion) {
                        Color newTexturePixel;
                        if (newTexture != null) {
                            newTexturePixel = newTexture.GetPixel(x - upperLeftX, y - upperLeftY) * colorMultiply;
                        } else {
                            newTexturePixel = colorMultiply;
                        }
                        currentPixel = Color.Lerp(newTexturePixel, currentPixel, distance);
                    }
                    original.SetPixel(x, y, currentPixel);
                }
            }
            // Uploads the changed pixels to the GPU.
            original.Apply();
            return original;
        }

        private Item[] itemsList()
        {
            return cloth.items;
        }

        [Serializable]
        public class ItemId : IEqualityComparer
        {
            public int id;
            public string name;
            public ItemId(int id, string name)
            {
                this.id = id; this.name = name;
            }
            public override string ToString()
            {
                return id + " " + name;
            }

            /// <summary>
            /// ItemIds are equal and hash by id alone, so the name plays no part in comparison.
            /// </summary>
            public override int GetHashCode()
            {
                return id;
            }

            public new bool Equals(object x, object y)
            {
                return x is ItemId && y is ItemId && ((ItemId)x).id == ((ItemId)y).id;
            }

            public int GetHashCode(object obj)
            {
                return obj is ItemId ? ((ItemId)obj).id : 0;
            }
        }

        [Group("Create", 10), Inspect]
        public void Create()
        {
            cloth.AddItem(idToCreate.id, layerToCreate);
            cloth.updateIds();
            // Clears the cache, so itemsIds is rebuilt and the id just given an item drops out of
            // the choices.
            _itemsIds = null;
        }
        [Group("Create", 11), Inspect]
        public void ReloadIds()
        {
            cloth.updateIds();
            _itemsIds = null;
        }

        private Layer[] layers()
        {
            return cloth.setup.layers;
        }

        /// <summary>
        /// Inspector choice limited to the list from itemsIds; not serialized by Unity, so it holds
        /// only a transient selection.
        /// </summary>
        [NonSerialized]
        [Group("Create", 2), Inspect, Expandable(false), Restrict("itemsIds", RestrictDisplay.Toggle)]
        public ItemId idToCreate;

        [NonSerialized]
        [Group("Create", 3), Inspect, Expandable(false), Restrict("layers")]
        public Layer layerToCreate;


        /// <summary>
        /// Inspector view for editing one of the setup's items, chosen from itemsList.
        /// </summary>
        [NonSerialized, Inspect(10), Expandable(AlwaysExpanded = true), Restrict("itemsList", RestrictDisplay.Toggle)]
        [Background(1f, 1f, 0f, .3f)]
        public Item edit;


        List<ItemId> _itemsIds;

        /// <summary>
        /// Built lazily from cloth.ids and kept until Create or ReloadIds clears it, listing only
        /// ids that have no item yet.
        /// </summary>
        private List<ItemId> itemsIds()
        {
            if (_itemsIds == null) {
                _itemsIds = new List<ItemId>();
                foreach (var item in cloth.ids) {
                    if (!cloth.hasItem(item.Key)) {
                        _itemsIds.Add(new ItemId(item.Key, item.Value));
                    }

                }
            }

            return _itemsIds;
        }
    }
}
