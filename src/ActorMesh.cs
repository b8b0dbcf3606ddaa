using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The visible actor: the model built from its AvatarDef under offsetBase, its colours, eye and
/// pattern textures and eyelashes, the accessories worn at each attach point and the animation it
/// plays. It keeps all of that as state, so readers can ask what is worn or playing.
/// </summary>
[ManagedBehaviourManager("AvatarManager")]
public class ActorMesh : ManagedBehaviour
{
	/// <summary>
	/// The animation state that holds idle, walk and run; every other animation is an action.
	/// </summary>
	public const string MovementAnim = "Movement";

	/// <summary>
	/// The node the model hangs from; the mover eases it to the ground under the actor.
	/// </summary>
	public Transform offsetBase;

	/// <summary>
	/// Seconds a one-shot animation plays before the actor goes back to Movement.
	/// </summary>
	public float oneShotLength = 2f;

	[NonSerialized] public string animatorBundleIDDefID;
	[NonSerialized] public string currentAnim;
	[NonSerialized] public bool finishedBuilding;
	[NonSerialized] public bool finishedBuildingAccessories;

	private Animator _animator;
	private GameObject _model;
	private Renderer[] _bodyRenderers = new Renderer[0];
	private readonly List<ActorMeshAttachedAccessory> _attachedAccessories = new List<ActorMeshAttachedAccessory>();
	private readonly ColorDef[] _bodyColors = new ColorDef[4];
	private string _eyeBundleID;
	private string _patternBundleID;
	private Texture2D _eyeTexture;
	private Texture2D _patternTexture;
	private bool _hasEyelashes;
	private Color _additiveLightColor = Color.black;
	private QualityLevel _shaderQuality = QualityLevel.Default;
	private float _animationSpeed = 1f;
	private bool _lowLOD;
	private float _dirt;
	private string _footFXName = string.Empty;
	private Coroutine _oneShotRoutine;

	public AvatarDef avatarDef { get; private set; }

	/// <summary>
	/// The accessory set of which every piece is worn, or null.
	/// </summary>
	public AvatarAccessorySetDef ActiveAccessorySetDef { get; private set; }

	/// <summary>
	/// The model's head node, turned by the mover as the actor walks; null before the model is built.
	/// </summary>
	public Transform HeadNode { get; private set; }

	public bool IsMovementState
	{
		get { return currentAnim == MovementAnim; }
	}

	public override void MAwake()
	{
		if (offsetBase == null)
		{
			offsetBase = new GameObject("OffsetBase").transform;
			offsetBase.SetParent(transform, false);
		}
		_animator = GetComponent<Animator>() ?? gameObject.AddComponent<Animator>();
	}

	public bool IsLocal()
	{
		return Avatar_Local.instance != null && Avatar_Local.instance.Mesh == this;
	}

	#region Build

	public void SetAvatarDef(string inDefID)
	{
		avatarDef = ChartDataObject<AvatarDef, AvatarChartData>.GetDefWithDefID(inDefID);
	}

	/// <summary>
	/// Removes the model and every accessory; the actor counts as unbuilt until BuildActor ends.
	/// </summary>
	public void ClearAll()
	{
		ClearAccessories(ActorMeshAccessoryAttachPoint.All);
		if (_model != null)
		{
			Destroy(_model);
		}
		_model = null;
		_bodyRenderers = new Renderer[0];
		HeadNode = null;
		finishedBuilding = false;
	}

	/// <summary>
	/// Loads the model of avatarDef, hangs it under offsetBase at the def's scale and dresses it
	/// with the colours, eyelashes and textures set. The local player's model bundle stays loaded.
	/// </summary>
	public IEnumerator BuildActor(bool inIsLocal, QualityLevel inTextureQuality, QualityLevel inShaderQuality)
	{
		finishedBuilding = false;
		GameObject prefab = null;
		string path = ChartDataObject<AvatarDef, AvatarChartData>.instance.BundleRoot + avatarDef.bundleID + "/Model";
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(path, delegate(GameObject inLoaded)
		{
			prefab = inLoaded;
		}, null, inTextureQuality, inIsLocal));

		// The actor may have been destroyed while its model loaded.
		if (this == null)
		{
			yield break;
		}

		if (prefab == null)
		{
			Dbg.LogError("ActorMesh: no model for " + avatarDef.defName + " at " + path);
		}
		else
		{
			_model = (GameObject)Instantiate(prefab);
			_model.name = avatarDef.defName;
			_model.transform.SetParent(offsetBase, false);
			_model.transform.localPosition = Vector3.zero;
			_model.transform.localRotation = Quaternion.identity;
			_model.transform.localScale = Vector3.one * (avatarDef.scale > 0f ? avatarDef.scale : 1f);
			_bodyRenderers = _model.GetComponentsInChildren<Renderer>(true);
			HeadNode = FindNode(_model.transform, "head");
		}

		UpdateBodyColors();
		ApplyEyeLash();
		SetQuality(inShaderQuality, true, false, false);
		yield return GCR.instance.StartCoroutine(LoadAndApplyEyeTexture());
		yield return GCR.instance.StartCoroutine(LoadAndApplyBodyPatternTexture(inTextureQuality));
		if (this == null)
		{
			yield break;
		}

		PlayAnim(MovementAnim, false, true);
		finishedBuilding = true;
	}

	/// <summary>
	/// Records the shader quality on the materials of the chosen parts (_Quality).
	/// </summary>
	public void SetQuality(QualityLevel inQuality, bool inBody, bool inAccessories, bool inSetAttachments)
	{
		_shaderQuality = inQuality;
		if (inBody)
		{
			SetMaterialFloat(_bodyRenderers, "_Quality", (float)_shaderQuality);
		}
		foreach (ActorMeshAttachedAccessory accessory in _attachedAccessories)
		{
			if (inAccessories)
			{
				SetMaterialFloat(accessory.GetComponentsInChildren<Renderer>(true), "_Quality", (float)_shaderQuality);
			}
			if (inSetAttachments && accessory.setAttachment != null)
			{
				SetMaterialFloat(accessory.setAttachment.GetComponentsInChildren<Renderer>(true), "_Quality", (float)_shaderQuality);
			}
		}
	}

	/// <summary>
	/// Far away actors stop animating.
	/// </summary>
	public void SetLowLOD(bool inLow)
	{
		_lowLOD = inLow;
		_animator.enabled = !_lowLOD;
	}

	#endregion

	#region Look

	/// <summary>
	/// Slots 0 and 1 are the body colours, 2 the pattern colour and 3 the eye colour.
	/// </summary>
	public void SetBodyColor(int inIndex, ColorDef inColor)
	{
		_bodyColors[inIndex] = inColor;
		UpdateBodyColors();
	}

	/// <summary>
	/// Tints the body materials with the four colour slots (_BodyColor0 to _BodyColor3).
	/// </summary>
	public void UpdateBodyColors()
	{
		for (int i = 0; i < _bodyColors.Length; i++)
		{
			if (_bodyColors[i] == null)
			{
				continue;
			}
			foreach (Renderer renderer in _bodyRenderers)
			{
				renderer.material.SetColor("_BodyColor" + i, _bodyColors[i].primaryColor);
			}
		}
	}

	public void SetEyeTexture(string inBundleID)
	{
		_eyeBundleID = inBundleID;
	}

	public void SetBodyPatternTexture(string inBundleID)
	{
		_patternBundleID = inBundleID;
	}

	public void SetEyeLash(bool inHasEyelashes)
	{
		_hasEyelashes = inHasEyelashes;
		ApplyEyeLash();
	}

	public IEnumerator LoadAndApplyEyeTexture()
	{
		if (string.IsNullOrEmpty(_eyeBundleID))
		{
			yield break;
		}
		string path = ChartDataObject<AvatarEyeDef, AvatarEyeChartData>.instance.BundleRoot + _eyeBundleID;
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture2D>(path, delegate(Texture2D inLoaded)
		{
			_eyeTexture = inLoaded;
		}));
		if (this != null)
		{
			SetMaterialTexture("_EyeTex", _eyeTexture);
		}
	}

	public IEnumerator LoadAndApplyBodyPatternTexture(QualityLevel inQuality)
	{
		if (string.IsNullOrEmpty(_patternBundleID))
		{
			yield break;
		}
		string path = ChartDataObject<AvatarPatternDef, AvatarPatternChartData>.instance.BundleRoot + _patternBundleID;
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<Texture2D>(path, delegate(Texture2D inLoaded)
		{
			_patternTexture = inLoaded;
		}, null, inQuality));
		if (this != null)
		{
			SetMaterialTexture("_PatternTex", _patternTexture);
		}
	}

	/// <summary>
	/// The light added on top of the body colours (_AddColor), as the switch effect flashes it.
	/// </summary>
	public void SetAdditiveLightColor(Color inColor)
	{
		_additiveLightColor = inColor;
		foreach (Renderer renderer in _bodyRenderers)
		{
			renderer.material.SetColor("_AddColor", _additiveLightColor);
		}
	}

	/// <summary>
	/// Walking through mud dirties the actor and walking through water washes it; the amount
	/// (0 to 1) goes to the body materials (_Dirt).
	/// </summary>
	public void UpdateLightingAndDirtColors(string inGroundCollisionName, bool inMoved)
	{
		if (!inMoved)
		{
			return;
		}
		float dirt = _dirt;
		if (inGroundCollisionName == "collision_mud")
		{
			dirt = Mathf.Clamp01(_dirt + Time.deltaTime * 0.25f);
		}
		else if (inGroundCollisionName == "collision_water")
		{
			dirt = Mathf.Clamp01(_dirt - Time.deltaTime * 0.5f);
		}
		if (dirt != _dirt)
		{
			_dirt = dirt;
			SetMaterialFloat(_bodyRenderers, "_Dirt", _dirt);
		}
	}

	#endregion

	#region Feet

	/// <summary>
	/// Names the ground the feet kick up effects on; empty for none.
	/// </summary>
	public void EnableFootFXForCollisionName(string inCollisionName)
	{
		_footFXName = inCollisionName;
	}

	/// <summary>
	/// Of the effects under the model's "footfx" node, shows the one named after the current
	/// ground and hides the others.
	/// </summary>
	public void UpdateFootStates()
	{
		Transform footFX = _model != null ? FindNode(_model.transform, "footfx") : null;
		if (footFX == null)
		{
			return;
		}
		for (int i = 0; i < footFX.childCount; i++)
		{
			GameObject fx = footFX.GetChild(i).gameObject;
			bool active = _footFXName.Length > 0 && string.Equals(fx.name, _footFXName, StringComparison.OrdinalIgnoreCase);
			if (fx.activeSelf != active)
			{
				fx.SetActive(active);
			}
		}
	}

	#endregion

	#region Animation

	/// <summary>
	/// Plays inAnimationName. The same animation is not restarted unless inAllowRepeat; a one-shot
	/// animation goes back to Movement after oneShotLength seconds.
	/// </summary>
	public void PlayAnim(string inAnimationName, bool inOneShot = false, bool inAllowRepeat = false)
	{
		if (!inAllowRepeat && inAnimationName == currentAnim)
		{
			return;
		}
		if (_oneShotRoutine != null)
		{
			StopCoroutine(_oneShotRoutine);
			_oneShotRoutine = null;
		}
		currentAnim = inAnimationName;
		_animator.Play(inAnimationName);
		if (inOneShot && gameObject.activeInHierarchy)
		{
			_oneShotRoutine = StartCoroutine(ReturnToMovementAfterOneShot());
		}
	}

	/// <summary>
	/// Stops the action playing and goes back to Movement.
	/// </summary>
	public void StopAnim()
	{
		PlayAnim(MovementAnim, false, false);
	}

	private IEnumerator ReturnToMovementAfterOneShot()
	{
		yield return new WaitForSeconds(oneShotLength);
		_oneShotRoutine = null;
		StopAnim();
	}

	public void SetAnimationFloat(string inName, float inValue)
	{
		_animator.SetFloat(inName, inValue);
	}

	public void SetAnimationSpeed(float inSpeed)
	{
		_animationSpeed = inSpeed;
	}

	#endregion

	#region Accessories

	/// <summary>
	/// Loads the accessory's model and hangs it on its attach point, taking off what was worn
	/// there; the callback gets the attached accessory, or null when inInfo holds no accessory
	/// def. With inUpdateForCurrentMesh the worn set is worked out again afterwards.
	/// </summary>
	public IEnumerator AttachAccessoryWithInfo(AvatarAccessoryInfo inInfo, Action<ActorMeshAttachedAccessory> inCallback, bool inUpdateForCurrentMesh)
	{
		AvatarAccessoryDef def = inInfo.def as AvatarAccessoryDef;
		if (def == null)
		{
			Dbg.LogError("ActorMesh: accessory info without an accessory def");
			if (inCallback != null)
			{
				inCallback(null);
			}
			yield break;
		}

		GameObject prefab = null;
		string path = string.Empty;
		yield return GCR.instance.StartCoroutine(SharedUtils.GetAvatarAccessoryModelPath(def.defID, inPath => path = inPath));
		yield return GCR.instance.StartCoroutine(SingletonManagerBase<BundleManager>.instance.LoadBundledAssetAtPath<GameObject>(path, delegate(GameObject inLoaded)
		{
			prefab = inLoaded;
		}));
		if (this == null)
		{
			yield break;
		}

		// One accessory per attach point: whatever is worn there comes off.
		ClearAccessories(def.attachPoint);

		GameObject model = prefab != null ? (GameObject)Instantiate(prefab) : new GameObject();
		model.name = def.defName;
		model.transform.SetParent(GetAttachNode(def.attachPoint), false);
		model.transform.localPosition = Vector3.zero;
		model.transform.localRotation = Quaternion.identity;
		model.transform.localScale = Vector3.one;

		ActorMeshAttachedAccessory attached = model.AddComponent<ActorMeshAttachedAccessory>();
		attached.info = inInfo;
		attached.def = def;
		attached.attachPoint = def.attachPoint;
		Transform setAttachment = FindNode(model.transform, "setattachment");
		attached.setAttachment = setAttachment != null ? setAttachment.gameObject : null;
		attached.ApplyColors();
		_attachedAccessories.Add(attached);

		if (inUpdateForCurrentMesh)
		{
			UpdateAttachedAccessoriesForCurrentMesh();
		}
		if (inCallback != null)
		{
			inCallback(attached);
		}
	}

	/// <summary>
	/// Takes off every accessory worn at inAttachPoint (every one for All).
	/// </summary>
	public void ClearAccessories(ActorMeshAccessoryAttachPoint inAttachPoint)
	{
		for (int i = _attachedAccessories.Count - 1; i >= 0; i--)
		{
			if (inAttachPoint == ActorMeshAccessoryAttachPoint.All || _attachedAccessories[i].attachPoint == inAttachPoint)
			{
				RemoveAt(i);
			}
		}
		RefreshActiveAccessorySet();
	}

	public void RemoveAttachedAccessory(ActorMeshAttachedAccessory inAccessory)
	{
		int index = _attachedAccessories.IndexOf(inAccessory);
		if (index >= 0)
		{
			RemoveAt(index);
			RefreshActiveAccessorySet();
		}
	}

	/// <summary>
	/// Shows only the accessories that fit this actor's def (an accessory made for one avatar is
	/// hidden on the others), works out which set is complete and shows its set attachments.
	/// </summary>
	public void UpdateAttachedAccessoriesForCurrentMesh()
	{
		foreach (ActorMeshAttachedAccessory accessory in _attachedAccessories)
		{
			string belongsTo = accessory.def.belongsToAvatar;
			bool fits = string.IsNullOrEmpty(belongsTo) || belongsTo == "-1" || (avatarDef != null && belongsTo == avatarDef.defID);
			accessory.gameObject.SetActive(fits);
		}
		RefreshActiveAccessorySet();
		SetAllSetAttachmentsActive(ActiveAccessorySetDef != null);
	}

	public void SetAllSetAttachmentsActive(bool inActive)
	{
		foreach (ActorMeshAttachedAccessory accessory in _attachedAccessories)
		{
			if (accessory.setAttachment != null && accessory.setAttachment.activeSelf != inActive)
			{
				accessory.setAttachment.SetActive(inActive);
			}
		}
	}

	public ActorMeshAttachedAccessory GetAttachedAccessoryOnAttachPoint(ActorMeshAccessoryAttachPoint inAttachPoint)
	{
		return _attachedAccessories.Find(a => a.attachPoint == inAttachPoint);
	}

	public ActorMeshAttachedAccessory GetAttachedAccessoryWithInvId(int inInvId)
	{
		return _attachedAccessories.Find(a => a.info.invId == inInvId);
	}

	public ActorMeshAttachedAccessory GetAttachedAccessoryWithInfo(AvatarAccessoryInfo inInfo)
	{
		return _attachedAccessories.Find(a => ReferenceEquals(a.info, inInfo));
	}

	public List<AvatarAccessoryInfo> GetAllAttachedAccessoryInfos()
	{
		return _attachedAccessories.ConvertAll(a => a.info);
	}

	private void RemoveAt(int inIndex)
	{
		ActorMeshAttachedAccessory accessory = _attachedAccessories[inIndex];
		_attachedAccessories.RemoveAt(inIndex);
		if (accessory != null)
		{
			Destroy(accessory.gameObject);
		}
	}

	/// <summary>
	/// The active set is the one whose every accessory is worn and shown.
	/// </summary>
	private void RefreshActiveAccessorySet()
	{
		ActiveAccessorySetDef = null;
		foreach (ActorMeshAttachedAccessory accessory in _attachedAccessories)
		{
			AvatarAccessorySetDef setDef = accessory.def.belongsToSet == "-1" ? null : ChartDataObject<AvatarAccessorySetDef, AvatarAccessorySetChartData>.GetDefWithDefID(accessory.def.belongsToSet, true);
			if (setDef == null || setDef.accessoryIDs == null || setDef.accessoryIDs.Count == 0)
			{
				continue;
			}
			bool complete = setDef.accessoryIDs.TrueForAll(id => _attachedAccessories.Exists(a => a.def.defID == id && a.gameObject.activeSelf));
			if (complete)
			{
				ActiveAccessorySetDef = setDef;
				return;
			}
		}
	}

	private Transform GetAttachNode(ActorMeshAccessoryAttachPoint inAttachPoint)
	{
		Transform node = _model != null ? FindNode(_model.transform, inAttachPoint.ToString()) : null;
		return node != null ? node : offsetBase;
	}

	#endregion

	#region Helpers

	private void ApplyEyeLash()
	{
		Transform eyelashes = _model != null ? FindNode(_model.transform, "eyelashes") : null;
		if (eyelashes != null)
		{
			eyelashes.gameObject.SetActive(_hasEyelashes);
		}
	}

	private void SetMaterialTexture(string inName, Texture inTexture)
	{
		if (inTexture == null)
		{
			return;
		}
		foreach (Renderer renderer in _bodyRenderers)
		{
			renderer.material.SetTexture(inName, inTexture);
		}
	}

	private static void SetMaterialFloat(Renderer[] inRenderers, string inName, float inValue)
	{
		foreach (Renderer renderer in inRenderers)
		{
			renderer.material.SetFloat(inName, inValue);
		}
	}

	/// <summary>
	/// The first node under inRoot (itself included) named inName, in any case.
	/// </summary>
	private static Transform FindNode(Transform inRoot, string inName)
	{
		if (string.Equals(inRoot.name, inName, StringComparison.OrdinalIgnoreCase))
		{
			return inRoot;
		}
		for (int i = 0; i < inRoot.childCount; i++)
		{
			Transform found = FindNode(inRoot.GetChild(i), inName);
			if (found != null)
			{
				return found;
			}
		}
		return null;
	}

	#endregion
}
