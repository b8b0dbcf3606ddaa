/*
 * Runs the in-game store: it picks which item IDs a store shows, builds the 3D display models for
 * them, drives the status, days-remaining and price tag UI, and handles buying. GetStoreType and
 * GetAccessories read store chart data and return a list of item IDs filtered through
 * AvailableInStore. AvailableInStore compares the current server time with each item's calendar
 * range or its add/remove dates. SpawnStoreItem turns one StoreAccessoryInfo into a loaded,
 * positioned model under its StoreAccessory and starts SpawnAttachments for extra parts. A polling
 * coroutine started in MStart watches for the server day changing while a 2D or 3D store manager
 * is set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using System.Xml.Serialization;
using System.Linq;
using System.Text;
using System.IO;
using System;

public class StoreManager : SingletonManagerBase<StoreManager>
{
    /// <summary>
    /// Pairs a StoreAccessory in the scene with the purchased item it should display;
    /// SpawnStoreItem checks the runtime type of info to pick the model path and the setup branch.
    /// </summary>
    [Serializable]
    public class StoreAccessoryInfo
    {
        public StoreAccessory accessory = null;
        
        /// <summary>
        /// Kept out of the inspector; SpawnStoreItem reads it and hands it to the accessory, so it
        /// must be set before spawning.
        /// </summary>
        [HideInInspector]
        public PurchasedItemInfo info = null;
    }

    public enum EStatus
    {
        NONE,
        NOTAVAILABLE,
        NEW,
        DAYSREMAINING,
        LASTDAY
    }
    
    /// <summary>
    /// Category returned by GetStoreType and passed into GetAccessories to choose which chart each
    /// item ID is looked up in; NONE means the store data could not be classified.
    /// </summary>
    public enum EStoreType
    {
        NONE,
        DENACCESSORY,
        AVATARACCESSORY,
        DEN,
        PET
    }
    
    /// <summary>
    /// Server time seen on the previous poll of CheckStoreRefresh; it holds the default DateTime
    /// until the first poll that finds a NetworkManager.
    /// </summary>
    private DateTime _priorTime;

    /// <summary>
    /// True while either a 2D or a 3D store manager is registered; CheckStoreRefresh only reacts to
    /// day changes when this holds.
    /// </summary>
    public bool isStore
    {
        get { return (storeManager2D != null || storeManager3D != null); }
    }

    public StoreManager2D storeManager2D { get; set; }
    public StoreManager3D storeManager3D { get; set; }

    /// <summary>
    /// Not cached here; each access calls SharedUtils.GetDate.
    /// </summary>
    public DateTime currentTime
    {
        get { return SharedUtils.GetDate(); }
    }

    /// <summary>
    /// Starts the endless day-change poll once the manager starts, after base.MStart has run.
    /// </summary>
    public override void MStart()
    {
        base.MStart();

        StartCoroutine(CheckStoreRefresh());
    }

    /// <summary>
    /// Polls every ten seconds. When a NetworkManager exists and the reported time differs from the
    /// last poll, it checks whether a store is open and the day changed. If so, it may force a
    /// reset on a large jump, and it queues a popup that reloads the level, since store contents
    /// depend on the date. The prior time is updated on any change, whether or not a store is open.
    /// </summary>
    private IEnumerator CheckStoreRefresh()
    {
        while (true)
        {
            if (SingletonManagerBase<NetworkManager>.instance != null && this._priorTime != this.currentTime)
            {
                // server time has changed, and we have a networkmanager
                // check if we are in store because only for store does it matter to check for time change
                if (SingletonManagerBase<StoreManager>.instance != null && SingletonManagerBase<StoreManager>.instance.isStore)
                {
                    // Only the day-of-month is compared; crossing midnight from the 5th to the 6th
                    // triggers the popup below.
                    if (this._priorTime.Day != this.currentTime.Day)
                    {
                        // Chart flag read with a default of false; when it is off, only the reload
                        // popup is queued.
                        bool client_checkTimeTravel = GlobalChartData.GetBoolWithDefID("29290", false);
                        if (client_checkTimeTravel)
                        {
                            TimeSpan diff = (this.currentTime - this._priorTime);
                            // The cast truncates toward zero before Abs: a gap of 2.9 days gives 2
                            // and does not reset, while 3.1 days gives 3 and forces a core reset.
                            if (Mathf.Abs((int)diff.TotalDays) > 2)
                            {
                                Dbg.Report("Store update day change: " + Mathf.Abs((int)diff.TotalDays));
                                SharedUtils.CoreReset(SplashError.NONE);
                            }
                        }

                        // This popup is queued after the time-travel check in both outcomes; its
                        // OK callback is ReloadLevel.
                        string locTitle = LocalizationChartData.GetString("21549");
                        string locBody  = LocalizationChartData.GetString("21550");
                        WindowManager.QueuePopupOK(locBody, locTitle, ReloadLevel);
                    }
                }

                // Recorded even when no store is open, so opening a store later compares against a
                // recent time rather than an old one.
                this._priorTime = this.currentTime;
            }

            yield return new WaitForSeconds(10f);
        }
    }

    /// <summary>
    /// Popup callback: the pressed button's text is ignored, and the current level definition is
    /// loaded again, which rebuilds the store for the new day.
    /// </summary>
    private void ReloadLevel(string inButton)
    {
        SingletonManagerBase<LevelManager>.instance.External_ActuallyLoadLevel(SingletonManagerBase<LevelManager>.instance.currentLevelDef);
    }

    /// <summary>
    /// Classifies a store by its first accessory set only. Index 1 is read because entry 0 of an
    /// accessories list is the set's own name, so a set needs at least two entries. The item ID is
    /// looked up in all four charts. The first match wins in the order avatar accessory, den
    /// accessory, den, pet. Every failure logs an error and returns NONE.
    /// </summary>
    public EStoreType GetStoreType(string inStoreDefID)
    {
        StoreDef storeDef = StoreChartData.GetDefWithDefID(inStoreDefID);
        if (storeDef == null)
        {
            Dbg.LogError("StoreDef is NULL: " + inStoreDefID);
            return EStoreType.NONE;
        }

        if (storeDef.storeAccessoryRef.Count > 0)
        {
            StoreAccessoriesDef storeAccessoriesDef = StoreAccessoriesChartData.GetDefWithDefID(storeDef.storeAccessoryRef[0], true);
            if (storeAccessoriesDef == null)
            {
                Dbg.LogError("StoreAccessoriesDef is NULL for StoreDef " + storeDef.defName);
                return EStoreType.NONE;
            }
            else if (storeAccessoriesDef.accessories.Count > 1)
            {
                AvatarAccessoryDef avatarAccessoryDef = null;
                DenAccessoryDef denAccessoryDef = null;
                DenDef denDef = null;
                AvatarDef petDef = null;

                string accID = storeAccessoriesDef.accessories[1];

                avatarAccessoryDef = AvatarAccessoryChartData.GetDefWithDefID(accID, false);
                denAccessoryDef = DenAccessoryChartData.GetDefWithDefID(accID, false);
                denDef = DenChartData.GetDefWithDefID(accID, false);
                petDef = AvatarChartData.GetDefWithDefID(accID, false);

                if (avatarAccessoryDef != null)
                {
                    return EStoreType.AVATARACCESSORY;
                }
                else if (denAccessoryDef != null)
                {
                    return EStoreType.DENACCESSORY;
                }
                else if (denDef != null)
                {
                    return EStoreType.DEN;
                }
                else if (petDef != null)
                {
                    return EStoreType.PET;
                }
                else
                {
                    Dbg.LogError("No valid def linked to StoreAccessoriesDef: " + storeAccessoriesDef.defName);
                    return EStoreType.NONE;
                }
            }
            else
            {
                Dbg.LogError("No accessories linked to StoreAccessoriesDef of " + storeAccessoriesDef.defName);
                return EStoreType.NONE;
            }
        }
        else
        {
            Dbg.LogError("No StoreAccessoryRef linked to StoreDef: " + storeDef.defName);
            return EStoreType.NONE;
        }
    }

    /// <summary>
    /// Builds the list of item IDs a store shows. A first pass takes the first accessory set whose
    /// calendar is available and of RANGE type. Only if none matched does a second pass take the
    /// first available non-RANGE set. Each pass stops after one set, so sets are never merged. With
    /// inForceShow, the first set is taken whole in the first pass, without calendar or
    /// availability checks. Returns null if the store def is missing, otherwise a possibly empty
    /// list.
    /// </summary>
    public List<string> GetAccessories(string inStoreDefID, EStoreType inStoreType, bool inForceShow = false)
    {
        StoreDef def = StoreChartData.GetDefWithDefID(inStoreDefID);
        if (def == null)
        {
            Dbg.LogError("************** Unable to find store in StoreChart with ID: " + inStoreDefID + " **************");
            return null;
        }

        List<string> accessories = new List<string>();
        // Set once a RANGE set has been used, which skips the fallback pass.
        bool foundHoliday = false;

        for (int storeIndex = 0; storeIndex < def.storeAccessoryRef.Count; storeIndex++)
        {
            string storeAccessoriesID = def.storeAccessoryRef[storeIndex];
            StoreAccessoriesDef storeAccessoriesDef = StoreAccessoriesChartData.GetDefWithDefID(storeAccessoriesID);

            // A set whose calendar is missing, unavailable or of the wrong date type is skipped
            // unless inForceShow is set.
            CalendarDef calendarDef = CalendarChartData.GetDefWithDefID(storeAccessoriesDef.calendarRef);

            if (inForceShow || (calendarDef != null && calendarDef.isAvailable && calendarDef.date == CalendarDef.EDate.RANGE))
            {
                for (int accIndex = 0; accIndex < storeAccessoriesDef.accessories.Count; accIndex++)
                {
                    if (accIndex > 0) // entry 0: is just the storeAccessories def name, skip it
                    {
                        string storeAcc = storeAccessoriesDef.accessories[accIndex];

                        PurchasableDef purchasableDef = null;

                        // The store type only selects the chart for the lookup; with NONE the def
                        // stays null and AvailableInStore rejects it, so only inForceShow can add
                        // the ID.
                        switch (inStoreType)
                        {
                            case EStoreType.AVATARACCESSORY:
                                purchasableDef = AvatarAccessoryChartData.GetDefWithDefID(storeAcc);
                                break;

                            case EStoreType.DEN:
                                purchasableDef = DenChartData.GetDefWithDefID(storeAcc);
                                break;

                            case EStoreType.DENACCESSORY:
                                purchasableDef = DenAccessoryChartData.GetDefWithDefID(storeAcc);
                                break;

                            case EStoreType.PET:
                                purchasableDef = AvatarChartData.GetDefWithDefID(storeAcc);
                                break;

                            case EStoreType.NONE:
                            default:
                                break;
                        }

                        if (inForceShow || AvailableInStore(purchasableDef))
                        {
                            accessories.Add(storeAcc);
                        }
                    }
                }

                // Example: refs [A (RANGE, unavailable), B (RANGE, available), C (non-RANGE,
                // available)] yield only B's items, and C is never reached.
                foundHoliday = true;
                break;
            }
        }

        // Fallback when no available RANGE set was found (or the store has no refs, which returns
        // an empty list).
        if (!foundHoliday)
        {
            for (int storeIndex = 0; storeIndex < def.storeAccessoryRef.Count; storeIndex++)
            {
                string storeAccessoriesID = def.storeAccessoryRef[storeIndex];
                StoreAccessoriesDef storeAccessoriesDef = StoreAccessoriesChartData.GetDefWithDefID(storeAccessoriesID);

                CalendarDef calendarDef = CalendarChartData.GetDefWithDefID(storeAccessoriesDef.calendarRef);
                if (inForceShow || (calendarDef != null && calendarDef.isAvailable && calendarDef.date != CalendarDef.EDate.RANGE))
                {
                    for (int accIndex = 0; accIndex < storeAccessoriesDef.accessories.Count; accIndex++)
                    {
                        if (accIndex > 0) // entry 0: is just the storeAccessories def name, skip it
                        {
                            string storeAcc = storeAccessoriesDef.accessories[accIndex];

                            PurchasableDef purchasableDef = null;

                            switch (inStoreType)
                            {
                                case EStoreType.AVATARACCESSORY:
                                    purchasableDef = AvatarAccessoryChartData.GetDefWithDefID(storeAcc);
                                    break;

                                case EStoreType.DEN:
                                    purchasableDef = DenChartData.GetDefWithDefID(storeAcc);
                                    break;

                                case EStoreType.DENACCESSORY:
                                    purchasableDef = DenAccessoryChartData.GetDefWithDefID(storeAcc);
                                    break;

                                case EStoreType.PET:
                                    purchasableDef = AvatarChartData.GetDefWithDefID(storeAcc);
                                    break;

                                case EStoreType.NONE:
                                default:
                                    break;
                            }

                            // Same filtering as the first pass.
                            bool show = AvailableInStore(purchasableDef);
                            if (inForceShow || show)
                            {
                                accessories.Add(storeAcc);
                            }
                        }
                    }

                    // Only the first matching set contributes, as in the first pass.
                    break;
                }
            }
        }

        return accessories;
    }

    /// <summary>
    /// Public entry point so callers can yield on spawning; the work runs as a coroutine started on
    /// this manager.
    /// </summary>
    public IEnumerator External_SpawnStoreItem(string inStoreID, StoreAccessoryInfo inInfo)
    {
        yield return StartCoroutine(SpawnStoreItem(inStoreID, inInfo));
    }

    /// <summary>
    /// Builds the display model for one store slot. After validating the info, it derives a bundle
    /// path from the purchased info's type and loads the model. It instantiates the model out of
    /// view and sizes the accessory's box collider from it. Then it applies the chart table offsets
    /// and parents the clone under the accessory. Any failure logs and ends the coroutine, leaving
    /// the slot without a model.
    /// </summary>
    private IEnumerator SpawnStoreItem(string inStoreID, StoreAccessoryInfo inInfo)
    {
        if (inInfo == null)
        {
            Dbg.LogError("Info is NULL!");
            yield break;
        }

        if (inInfo.accessory == null)
        {
            Dbg.LogError("---------------- Store Accessory is NULL for store! Skipping!");
            yield break;
        }

        // Inactive accessories are skipped before any bundle is loaded.
        if (!inInfo.accessory.isActiveAndEnabled)
        {
            Dbg.LogError("---------------- Disabled accessory: " + inInfo.accessory.gameObject.name);
            yield break;
        }

        string path = string.Empty;

        // The chain below picks the first non-null cast in the order avatar accessory, den
        // accessory, den room item, pet.
        PetInfo petInfo = inInfo.info as PetInfo;
        AvatarAccessoryInfo avatarAccInfo = inInfo.info as AvatarAccessoryInfo;
        DenAccessoryInfo denAccInfo = inInfo.info as DenAccessoryInfo;
        DenRoomItemInfo denInfo = inInfo.info as DenRoomItemInfo;

        if (avatarAccInfo != null)
        {
            PurchasableDef purDef = avatarAccInfo.def as PurchasableDef;
            if (purDef == null)
            {
                Dbg.LogError("def is NULL for avatarAccInfo");
                yield break;
            }

            // The path comes back through a coroutine callback, so it is only filled after this
            // yield completes.
            yield return GCR.instance.StartCoroutine(SharedUtils.GetAvatarAccessoryModelPath(purDef.defID, (actionPath) =>
            {
                path = actionPath;
            }));
        }
        else if (denAccInfo != null)
        {
            PurchasableDef purDef = denAccInfo.def as PurchasableDef;
            if (purDef == null)
            {
                Dbg.LogError("def is NULL for denAccInfo");
                yield break;
            }

            // Den accessories load the Model asset under their full bundle ID.
            path = purDef.fullBundleID + "/Model/";
        }
        else if (denInfo != null)
        {
            PurchasableDef purDef = denInfo.def as PurchasableDef;
            if (purDef == null)
            {
                Dbg.LogError("def is NULL for denInfo");
                yield break;
            }

            DenDef denDef = (DenDef)purDef;
            path = "DenMaquettes/" + denDef.bundleID + "/Model/";
        }
        else if (petInfo != null)
        {
            PurchasableDef petPurDef = petInfo.def as PurchasableDef;
            if (petPurDef == null)
            {
                Dbg.LogError("def is NULL for avatarInfo");
                yield break;
            }

            AvatarDef avatarDef = (AvatarDef)petPurDef;
            // The prefab loaded from this path only supplies the name given to the clone and the
            // slot; the pet that is shown is created through AvatarManager further down.
            path = "Avatars/" + avatarDef.bundleID + "/Model_HQ";
        }

        // Catches infos of any other type, for which no path was set.
        if (avatarAccInfo == null && denAccInfo == null && denInfo == null && petInfo == null)
        {
            Dbg.LogError("*************** spawnAccessory Defs are NULL");
            yield break;
        }

        // Also catches an empty path returned by the avatar accessory lookup.
        if (path.Length == 0)
        {
            Dbg.LogError("*************** Path is NOT VALID");
            yield break;
        }

        GameObject storeModel = null;
        // Loads the prefab asset only; each branch below instantiates it, or for pets creates a
        // separate avatar.
        yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(path, (loadedAsset) =>
        {
            storeModel = loadedAsset;
        }));

        if (storeModel == null)
        {
            Dbg.Report("Store model is NULL for: " + path);
            yield break;
        }

        // Per-branch results: clone is the object shown, euler an extra rotation for wall items,
        // and storePivotPosition the pivot offset subtracted from the table offset later.
        GameObject clone = null;
        Vector3 euler = SharedUtils.Zero;
        bool isWallItem = false;

        Transform storePivot = null;
        Vector3 storePivotPosition = SharedUtils.Zero;

        if (inInfo.accessory == null)
        {
            Dbg.LogError("inInfo.accessory is NULL");
            yield break;
        }

        // Runs before any branch, so the accessory carries the store ID and purchase info even if
        // a later step stops the coroutine.
        StoreAccessory parentAccessory = inInfo.accessory.gameObject.GetComponent<StoreAccessory>();
        parentAccessory.External_SetupAccessory(inStoreID, inInfo.info); // setup the parent info

        // Instances are created 1000 units below the origin, out of view until they are reparented
        // to the accessory.
        Vector3 spawnPos = new Vector3(0f, -1000f, 0f);
        Quaternion spawnRot = SharedUtils.Identity;

        // Defaults when the chart supplies no table placement: no offset, no rotation, unit scale.
        // Den room items and pets keep these.
        Vector3 tablePosOffset = SharedUtils.Zero;
        Vector3 tableRotOffset = SharedUtils.Zero;
        float tableScale = 1f;

        // Den accessories are sized through a temporary DenItem: its box collider is copied to the
        // accessory, then the DenItem's colliders, touchable, interactive objects and attached
        // objects are removed from the display copy.
        if (denAccInfo != null)
        {
            DenAccessoryDef denAccDef = denAccInfo.def as DenAccessoryDef;
            if (denAccDef == null)
            {
                Dbg.LogError("???????????????????? Def is NULL for DenAccessoryDef");
                yield break;
            }

            tablePosOffset = denAccDef.tablePosition;
            tableRotOffset = denAccDef.tableRotation;
            tableScale = denAccDef.tableScale;

            isWallItem = (denAccDef.itemLocation == DenAccessoryDef.EItemLocation.WALL);

            clone = SharedUtils.Instance(storeModel, spawnPos, spawnRot) as GameObject;

            // Each branch except pets requires a child named storepivot; its local position is
            // later subtracted from the table offset.
            storePivot = clone.transform.FindChildByName("storepivot");
            if (storePivot == null)
            {
                Dbg.LogError("Missing storePivot: " + storeModel.name);
                yield break;
            }

            storePivotPosition = storePivot.transform.localPosition;

            DenItem denItem = null;
            denItem = clone.AddComponent<DenItem>();
            denItem.SetInfo(inInfo.info as DenAccessoryInfo, false, true);

            // Resumes once DenItem has assigned both components; there is no timeout.
            while (denItem.boxCollider == null || denItem.touchable == null)
            {
                yield return null;
            }

            Vector3 bc_size = SharedUtils.Zero;
            Vector3 bc_center = SharedUtils.Zero;
            BoxCollider bc = denItem.boxCollider;

            // Wall items get 90 degrees on X, which is added to the accessory rotation below.
            if (isWallItem)
            {
                euler.x += 90;
            }

            bc_center += bc.center;
            bc_size = bc.size;

            inInfo.accessory.boxCollider.center = bc_center;
            inInfo.accessory.boxCollider.size = bc_size;

            UnityEngine.Object.Destroy(denItem.boxCollider);
            UnityEngine.Object.Destroy(denItem.sphereCollider);
            UnityEngine.Object.Destroy(denItem.touchable);
            for (int ii = 0; ii < denItem._interactiveObjects.Count; ii++)
            {
                UnityEngine.Object.Destroy(denItem._interactiveObjects[ii]);
            }
            for (int ii = 0; ii < denItem._attachedObjects.Count; ii++)
            {
                UnityEngine.Object.Destroy(denItem._attachedObjects[ii]);
            }

            // Climbable accessories keep their mesh collider, rigidbody and DenItem; others lose
            // all three.
            if (!denAccDef.canClimb)
            {
                UnityEngine.Object.Destroy(denItem.meshCollider);
                UnityEngine.Object.Destroy(denItem.GetComponent<Rigidbody>());

                UnityEngine.Object.Destroy(denItem);
            }

            // need to set this here so when it's spawned in DenItem.cs, a mesh collider is not generated
            clone.transform.SetLayer(GetLayer.DenItemCollision(false));
        }
        else if (denInfo != null)
        {
            DenDef denDef = denInfo.def as DenDef;
            if (denDef == null)
            {
                Dbg.LogError("???????????????????? Def is NULL for DenRoomItemInfo");
                yield break;
            }

            clone = SharedUtils.Instance(storeModel, spawnPos, spawnRot) as GameObject;

            storePivot = clone.transform.FindChildByName("storepivot");
            if (storePivot == null)
            {
                Dbg.LogError("Missing storePivot: " + storeModel.name);
                yield break;
            }

            storePivotPosition = storePivot.transform.localPosition;

            // Renderers are gathered now, but colliders are added only after the end-of-frame
            // wait.
            List<Renderer> rends = SharedUtils.GetRenderers(clone.transform, true);

            yield return new WaitForEndOfFrame();

            // A BoxCollider added to a renderer's object sizes itself to that mesh. Each iteration
            // overwrites the accessory's collider, so with several renderers the last one in the
            // list sets the size and center.
            for (int ii = 0; ii < rends.Count; ii++)
            {
                BoxCollider bc = rends[ii].gameObject.AddComponent<BoxCollider>();

                Vector3 bc_size = SharedUtils.Zero;
                Vector3 bc_center = SharedUtils.Zero;

                bc_size = bc.size;
                bc_center += bc.center;

                inInfo.accessory.boxCollider.size = bc_size;
                inInfo.accessory.boxCollider.center = bc_center;

                GameObject.Destroy(bc);
            }
        }
        else if (avatarAccInfo != null)
        {
            AvatarAccessoryDef purAccDef = avatarAccInfo.def as AvatarAccessoryDef;
            if (purAccDef == null)
            {
                Dbg.LogError("???????????????????? Def is NULL for AvatarAccessoryDef");
                yield break;
            }

            tablePosOffset = purAccDef.tablePosition;
            tableRotOffset = purAccDef.tableRotation;
            tableScale = purAccDef.tableScale;

            clone = SharedUtils.Instance(storeModel, spawnPos, spawnRot) as GameObject;

            storePivot = clone.transform.FindChildByName("storepivot");
            if (storePivot == null)
            {
                Dbg.LogError("Missing storePivot: " + storeModel.name);
                yield break;
            }

            storePivotPosition = storePivot.transform.localPosition;

            // Same collider pass as for den room items, but the table placement values come from
            // the chart above.
            List<Renderer> rends = SharedUtils.GetRenderers(clone.transform, true);

            yield return new WaitForEndOfFrame();
            for (int ii = 0; ii < rends.Count; ii++)
            {
                BoxCollider bc = rends[ii].gameObject.AddComponent<BoxCollider>();

                Vector3 bc_size = SharedUtils.Zero;
                Vector3 bc_center = SharedUtils.Zero;

                bc_size = bc.size;
                bc_center += bc.center;

                inInfo.accessory.boxCollider.size = bc_size;
                inInfo.accessory.boxCollider.center = bc_center;

                GameObject.Destroy(bc);
            }
        }
        else if (petInfo != null)
        {
            AvatarDef purDef = petInfo.def as AvatarDef;
            if (purDef == null)
            {
                Dbg.LogError("???????????????????? Def is NULL for PetInfo");
                yield break;
            }

            Actor_Pet spawnedPet = null;
            // The pet is created as an avatar from the pet info rather than from the loaded
            // prefab; the callback result must be an Actor_Pet or the spawn stops.
            yield return GCR.instance.StartCoroutine(AvatarManager.CreateAvatarAndWait("27873", petInfo, spawnPos, spawnRot, (loadedPet) =>
            {
                spawnedPet = loadedPet as Actor_Pet;
            }));

            if (spawnedPet == null)
            {
                Dbg.LogError("spawnedPet is NULL");
                yield break;
            }

            clone = spawnedPet.gameObject;

            // Unlike the den room and avatar accessory branches, no end-of-frame wait precedes
            // this collider pass.
            List<Renderer> rends = SharedUtils.GetRenderers(clone.transform, true);

            for (int ii = 0; ii < rends.Count; ii++)
            {
                BoxCollider bc = rends[ii].gameObject.AddComponent<BoxCollider>();

                Vector3 bc_size = SharedUtils.Zero;
                Vector3 bc_center = SharedUtils.Zero;

                bc_size = bc.size;
                bc_center += bc.center;

                inInfo.accessory.boxCollider.size = bc_size;
                inInfo.accessory.boxCollider.center = bc_center;

                GameObject.Destroy(bc);
            }
        }
        else
        {
            Dbg.LogError("Info not set");
        }

        // A chart scale of 0 is treated as unset, since scaling by zero would make the model
        // invisible.
        if (tableScale == 0f)
        {
            tableScale = 1f;
        }

        clone.name = storeModel.name;
        inInfo.accessory.transform.gameObject.name = storeModel.name;

        // This def drives both the attachments and the coloring below.
        PurchasableDef purchaseableDef = inInfo.info.def as PurchasableDef;

        // Started without waiting, so attachments may appear after this coroutine has finished.
        GCR.instance.StartCoroutine(SpawnAttachments(clone, purchaseableDef));

        // set up the actual store accessory that controls position, rotation and scale based on the chart data, add it in
        inInfo.accessory.transform.localEulerAngles += tableRotOffset + euler;
        // Scale replaces the accessory's scale outright, whereas the rotation offsets above are
        // added to its existing angles.
        inInfo.accessory.transform.localScale = tableScale * SharedUtils.One;

        // Moves the accessory along its own right, up and forward axes by the table offset minus
        // the pivot. Example: a table offset of (0, 0.5, 0) and a pivot at (0, 0.2, 0) move it 0.3
        // along up.
        Vector3 newPos = inInfo.accessory.transform.localPosition;
        newPos += (inInfo.accessory.transform.right * (tablePosOffset.x - storePivotPosition.x));
        newPos += (inInfo.accessory.transform.up * (tablePosOffset.y - storePivotPosition.y));
        newPos += (inInfo.accessory.transform.forward * (tablePosOffset.z - storePivotPosition.z));
        inInfo.accessory.transform.localPosition = newPos;

        // Parented only after the accessory is placed, then reset to the local origin with zero
        // rotation and unit scale, so the accessory's transform alone decides placement.
        clone.transform.parent = inInfo.accessory.transform;
        clone.transform.localEulerAngles = SharedUtils.Zero;
        clone.transform.localScale = SharedUtils.One;
        clone.transform.localPosition = SharedUtils.Zero;

        clone.transform.SplitAllMaterials();

        // Added to the accessory holder, the clone's new parent; kinematic and without gravity, so
        // physics does not move it.
        Rigidbody rb = clone.transform.parent.gameObject.AddComponent<Rigidbody>();
        rb.isKinematic = true;
        rb.useGravity = false;

        // Only avatar and den accessories get a color applied, with index -1; the index passed
        // back out is discarded.
        if (denInfo == null && petInfo == null) // no den room item or pet, change the color
        {
            int testIndex;
            SharedUtils.ChangeColor(clone, purchaseableDef, -1, out testIndex, true);
        }

        // Applies the den item collision layer to the whole holder, not just the clone.
        if (denAccInfo != null)
        {
            SharedUtils.SetLayerRecursively(clone.transform.parent.gameObject, GetLayer.DenItemCollision(false));
        }
    }

    /// <summary>
    /// Adds extra parts to a spawned model. Avatar accessories with hasAttachment load one
    /// Attachment prefab and place it at the model root. Den accessories load a data asset listing
    /// prefabs and node names, and place each prefab under its named node, or under the root if the
    /// node is not found. Each instance is created 10000 units up, then reset to its parent's
    /// origin. Defs of other types add nothing.
    /// </summary>
    private IEnumerator SpawnAttachments(GameObject inGameObject, PurchasableDef inDef)
    {
        AvatarAccessoryDef avatarAccDef = inDef as AvatarAccessoryDef;
        DenAccessoryDef denAccDef = inDef as DenAccessoryDef;

        string path = string.Empty;
        Vector3 spawnLocation = new Vector3(0, 10000, 0);

        if (avatarAccDef != null)
        {
            if (!avatarAccDef.hasAttachment)
            {
                yield break;
            }

            path = inDef.fullBundleID + "/Model1/Attachment/";

            GameObject asset = null;
            yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(path, (loadedAsset) =>
            {
                asset = loadedAsset;
            }));

            if (asset == null)
            {
                yield break;
            }

            GameObject spawned = (SharedUtils.Instance(asset, spawnLocation, SharedUtils.Identity) as GameObject);
            spawned.transform.parent = inGameObject.transform;
            spawned.transform.localPosition = SharedUtils.Zero;
            spawned.transform.localRotation = SharedUtils.Identity;
        }
        else if (denAccDef != null)
        {
            DenAccessoryDataObject data = null;

            // The data asset is found by bundleID under DenAccessories, not by the full bundle ID
            // used for models.
            string dataPath = "DenAccessories/" + denAccDef.bundleID + "/Data";
            yield return StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<DenAccessoryDataObject>(dataPath, (loadedAsset) =>
            {
                data = loadedAsset;
            }));

            if (data == null)
            {
                Dbg.LogError("attachmentInfo NOT FOUND for " + denAccDef.defName);
                yield break;
            }

            if (data.attachmentInfo.Count == 0)
            {
                Dbg.Log("No attachmentInfo for " + denAccDef.defName);
                yield break;
            }

            for (int ii = 0; ii < data.attachmentInfo.Count; ii++)
            {
                Transform attachmentParent = inGameObject.transform.FindChildByName(data.attachmentInfo[ii].attachNodeName);

                if (attachmentParent == null)
                {
                    attachmentParent = inGameObject.transform;
                }

                // A failed instance ends the whole coroutine, so later entries in the list are not
                // spawned.
                GameObject asset = (GameObject)(SharedUtils.Instance(data.attachmentInfo[ii].objectReference, spawnLocation, SharedUtils.Identity));

                if (asset == null)
                {
                    yield break;
                }

                asset.transform.parent = attachmentParent;
                asset.transform.localPosition = SharedUtils.Zero;
                asset.transform.localRotation = SharedUtils.Identity;
            }

            Dbg.Log("Attachments spawned on " + denAccDef.defName);
            yield break;
        }
    }

    /// <summary>
    /// Turns on the status badge matching storeStatus; None and Normal turn none on. It then shows
    /// the statusNone object as a days-remaining tag when the item has usable dates whose end is
    /// still ahead, and finally colors the badges. Example: an OnSale item with a calendar ending
    /// in 3.2 days shows the sale badge plus the tag, whose text SetStoreDaysRemaining chooses.
    /// </summary>
    public static void SetStoreStatus(PurchasableDef inPurchasableDef, UI_Btn_Master.ObjectStoreStatus inStatusObjects)
    {
        SharedUtils.SetActiveUI(inStatusObjects.statusClearance, inPurchasableDef.storeStatus == PurchasableDefStatus.Clearance);
        SharedUtils.SetActiveUI(inStatusObjects.statusDev, inPurchasableDef.storeStatus == PurchasableDefStatus.Dev);
        SharedUtils.SetActiveUI(inStatusObjects.statusEndangered, inPurchasableDef.storeStatus == PurchasableDefStatus.Endangered);
        SharedUtils.SetActiveUI(inStatusObjects.statusNew, inPurchasableDef.storeStatus == PurchasableDefStatus.New);
        SharedUtils.SetActiveUI(inStatusObjects.statusOnSale, inPurchasableDef.storeStatus == PurchasableDefStatus.OnSale);
        // Reset first, so the tag only stays visible when the date check below passes.
        SharedUtils.SetActiveUI(inStatusObjects.statusNone, false);

        bool canNormalStatus = inPurchasableDef.storeStatus == PurchasableDefStatus.None || inPurchasableDef.storeStatus == PurchasableDefStatus.Normal;

        // Without usable dates these fall back to dateAdd and dateRemove, but the check below then
        // keeps the tag hidden.
        double daysRemainingTillStart = GetStoreDaysRemainingTillStart(inPurchasableDef);
        double daysRemainingTillEnd = GetStoreDaysRemainingTillEnd(inPurchasableDef);

        // show days remaining status only if we have valid start & end dates, and the end date hasnt past
        if (CanUseStoreDate(inPurchasableDef) && daysRemainingTillEnd > 0)
        {
            SharedUtils.SetActiveUI(inStatusObjects.statusNone, true);

            UILabel statusTextLabel = inStatusObjects.statusNone.GetComponentInChildren<UILabel>();
            UISprite statusBackgroudSprite = inStatusObjects.statusNone.GetComponentInChildren<UISprite>();

            if (statusTextLabel == null)
            {
                Dbg.LogWarning("Label not found!");
            }

            Dbg.LogWarning(inPurchasableDef.defName + " daysRemainingTillStart: " + daysRemainingTillStart + " daysRemainingTillEnd: " + daysRemainingTillEnd);

            SetStoreDaysRemaining(inPurchasableDef, statusTextLabel, statusBackgroudSprite);
        }

        SetStoreStatusColor(inPurchasableDef, inPurchasableDef.storeStatus, inStatusObjects);
    }

    /// <summary>
    /// Colors the sprite inside the badge that matches inStatus; Clearance also sets its label
    /// color. Statuses without a case, such as None and Normal, are left unchanged.
    /// </summary>
    public static void SetStoreStatusColor(PurchasableDef inPurchasableDef, PurchasableDefStatus inStatus, UI_Btn_Master.ObjectStoreStatus inStatusObjects)
    {
        switch (inStatus)
        {
            case PurchasableDefStatus.Clearance:
                {
                    UISprite status = inStatusObjects.statusClearance.GetComponentInChildren<UISprite>();

                    if (status)
                    {
                        status.color = SharedUtils.SetColor(126f, 255f, 239f);
                    }

                    UILabel txt = inStatusObjects.statusClearance.GetComponentInChildren<UILabel>();
                    txt.color = SharedUtils.SetColor(25f, 24f, 34f);
                }
                break;

            case PurchasableDefStatus.Dev:
                {
                    UISprite status = inStatusObjects.statusDev.GetComponentInChildren<UISprite>();

                    if (status)
                    {
                        status.color = SharedUtils.SetColor(167f, 0f, 255f);
                    }
                }
                break;

            case PurchasableDefStatus.Endangered:
                {
                    UISprite status = inStatusObjects.statusEndangered.GetComponentInChildren<UISprite>();

                    if (status)
                    {
                        status.color = SharedUtils.SetColor(9f, 255f, 0f);
                    }
                }
                break;

            case PurchasableDefStatus.New:
                {
                    UISprite status = inStatusObjects.statusNew.GetComponentInChildren<UISprite>();

                    if (status)
                    {
                        status.color = SharedUtils.SetColor(197f, 55f, 248f);
                    }
                }
                break;

            case PurchasableDefStatus.OnSale:
                {
                    UISprite status = inStatusObjects.statusOnSale.GetComponentInChildren<UISprite>();

                    if (status)
                    {
                        status.color = SharedUtils.SetColor(255f, 11f, 11f);
                    }
                }
                break;
        }
    }

    /// <summary>
    /// True when the def has a calendar reference or uses its own add/remove dates. A reference
    /// counts only if it is non-empty and is not "-1" or "Missing"; a null def gives false.
    /// </summary>
    public static bool CanUseStoreDate(PurchasableDef inPurchasableDef)
    {
        if (inPurchasableDef == null)
        {
            return false;
        }

        bool useCalRef = (inPurchasableDef.calendarRef != null && 
                          inPurchasableDef.calendarRef.Length > 0 && 
                          inPurchasableDef.calendarRef != "-1" && 
                          inPurchasableDef.calendarRef != "Missing");

        if (useCalRef || inPurchasableDef.useDateAddRemove)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Days from now until the calendar range starts, as a fraction: positive before the start,
    /// negative after. Example: a start 36 hours away returns 1.5.
    /// </summary>
    private static double GetStoreDaysRemainingTillStart(CalendarDef inCalendarDef)
    {
        DateTime storeActiveServerTime = SingletonManagerBase<StoreManager>.instance.currentTime;

        DateTime daysRemainingTillStartServerTime = inCalendarDef.rangeStart;

        double daysRemainingTillStart = (daysRemainingTillStartServerTime - storeActiveServerTime).TotalDays;

        return daysRemainingTillStart;
    }

    /// <summary>
    /// Same as the start version but measured against rangeEnd; zero or less means the range has
    /// ended.
    /// </summary>
    private static double GetStoreDaysRemainingTillEnd(CalendarDef inCalendarDef)
    {
        DateTime storeActiveServerTime = SingletonManagerBase<StoreManager>.instance.currentTime;

        DateTime daysRemainingTillEndServerTime = inCalendarDef.rangeEnd;

        double daysRemainingTillEnd = (daysRemainingTillEndServerTime - storeActiveServerTime).TotalDays;

        return daysRemainingTillEnd;
    }

    /// <summary>
    /// Uses the referenced calendar when the reference passes the same test as CanUseStoreDate;
    /// otherwise it falls back to dateAdd even when useDateAddRemove is off.
    /// </summary>
    public static double GetStoreDaysRemainingTillStart(PurchasableDef inPurchasableDef)
    {
        DateTime storeActiveServerTime = SingletonManagerBase<StoreManager>.instance.currentTime;

        if (inPurchasableDef.calendarRef != null &&
            inPurchasableDef.calendarRef.Length > 0 &&
            inPurchasableDef.calendarRef != "-1" &&
            inPurchasableDef.calendarRef != "Missing")
        {
            CalendarDef calDef = CalendarChartData.GetDefWithDefID(inPurchasableDef.calendarRef);

            return GetStoreDaysRemainingTillStart(calDef);
        }
        else
        {
            DateTime daysRemainingTillStartServerTime = inPurchasableDef.dateAdd;
            double daysRemainingTillStart = (daysRemainingTillStartServerTime - storeActiveServerTime).TotalDays;

            return daysRemainingTillStart;
        }
    }

    /// <summary>
    /// Mirrors the start version, falling back to dateRemove.
    /// </summary>
    public static double GetStoreDaysRemainingTillEnd(PurchasableDef inPurchasableDef)
    {
        DateTime storeActiveServerTime = SingletonManagerBase<StoreManager>.instance.currentTime;

        if (inPurchasableDef.calendarRef != null &&
            inPurchasableDef.calendarRef.Length > 0 &&
            inPurchasableDef.calendarRef != "-1" &&
            inPurchasableDef.calendarRef != "Missing")
        {
            CalendarDef calDef = CalendarChartData.GetDefWithDefID(inPurchasableDef.calendarRef);

            return GetStoreDaysRemainingTillEnd(calDef);
        }
        else
        {
            DateTime daysRemainingTillEndServerTime = inPurchasableDef.dateRemove;
            double daysRemainingTillEnd = (daysRemainingTillEndServerTime - storeActiveServerTime).TotalDays;

            return daysRemainingTillEnd;
        }
    }

    /// <summary>
    /// Fills a days-remaining tag. Both day counts are rounded with Convert.ToInt32, which rounds
    /// halves to the even integer, so 2.5 becomes 2. The first matching case wins: NEW while the
    /// start is at most seven days past or still ahead; LAST DAY when 0 or 1 days remain; a
    /// formatted count for 2 to 7 days; otherwise a hidden tag.
    /// </summary>
    public static void SetStoreDaysRemaining(PurchasableDef inPurchasableDef, UILabel inLabel, UISprite inSprite)
    {
        Color color = Color.black;
        Color spriteColor = Color.black;

        // Keeps the label's color but forces it opaque, because the hidden case below sets alpha
        // to 0.
        if (inLabel != null)
        {
            color = inLabel.color;
            color.a = 1f;
        }

        double daysRemainingTillStart = 0;
        double daysRemainingTillEnd = 0;

        CalendarDef calDef = null;
        if (!string.IsNullOrEmpty(inPurchasableDef.calendarRef) && 
            inPurchasableDef.calendarRef != "-1" && 
            inPurchasableDef.calendarRef != "Missing")
        {
            calDef = CalendarChartData.GetDefWithDefID(inPurchasableDef.calendarRef);
        }

        daysRemainingTillStart = GetStoreDaysRemainingTillStart(inPurchasableDef);
        daysRemainingTillEnd = GetStoreDaysRemainingTillEnd(inPurchasableDef);

        string _daysRemainingText = string.Empty;
        int dTillStart = Convert.ToInt32(daysRemainingTillStart);
        int dTillEnd = Convert.ToInt32(daysRemainingTillEnd);

        // Dates count only for a RANGE calendar, or for no calendar with add/remove dates; a
        // calendar of any other date type turns the tag off even if the def has its own dates.
        bool useCalDef = (calDef != null && calDef.date == CalendarDef.EDate.RANGE) || (calDef == null && inPurchasableDef.useDateAddRemove);

        // Example: a start 3.4 days ago rounds to -3, so the item shows NEW even if it ends
        // tomorrow. A start 10 days ago with an end 4.6 days ahead rounds the end to 5 and shows
        // the formatted count.
        bool isNew = useCalDef && dTillStart >= -7;
        bool display = useCalDef && dTillEnd >= 0 && dTillEnd <= 7;
        bool isLastDay = useCalDef && dTillEnd >= 0 && dTillEnd <= 1;

        if (isNew)
        {
            Dbg.Log(inPurchasableDef.defName + " NEW! ----------------- " + dTillEnd + " days remaining");

            string gloNew = "17599";
            _daysRemainingText = LocalizationChartData.GetString(gloNew);

            spriteColor = SharedUtils.SetColor(150f, 9f, 255f, 255f);
        }
        else if (isLastDay)
        {
            Dbg.Log(inPurchasableDef.defName + " LAST DAY! ----------------- " + dTillEnd + " days remaining");

            string gloDay = "25836";
            _daysRemainingText = LocalizationChartData.GetString(gloDay);

            spriteColor = SharedUtils.SetColor(0f, 86f, 255f, 255f);
        }
        else if (display)
        {
            Dbg.Log(inPurchasableDef.defName + " DAYS REMAINING! ----------------- " + dTillEnd + " days remaining");

            string gloDays = "25835";
            string d = LocalizationChartData.GetString(gloDays);
            // The localized format receives the rounded day count as its first argument.
            _daysRemainingText = string.Format(d, dTillEnd);

            spriteColor = SharedUtils.SetColor(255f, 132f, 0f, 255f);
        }
        else // don't display the days remaining in store
        {
            // The sprite and label are made fully transparent, but the label text is still
            // replaced.
            _daysRemainingText = LocalizationChartData.GetString("29015");
            spriteColor = SharedUtils.SetColor(0f, 0f, 0f, 0f);
            color.a = 0;
        }

        if (inSprite != null)
        {
            inSprite.color = spriteColor;
        }

        if (inLabel != null)
        {
            inLabel.color = color;
            inLabel.text = _daysRemainingText;
        }
    }

    /// <summary>
    /// Decides whether an item may be sold now. Dates come from the calendar when the reference is
    /// usable, else from dateAdd/dateRemove when enabled. With neither, the item is always
    /// available, and a null def never is. Otherwise it is available while the start is now or past
    /// and the end is still ahead. Example: a start 2 days ago and an end 0.25 days ahead give -2
    /// and 0.25, so true; an end exactly now gives 0 and false.
    /// </summary>
    public static bool AvailableInStore(PurchasableDef inPurchasableDef)
    {
        if (inPurchasableDef == null)
        {
            return false;
        }

        DateTime storeActiveServerTime = SingletonManagerBase<StoreManager>.instance.currentTime;

        DateTime daysRemainingTillStartServerTime;
        DateTime daysRemainingTillEndServerTime;

        double daysRemainingTillStart = 0;
        double daysRemainingTillEnd = 0;

        bool useCalRef = (inPurchasableDef.calendarRef != null && 
                          inPurchasableDef.calendarRef.Length > 0 && 
                          inPurchasableDef.calendarRef != "-1" && 
                          inPurchasableDef.calendarRef != "Missing");

        if (useCalRef)
        {
            // The reference must name an existing calendar def, because its range is read
            // directly.
            CalendarDef calDef = CalendarChartData.GetDefWithDefID(inPurchasableDef.calendarRef);

            daysRemainingTillStartServerTime = calDef.rangeStart;
            daysRemainingTillEndServerTime = calDef.rangeEnd;
        }
        else if (inPurchasableDef.useDateAddRemove)
        {
            daysRemainingTillStartServerTime = inPurchasableDef.dateAdd;
            daysRemainingTillEndServerTime = inPurchasableDef.dateRemove;
        }
        else
        {
            // no calendar ref and no date add/remove - always can access this item from the store
            return true;
        }

        daysRemainingTillStart = (daysRemainingTillStartServerTime - storeActiveServerTime).TotalDays;
        daysRemainingTillEnd = (daysRemainingTillEndServerTime - storeActiveServerTime).TotalDays;

        if (daysRemainingTillStart > 0)
        {
            Dbg.LogWarning(inPurchasableDef.defName + " NOT AVAILABLE YET! ----------------- " + daysRemainingTillStart + " days until Available");
            return false;
        }
        else if (daysRemainingTillEnd <= 0)
        {
            Dbg.LogWarning(inPurchasableDef.defName + " NO LONGER AVAILABLE! ----------------- " + daysRemainingTillEnd + " days have past since available");
            return false;
        }
        else
        {
            return true;
        }
    }

    /// <summary>
    /// Uses one sprite and label color pair when the user can afford the item and another when not,
    /// then plays tween group 8 on the given object.
    /// </summary>
    public static void UpdatePriceTagColor(PurchasableDef info, UISprite spritePriceTag, UILabel labelPriceTag, GameObject gameObjectTween)
    {
        bool canAfford = UserInfo.Me.CanAfford(info);

        if (canAfford)
        {
            spritePriceTag.color = SharedUtils.SetColor(159f, 255f, 103f);
            labelPriceTag.color = SharedUtils.SetColor(35f, 116f, 46f);
        }
        else
        {
            spritePriceTag.color = SharedUtils.SetColor(221f, 96f, 71f);
            labelPriceTag.color = SharedUtils.SetColor(116f, 44f, 29f);
        }

        UIUtils.PlayTweenGroup(gameObjectTween, 8, true, true);
    }

    /// <summary>
    /// Shortcut with no store ID and color index -1.
    /// </summary>
    public static void PurchaseItem(PurchasableDef inDef)
    {
        PurchaseItem(inDef, string.Empty);
    }

    /// <summary>
    /// Shortcut with color index -1.
    /// </summary>
    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID)
    {
        PurchaseItem(inDef, inStoreDefID, -1);
    }

    /// <summary>
    /// Gives the item when it is affordable. Otherwise it works out the shortfall in the item's
    /// currency and queues a popup saying how much more is needed. Guests short on sapphires are
    /// sent to the upsell window and return early, so inOnComplete does not run for them. In other
    /// cases it runs right after the item is given or the popup is queued, not when the popup
    /// closes.
    /// </summary>
    public static void PurchaseItem(PurchasableDef inDef, string inStoreDefID, int inColorIndex, Action inOnComplete = null)
    {
        bool afford = UserInfo.Me.CanAfford(inDef);
        bool guest = false;
     
        if (afford || guest)
        {
            SharedUtils.GiveItem(inDef, inStoreDefID, inColorIndex);
        }
        else if (!afford)
        {
            string loc_fmt = LocalizationChartData.GetString("17393");
            string loc_titl = LocalizationChartData.GetString("17397");

            // Stays at this value only for currencies without a case, which also leave the
            // currency word empty.
            int needed = 9999999;
            CurrencyType type = inDef.storeCurrencyType;

            string currencyString = string.Empty;

            switch (type)
            {
                case CurrencyType.Gems:
                    {
                        // Example: a cost of 50 with 45 gems gives 5, which picks the first string
                        // ID; a shortfall of 1 or less picks the second.
                        needed = inDef.storeCost - UserInfo.Me.Gems;

                        if (needed > 1)
                        {
                            currencyString = LocalizationChartData.GetString("20462");
                        }
                        else
                        {
                            currencyString = LocalizationChartData.GetString("20464");
                        }
                    }
                    break;
                case CurrencyType.Sapphires:
                    {
                        needed = inDef.storeCost - UserInfo.Me.Sapphires;

                        if (needed > 1)
                        {
                            currencyString = LocalizationChartData.GetString("20461");
                        }
                        else
                        {
                            currencyString = LocalizationChartData.GetString("20463");
                        }

                        // Checked after the strings are picked, but it returns before any popup is
                        // queued or the callback runs.
                        if (UserInfo.Me.IsGuest)
                        {
                            WindowManager.OpenWindow("UI_Window_Upsell", SharedUtils.OnSapphireUpsellWindowDownloaded);
                            return;
                        }
                    }
                    break;
                default:
                    Dbg.LogError("Currency " + type + " not setup for purchasing");
                    break;
            }

            string itemName = LocalizationChartData.GetString(inDef.localizedNameID);
            // Format arguments: the item name, the shortfall formatted by
            // SharedUtils.FormatNumber, then the currency word.
            string loc_body = string.Format(loc_fmt, itemName, SharedUtils.FormatNumber(needed), currencyString);

            // Any currency other than sapphires, including unhandled ones, gets the gems popup.
            if (inDef.storeCurrencyType != CurrencyType.Sapphires)
            {
                WindowManager.QueuePopupNeedGems(loc_body, LocalizationChartData.GetString("26500"));
            }
            else
            {
                WindowManager.QueuePopupNeedSapphires(loc_body, LocalizationChartData.GetString("19898"));
            }
        }
        else
        {
            string loc_titl = LocalizationChartData.GetString("17397");
            string loc_body = LocalizationChartData.GetString("17637");

            WindowManager.QueuePopupOK(loc_body, loc_titl);
        }

        if (inOnComplete != null)
        {
            inOnComplete();
        }
    }
}
