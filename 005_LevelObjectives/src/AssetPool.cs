/*
 * Keeps a pool of pre-created instances made by an IAssetFactory, each wrapped in an AssetToken;
 * idle tokens wait in a free queue, Take hands them out and Return accepts them back. The list of
 * all tokens and the list of their creation times stay index-aligned, and the free queue holds
 * only tokens from that list. UpdateInstanceCount moves the pool one instance at a time toward
 * targetInstanceCount and spreads the work over frames through a YieldTimer, while
 * UpdateInstanceCountImmediately drives the same loop within one call. Idle instances are inactive
 * and parented under parentTransform; taken ones are unparented.
 */
using System;
using System.Collections;
using System.Text;
using System.Diagnostics;
using System.Collections.Generic;
using UnityEngine;

public class AssetPool : IAssetTokenHandler
{
	/// <summary>
	/// When true, Take stores the caller's stack trace on each token, and both Take and Return scan
	/// the pool for lost assets first.
	/// </summary>
	public bool debugLostAssets;
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private Transform _parentTransform;
	public Transform parentTransform {
		get {
			return this._parentTransform;
		}
	}

	private void _SetParentTransform(Transform value)
	{
		this._parentTransform = value;
	}
	
	// Should be good to avoid most hitches on mobile when creating assets.
	private float _frameMaxCreateTime = 0.001f;

	/// <summary>
	/// Idle tokens, handed out in first-in, first-out order.
	/// </summary>
	private Queue<AssetToken> _free;
	/// <summary>
	/// Every token the pool owns, idle or lent; a token's position here matches its entry in
	/// _assetInstantalationTime.
	/// </summary>
	private List<AssetToken> _asset;
	private string _lastKnownName;

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _targetInstanceCount;
	public int targetInstanceCount {
		get { 
			return this._targetInstanceCount;
		}
		set {
			this._targetInstanceCount = value;
		}
	}
	public int actualInstances {
		get {
			return this._asset.Count;
		}
	}
	
	public int freeInstances {
		get {
			return this._free.Count;
		}
	}

	/// <summary>
	/// Negative when the pool holds more instances than the target, for example 5 actual against a
	/// target of 3 gives -2.
	/// </summary>
	public int instancesToBuild {
		get {
			return this.targetInstanceCount - this.actualInstances;
		}
	}
	
	public int usedInstances {
		get {
			return this._asset.Count - this._free.Count;
		}
	}
	
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private int _highWatermark = 0;
	
	// Max number of instances in use at any given time
	public int highWatermark {
		get {
			return this._highWatermark;
		}
	}

	private void _SetHighWatermark(int value)
	{
		this._highWatermark = value;
	}
		
	/// <summary>
	/// Seconds each instance took to create, kept at the same index as its token in _asset.
	/// </summary>
	private List<float> _assetInstantalationTime;
	private float _totalInstantionTime = 0.0f;
	
	public float averageCreateTime {
		get {
			// Only live instances count, because removing an instance also subtracts its time from
			// the total.
			return this._totalInstantionTime / this._assetInstantalationTime.Count;
		}
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private bool _autoGrowMode = false;
	public bool autoGrowMode {
		get {
			return this._autoGrowMode;
		}
	}

	private void _SetAutoGrowModeAllowed(bool value)
	{
		this._autoGrowMode = value;
	}

	/// <summary>
	/// The index follows the order of _asset, not the token's instance number.
	/// </summary>
	public float GetAssetLoadTime(int index)
	{
		return this._assetInstantalationTime[index];
	}

	public void ResetHighWatermark()
	{
		this._SetHighWatermark(0);
	}

	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private IAssetFactory _assetFactory;
	public IAssetFactory assetFactory {
		get {
			return this._assetFactory;
		}
	}
	
	private void _SetAssetFactory(IAssetFactory value)
	{
		this._assetFactory = value;
	}
	
	public AssetPool(UnityEngine.Object asset, int minInstanceCount, Transform parent = null, bool autoGrowMode = false)
	{
		// The pool takes its name from the source asset; the other constructor takes it as an
		// argument.
		this._Init(new DefaultAssetFactory(asset), asset.name, minInstanceCount, parent, autoGrowMode);
	}
	
	public AssetPool(IAssetFactory factory, string name, int minInstanceCount, Transform parent = null, bool autoGrowMode = false)
	{
		this._Init(factory, name, minInstanceCount, parent, autoGrowMode);
	}
	
	private void _Init(IAssetFactory factory, string name, int minInstanceCount, Transform parent, bool autoGrowMode)
	{
		this._SetAssetFactory(factory);
		this._lastKnownName = name;
		this._SetParentTransform(parent);
		this.targetInstanceCount = minInstanceCount;
		
		// The target count sets the starting capacity of all three collections; no instances are
		// created until UpdateInstanceCount runs.
		this._free = new Queue<AssetToken>(this.targetInstanceCount);
		this._asset = new List<AssetToken>(this.targetInstanceCount);
		this._assetInstantalationTime = new List<float>(this.targetInstanceCount);

		this._SetAutoGrowModeAllowed(autoGrowMode);
	}

	public int UpdateInstanceStepsRemaining {
		get {
			// Counts steps in either direction, so both growing from 2 to 5 and shrinking from 5
			// to 2 give 3.
			return Mathf.Abs(this.targetInstanceCount - this.actualInstances);
		}
	}

	public void UpdateInstanceCountImmediately()
	{
		// NeverYield makes the whole resize run inside this call, on the current frame; a shrink
		// blocked by lent instances stops early.
		IEnumerator iterator = this.UpdateInstanceCount(YieldTimer.NeverYield, null);
		while (iterator.MoveNext())
		{
			// A shrink that needs an idle instance when none is free would otherwise keep yielding
			// null and logging inside UpdateInstanceCount, so this loop would never end.
			if (this._free.Count == 0 && this._asset.Count > this.targetInstanceCount) {
				break;
			}
		}
	}
	
	private void _InnerDecreaseInstances()
	{
		// Take the next available from the free queue.
		AssetToken token = this._free.Dequeue();
		
		// Linear search by reference; the index is then used to drop the token and its time from
		// the parallel lists together.
		int index = this._asset.IndexOf(token);
		this._totalInstantionTime -= this._assetInstantalationTime[index];
		this._assetInstantalationTime.RemoveAt(index);
		this._asset.RemoveAt(index);
		token.Destroy();
	}
	
	private void _InnerIncreaseInstances()
	{
		float startTime = Time.realtimeSinceStartup;
		// The current count is passed as the new instance number, so the first instance is 0, the
		// next 1, and so on.
		AssetToken assetToken = this.assetFactory.Create(this, this._asset.Count);
		if(assetToken.assetTransform != null)
		{
			assetToken.assetTransform.parent = this.parentTransform;
		}
		if(assetToken.assetGameObject)
		{
			// New instances start inactive and count as free until Take lends them.
			assetToken.assetGameObject.SetActive(false);
		}

		float instantationTime = Time.realtimeSinceStartup - startTime;
		// Tracks the slowest single creation seen so far; it starts at 0.001 s and is only ever
		// raised.
		if(_frameMaxCreateTime < instantationTime)
			_frameMaxCreateTime = instantationTime;

		this._free.Enqueue(assetToken);
		this._asset.Add(assetToken);
		this._assetInstantalationTime.Add(instantationTime);
		this._totalInstantionTime += instantationTime;
	}

	/// <summary>
	/// Grows/Shrinks the pool during gameplay attempts to use up no more than the 
	/// given milliseconds for dynamic resize.  This is a co-routine and must be
	/// driven by a StartCoroutine call.
	/// </summary>
	/// <returns>Enumerator that can be driven with StartCoroutine.</returns>
	[DebuggerHidden]
	public IEnumerator UpdateInstanceCount(YieldTimer timer, Action<float> timeExpiredCallback)	
	{
		// Caclulate work needed for notifying user of loading progress.
		int numberStepsRequired = Mathf.Abs(this._asset.Count - this.targetInstanceCount);
		// The progress callback sees this value before it is incremented, so growing by 4 reports
		// 0, 0.25, 0.5 and 0.75.
		int stepsProcessed = 0;
		
		while (this._asset.Count != this.targetInstanceCount) {
			if(this._asset.Count > this.targetInstanceCount) {
				// Only idle instances can be removed, so the shrink waits frame by frame until
				// something is returned.
				while(this._free.Count == 0) {
					DebugUtil.LogError("Pool smaller than targetPoolSize but can't decrease because already used: " + this._lastKnownName);
					yield return null;
					timer.ResumedFromYield();
				}
				this._InnerDecreaseInstances();
				// After each step the slowest creation time so far is passed to the timer,
				// negated.
				timer.OffsetLastYieldTime(-this._frameMaxCreateTime);
			}
			else {
				this._InnerIncreaseInstances();
				timer.OffsetLastYieldTime(-this._frameMaxCreateTime);
			}
			
			if(timeExpiredCallback != null){
				// Nothing is divided when the pool already matches the target, because the loop
				// body never runs.
				timeExpiredCallback((float)(stepsProcessed) / (float)(numberStepsRequired));
			}
			stepsProcessed++;
			
			if(timer.ShouldYield()) {
				// A zero-second WaitForSeconds resumes the coroutine on a later frame.
				yield return new WaitForSeconds(0.0f);
				timer.ResumedFromYield();
			}
		}
	}
		
	public bool TryTake(out AssetToken token)
	{
		// Special logic to grow the pool if needed.
		if (autoGrowMode || this._free.Count > 0) {
			// In auto-grow mode Take adds an instance when the queue is empty, so this branch
			// cannot fail for lack of idle instances.
			token = this.Take();
			return true;
		}
		else {
			token = null;
			return false;
		}
	}
	
	public AssetToken Take()
	{
		// Special logic to grow the pool if needed.
		if(autoGrowMode && this._free.Count == 0)
		{
			this._InnerIncreaseInstances();
			// Raising the target to the new size keeps a later UpdateInstanceCount from shrinking
			// the pool back.
			this.targetInstanceCount = this.actualInstances;
		}
			
		if(this._free.Count == 0) {
			// The lost-asset count only changes the error message; the method throws in both
			// cases.
			int lostAssets = CheckForLostAssets();
			if (lostAssets > 0) {
				throw new Exception("AssetPool("+this._lastKnownName+") is empty (actual: " + this._asset.Count + ") but " + lostAssets + " AssetTokens are also missing their Assets!");
			}
			else {
				throw new Exception ("AssetPool("+this._lastKnownName+") is empty (actual: " + this._asset.Count + ")... Works if you set minInstanceCount first).");
			}
		}

	
		AssetToken retVal = this._free.Dequeue();
		if(debugLostAssets) {
			CheckForLostAssets();
			// Skipping one frame leaves the caller of Take as frame 0.
			var stackTrace = new StackTrace(1, true);
			var stackFrame = stackTrace.GetFrame(0);
			retVal.debugTakenStackTrace =
			   string.Format("{0} {1} {2}\n{3}",
			                 stackFrame.GetFileName (),
			                 stackFrame.GetFileLineNumber (),
			                 stackFrame.GetFileColumnNumber (),
			                 stackTrace);
		}
		if(retVal.assetTransform)
		{
			// A lent instance moves to the scene root and no longer sits under the pool's parent.
			retVal.assetTransform.parent = null;
		}
		// Message targets hear about the take before the caller receives the token.
		retVal.OnTakenFromPool();
		
		// Example: with 10 instances and 3 free, 7 are in use, so the watermark rises to 7 if it
		// was lower.
		this._SetHighWatermark (Mathf.Max (this.highWatermark, this.usedInstances));

		return retVal;
	}
	
	public void Return(AssetToken token)
	{
		if (debugLostAssets) {
			CheckForLostAssets();
		}
		// Message targets are notified while the object is still active; it is deactivated after
		// being queued.
		token.OnReturnToPool();
		
		this._free.Enqueue(token);
		if((token.assetGameObject != null) && token.assetGameObject.activeSelf)
		{
			token.assetGameObject.SetActive(false);
		}
		
		if(token.assetTransform) {
			// Idle instances go back under the pool's parent, matching how _InnerIncreaseInstances
			// placed them at creation.
			token.assetTransform.parent = this.parentTransform;
		}
	}
	
	public void Destroy()
	{
		// Each token, including lent ones, has its object destroyed, and then both collections are
		// emptied.
		for(int loop = 0; loop < this._asset.Count; loop++) {
			this._asset[loop].Destroy();		
		}
		this._asset.Clear();
		this._free.Clear();
	}
	
	public int CheckForLostAssets() {
		int assetCountLost = 0;

		StringBuilder debugLostAssetsBuilder = null;
		for (int i = 0; i < this._asset.Count; i++) {
			// Unity's overloaded equality makes a destroyed object compare equal to null, so
			// tokens whose object was destroyed elsewhere are counted here.
			if (this._asset[i].asset == null) {
				assetCountLost++;
				if (debugLostAssetsBuilder == null) {
					// The builder is only created when the first loss is found; later entries are
					// separated by newlines.
					debugLostAssetsBuilder = new StringBuilder(this._asset.Count * 256);
				}
				else {
					debugLostAssetsBuilder.Append('\n');
				}
				debugLostAssetsBuilder.Append(string.Format("instance {0} from stack trace:\n{1}", this._asset[i].instance, this._asset[i].debugTakenStackTrace)); 
			}
		
		}
		if (assetCountLost > 0) {
			UnityEngine.Debug.LogError("AssetPool("+this._lastKnownName+") lost " + assetCountLost + " assets. " + debugLostAssetsBuilder);
		} 
		return assetCountLost;
	}
}
