/*
 * Keeps a fixed-size ring pool of CapsuleCastQuery objects, parking idle ones under a disabled
 * child and moving claimed ones under an active child. Awake builds both parents and fills the
 * pool through SetMaxQueries. activateQuery hands out slots in order and, once the pool is full,
 * reuses the oldest. GetQuery reads live queries oldest first. The CapsuleCast methods pass
 * straight through to Unity physics.
 */
using System;
using UnityEngine;

public class PhysicsDebugger : MonoBehaviour
{
	public int maxQueryCount
	{
		get
		{
			return this._maxQueryCount;
		}
	}

	private void Awake()
	{
		this._transform = base.transform;
		this.queryPos = 0;
		this.queryCount = 0;
		this.activeQueries = new GameObject(jf.axu(375667526)).transform;
		this.activeQueries.parent = this._transform;
		this.inactiveQueries = new GameObject(jf.axu(375667499)).transform;
		this.inactiveQueries.parent = this._transform;
		// Deactivating this parent hides every query parked under it.
		this.inactiveQueries.gameObject.SetActive(false);
		// Starting empty makes the first SetMaxQueries call create every query object.
		this.queryPool = new CapsuleCastQuery[0];
		this.SetMaxQueries(this.maxQueryCount);
	}

	/// <summary>
	/// queryCount grows to the pool size and then stays there while queryPos wraps. With size 4,
	/// calls one to four use slots 0 to 3, and the fifth wraps to slot 0, reusing the oldest query.
	/// </summary>
	private CapsuleCastQuery activateQuery()
	{
		if (this.queryPos >= this.maxQueryCount)
		{
			this.queryPos = 0;
		}
		else if (this.queryCount < this.maxQueryCount)
		{
			this.queryCount++;
		}
		this.queryPool[this.queryPos].transform.parent = this.activeQueries;
		// The name is tagged with the frame in which the slot was claimed.
		this.queryPool[this.queryPos].name = string.Concat(jf.axu(375667506), Time.frameCount);
		CapsuleCastQuery[] array = this.queryPool;
		int num;
		// Returns the slot just claimed while advancing queryPos past it.
		this.queryPos = (num = this.queryPos) + 1;
		return array[num];
	}

	public CapsuleCastQuery GetQuery(int index)
	{
		// Index 0 is the oldest live query. With pos 2, count 4 and length 4, index 0 maps to
		// (2-4+0)%4 = -2, which is negative for C#'s %, so the length is added first to keep the
		// index non-negative.
		return this.queryPool[(this.queryPos - this.queryCount + index + this.queryPool.Length) % this.queryPool.Length];
	}

	public bool CapsuleCast(Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
	{
		return Physics.CapsuleCast(point1, point2, radius, direction, out hitInfo, maxDistance, layerMask);
	}

	public RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
	{
		return Physics.CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask);
	}

	/// <summary>
	/// Resizes the pool and keeps surviving query objects by index. It destroys objects past a
	/// smaller size and creates objects for added slots. Afterwards it parks every object as
	/// inactive and empties the ring.
	/// </summary>
	public void SetMaxQueries(int max)
	{
		int i;
		// Shrinking destroys the surplus objects before the array is replaced.
		if (max < this.queryPool.Length)
		{
			for (i = max; i < this.queryPool.Length; i++)
			{
				UnityEngine.Object.Destroy(this.queryPool[i].gameObject);
				this.queryPool[i] = null;
			}
		}
		CapsuleCastQuery[] array = new CapsuleCastQuery[max];
		// New objects are made only for slots beyond the old length. When shrinking, this loop
		// does nothing.
		for (int j = this.queryPool.Length; j < array.Length; j++)
		{
			array[j] = new GameObject().AddComponent<CapsuleCastQuery>();
		}
		for (int k = 0; k < max; k++)
		{
			if (k < this.queryPool.Length)
			{
				array[k] = this.queryPool[k];
			}
			array[k].transform.parent = this.inactiveQueries;
		}
		this.queryPool = array;
		this._maxQueryCount = max;
		// Resetting position and count means no query counts as live after a resize.
		this.queryPos = 0;
		this.queryCount = 0;
	}

	/// <summary>
	/// Empties the ring and parks every query without destroying any object.
	/// </summary>
	public void ClearQueries()
	{
		for (int i = 0; i < this.queryPool.Length; i++)
		{
			this.queryPool[i].transform.parent = this.inactiveQueries;
		}
		this.queryPos = 0;
		this.queryCount = 0;
	}

	/// <summary>
	/// Approximates a capsule as its two end spheres joined by one line between their centres.
	/// </summary>
	public static void DrawCapsuleGizmo(Vector3 p1, Vector3 p2, float rad)
	{
		Gizmos.DrawWireSphere(p1, rad);
		Gizmos.DrawWireSphere(p2, rad);
		Gizmos.DrawLine(p1, p2);
	}

	public void TestCast()
	{
		Debug.LogError(jf.axu(375667471));
	}

	[HideInInspector]
	public Transform _transform;

	[SerializeField]
	[HideInInspector]
	private Transform activeQueries;

	[SerializeField]
	[HideInInspector]
	private Transform inactiveQueries;

	[SerializeField]
	[HideInInspector]
	public int queryPos;

	[SerializeField]
	[HideInInspector]
	public int queryCount;

	[HeaderAttribute("~ Settings ~")]
	public bool enableHistory = true;

	private CapsuleCastQuery[] queryPool;

	[HideInInspector]
	[SerializeField]
	private int _maxQueryCount = 4;
}
