/*
 * Wraps one instantiated Unity object for an IAssetTokenHandler, recording its instance number,
 * the asset, the GameObject that hosts it, that GameObject's Transform, and the
 * IAssetTokenMessages found under the GameObject. For a GameObject the asset and host are the same
 * object; for a Component the asset is the component and the host is its GameObject. Take and
 * return notifications are forwarded to every message target, and Destroy removes the object and
 * clears the references.
 */
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

public class AssetToken {
	/// <summary>
	/// Use this to get a string of the stack trace from when Take was called on this token from a pool.
	/// Don't forget to set AssetPool.debugLostAssets to true.
	/// </summary>
	public string debugTakenStackTrace = "No stack trace information available, ensure you set AssetPool.debugLostAssets true.";

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IAssetTokenHandler _sourcePool;
	public IAssetTokenHandler sourcePool {
		get {
			return this._sourcePool;
		}
	}
	
	private void _Init(IAssetTokenHandler pool)
	{
		this._sourcePool = pool;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _instance;
	public int instance {
		get {
			return this._instance;
		}
	}
	
	private void _Init(int instance)
	{
		this._instance = instance;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _name;
	public string name {
		get {
			return this._name;
		}		
	}
	
	private void _Init(string name)
	{
		this._name = name;
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private string _previousName;
	public string previousName {
		get {
			return this._previousName;
		}		
	}

	private void _SetPreviousName(string value) {
		this._previousName = value;
	}

	private UnityEngine.Object _asset;
	public UnityEngine.Object asset {
		get {
			return this._asset;
		}		
	}
	
	private void _Init(UnityEngine.Object value)
	{
		// Names change only when the asset changes; the old name moves to previousName, and a null
		// asset is named "<unknown>".
		if(this._asset != value) {
			this._asset = value;
			this._SetPreviousName(this.name);
			if (value != null) {
				this._Init(value.name);
			} else {
				this._Init ("<unknown>");
			}
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private GameObject _assetGameObject;
	public GameObject assetGameObject {
		get {
			return this._assetGameObject;
		}
	}
	
	private void _Init(GameObject value)
	{
		this._assetGameObject = value;
	}


	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Transform _assetTransform;
	public Transform assetTransform {
		get {
			return this._assetTransform;
		}
	}
	
	private void _Init(Transform value)
	{
		this._assetTransform = value;
	}

	private static UnityEngine.Object _Instantiate(UnityEngine.Object asset)
	{
		return UnityEngine.Object.Instantiate(asset);
	}

	public static AssetToken InstantiateFromReference(IAssetTokenHandler pool, UnityEngine.Object go, int instance = -1)
	{
		UnityEngine.Object objInstance;
		System.Type type = go.GetType();
		if (type == typeof(GameObject))
		{
			// A component reference is cloned by cloning its GameObject and then finding a
			// component of the same type on the clone.
			objInstance = (GameObject)_Instantiate(go);
		}
		else if (typeof(UnityEngine.Component).IsAssignableFrom(type))
		{
			UnityEngine.Component goAsComponent = (UnityEngine.Component)go;
			GameObject instantiatedGameObject = (GameObject)_Instantiate(goAsComponent.gameObject);
			objInstance = instantiatedGameObject.GetComponent(type);
		}
		else {
			objInstance = UnityEngine.Object.Instantiate(go);
		}

		if (instance != -1)
		{
			// Example: instance 12 of an asset named Tree gives Tree_00012.
			objInstance.name = go.name + "_" + instance.ToString ("00000");
		}
		else
		{
			// Assigns a unique name to this instance
			objInstance.name = go.name + "_" + gObjectNameCounter.ToString("00000");
			gObjectNameCounter++;
		}
		return new AssetToken(pool, objInstance, instance);
	}


	static int gObjectNameCounter = 0;

	/// <summary>
	/// Must run after the GameObject is set, since both the Transform and the message targets come
	/// from it; with no GameObject the target list is empty, so notification loops run zero times.
	/// </summary>
	private void _Init() {
		if(this.assetGameObject) {
			this._Init(this.assetGameObject.transform);
			this.messageTargets = GameObject_GetInterfacesInChildren.GetInterfaces<IAssetTokenMessages>(this.assetGameObject);
		}
		else {
			this.messageTargets = new List<IAssetTokenMessages>();
		}
	}

	public List<IAssetTokenMessages> messageTargets;

	public AssetToken(IAssetTokenHandler pool, UnityEngine.Object sourceAsset, int instance = -1)
	{
		if (sourceAsset == null) {
			throw new System.Exception("AssetToken: passed in a null asset, impossible to wrap that.");
		}

		this._Init(pool);
		this._Init (instance);
		System.Type type = sourceAsset.GetType();
		if (type == typeof(GameObject))
		{
			this._Init((GameObject)sourceAsset);
			// A plain GameObject is both the host and the asset.
			this._Init(sourceAsset);
		}
		else if (typeof(UnityEngine.Component).IsAssignableFrom(type))
		{
			UnityEngine.Component sourceAssetAsComponent = (UnityEngine.Component)sourceAsset; 
			this._Init(sourceAssetAsComponent.gameObject);
			this._Init((UnityEngine.Object)sourceAssetAsComponent);
		}
		else {
			this._Init(sourceAsset);
		}
		
		this._Init();
	}
	
	public AssetToken(IAssetTokenHandler pool, int instance, UnityEngine.Object sourceAsset, GameObject gameObject)
	{
		this._Init(pool);
		this._Init(sourceAsset);
		this._Init(instance);
		this._Init(gameObject);
		// This constructor does not check sourceAsset for null; the Transform is taken from the
		// given GameObject here.
		this._Init();
	}

	public T GetCachedComponent<T>() where T : UnityEngine.Component
	{
		if(this.assetGameObject != null) {
			// The component is looked up again on each call; null is returned when there is no
			// GameObject.
			return this.assetGameObject.GetComponent<T>();
		}
		return null;
	}

	public T GetAsset<T>() {
		// Casting through object lets any T compile; a mismatched T throws InvalidCastException at
		// run time.
		return (T)(System.Object)this.asset;
	}
	
	public void OnTakenFromPool() {
		for(int i = 0; i < messageTargets.Count; i++) {
			messageTargets[i].OnTakenFromPool();
		}
	}
	
	public void OnReturnToPool() {
		for(int i = 0; i < messageTargets.Count; i++) {
			messageTargets[i].OnReturnToPool();
		}
	}
	
	public void Return() {
		// The token goes back to whichever handler created it.
		this.sourcePool.Return(this);
	}
	
	public void Destroy() {
		UnityEngine.Object instanceObject;
		// Destroying the host GameObject takes its components with it; only a non-GameObject asset
		// is destroyed directly.
		if (this.assetGameObject != null) {
			instanceObject = this.assetGameObject;
		} else {
			instanceObject = this.asset;
		}
		UnityEngine.Object.Destroy(instanceObject);
		_Init ((GameObject)null);
		// Afterwards asset reads null and name becomes "<unknown>", so a pool still listing this
		// token counts it as lost.
		_Init((UnityEngine.Object)null);
		_Init((Transform)null);
	}
}
