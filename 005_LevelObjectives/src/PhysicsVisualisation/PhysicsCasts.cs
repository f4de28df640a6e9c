/*
 * Wraps Unity physics casts so that, in the editor, each call is also recorded as a CastData
 * holding its shape, label and hits, and drawn as gizmos. PhysicsCastVisualiser keeps these
 * records in a list, and AddCast prunes old ones once per new frame. Each record's label picks a
 * VisualiseSettings entry that sets its visibility, colours, wire mode and maximum age. A queue of
 * FrameInfo snapshots, trimmed to the same retention window, lets callers look up timing for
 * recent frames. Outside the editor the component disables itself, and the wrappers only call
 * Unity physics.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace PhysicsVisualisation
{
	/// <summary>
	/// Draws the box at the start and end of its sweep, joined by a line between the two centres.
	/// </summary>
	public class BoxCastData : CastData
	{
		protected override void DrawGizmosInternal(VisualiseSettings settings, bool selected)
		{
			Gizmos.DrawLine(this.Center, this.Center + this.Direction * this.MaxDistance);
			// The gizmo matrix supplies position and rotation, so the cube is drawn at the local
			// origin. Its size is twice HalfExtents, so half extents (0.5, 1, 0.5) draw as 1×2×1.
			Gizmos.matrix = Matrix4x4.TRS(this.Center, this.Orientation, Vector3.one);
			this.DrawCube(Vector3.zero, this.HalfExtents * 2f, settings.WireMode);
			Gizmos.matrix = Matrix4x4.TRS(this.Center + this.Direction * this.MaxDistance, this.Orientation, Vector3.one);
			this.DrawCube(Vector3.zero, this.HalfExtents * 2f, settings.WireMode);
			// The label and hit positions are in world space, so the box matrix must be cleared first.
			Gizmos.matrix = Matrix4x4.identity;
			if (settings.ShowLabel)
			{
				this.DrawLabel(this.Center + this.Direction * this.MaxDistance * 0.5f);
			}
			base.DrawGizmosInternal(settings, selected);
		}

		private void DrawCube(Vector3 position, Vector3 size, bool wire)
		{
			if (wire)
			{
				Gizmos.DrawWireCube(position, size);
			}
			else
			{
				Gizmos.DrawCube(position, size);
			}
		}

		public Vector3 Center;

		public Vector3 HalfExtents;

		public Vector3 Direction;

		public Quaternion Orientation;

		public float MaxDistance;
	}
	/// <summary>
	/// Draws the capsule at its start and end positions, joined by a line between their midpoints.
	/// </summary>
	public class CapsuleCastData : CastData
	{
		protected override void DrawGizmosInternal(VisualiseSettings settings, bool selected)
		{
			// v and vector are the two end points moved by the full sweep. Point1 (0,0,0) with
			// Direction (0,0,1) and MaxDistance 3 gives v (0,0,3).
			Vector3 v = this.Point1 + this.Direction * this.MaxDistance;
			Vector3 vector = this.Point2 + this.Direction * this.MaxDistance;
			// p and p2 are the capsule midpoints before and after the sweep. The connecting line
			// and the label both use them.
			Vector3 p = Vector3.Lerp(this.Point1, this.Point2, 0.5f);
			Vector3 p2 = Vector3.Lerp(v, vector, 0.5f);
			Gizmos.DrawLine(p, p2);
			this.DrawCapsule(this.Point1, this.Point2, this.Radius, settings.WireMode);
			this.DrawCapsule(v, vector, this.Radius, settings.WireMode);
			if (settings.ShowLabel)
			{
				this.DrawLabel(Vector3.Lerp(p, p2, 0.5f));
			}
			base.DrawGizmosInternal(settings, selected);
		}

		/// <summary>
		/// Approximates a capsule as a box, 2×radius wide and as long as the segment, plus a sphere
		/// at each end.
		/// </summary>
		private void DrawCapsule(Vector3 a, Vector3 b, float radius, bool wire)
		{
			Vector3 direction = b - a;
			// LookRotation needs a nonzero direction, so coincident end points fall back to
			// forward, and the box then has zero length.
			if (Mathf.Approximately(direction.magnitude, 0f))
			{
				direction = Vector3.forward;
			}
			Quaternion rotation = Quaternion.LookRotation(direction, Vector3.up);
			Matrix4x4 matrix = Gizmos.matrix;
			// Composes with the current matrix rather than replacing it. The matrix is restored
			// afterwards, so the end spheres are drawn in the caller's space.
			Gizmos.matrix = Matrix4x4.TRS(Vector3.Lerp(a, b, 0.5f), rotation, Vector3.one) * Gizmos.matrix;
			if (wire)
			{
				Gizmos.DrawWireCube(Vector3.zero, new Vector3(radius * 2f, radius * 2f, (b - a).magnitude));
			}
			else
			{
				Gizmos.DrawCube(Vector3.zero, new Vector3(radius * 2f, radius * 2f, (b - a).magnitude));
			}
			Gizmos.matrix = matrix;
			if (wire)
			{
				Gizmos.DrawWireSphere(a, radius);
				Gizmos.DrawWireSphere(b, radius);
			}
			else
			{
				Gizmos.DrawSphere(a, radius);
				Gizmos.DrawSphere(b, radius);
			}
		}

		public Vector3 Point1;

		public Vector3 Point2;

		public float Radius;

		public Vector3 Direction;

		public float MaxDistance;
	}
	/// <summary>
	/// Base record of one cast. Label selects its settings, Results holds its hits, and the
	/// creation time and frame are read when the object is built, so ages count from the wrapper
	/// call.
	/// </summary>
	public abstract class CastData
	{
		public float AgeTime
		{
			get
			{
				return Time.time - this.CreationTime;
			}
		}

		public int AgeFrames
		{
			get
			{
				return Time.frameCount - this.CreationFrame;
			}
		}

		/// <summary>
		/// Draws in world space with the colour chosen by selection state, then restores the
		/// caller's matrix.
		/// </summary>
		public void DrawGizmos(VisualiseSettings settings, bool selected)
		{
			Matrix4x4 matrix = Gizmos.matrix;
			Gizmos.matrix = Matrix4x4.identity;
			Gizmos.color = ((!selected) ? settings.ColorUnselected : settings.ColorSelected);
			this.DrawGizmosInternal(settings, selected);
			Gizmos.matrix = matrix;
		}

		protected void DrawLabel(Vector3 position)
		{
		}

		/// <summary>
		/// Marks each hit point with a red sphere of radius 0.05 and restores the selection colour
		/// after each one. Subclasses call this last, so hit markers are drawn over the shape.
		/// </summary>
		protected virtual void DrawGizmosInternal(VisualiseSettings settings, bool selected)
		{
			for (int i = 0; i < this.Results.Length; i++)
			{
				Vector3 point = this.Results[i].point;
				Gizmos.color = Color.red;
				if (!settings.WireMode)
				{
					Gizmos.DrawSphere(point, 0.05f);
				}
				else
				{
					Gizmos.DrawWireSphere(point, 0.05f);
				}
				Gizmos.color = ((!selected) ? settings.ColorUnselected : settings.ColorSelected);
			}
		}

		public string Label;

		public RaycastHit[] Results;

		/// <summary>
		/// Both creation fields come from the clock at construction, and AgeTime and AgeFrames
		/// measure from them.
		/// </summary>
		public float CreationTime = Time.time;

		public int CreationFrame = Time.frameCount;
	}
	/// <summary>
	/// Snapshot of frame number, delta time and Time.time, filled by Capture. AbsoluteTime returns
	/// the captured Time.time.
	/// </summary>
	public class FrameInfo
	{
		public int FrameCount
		{
			get
			{
				return this._frameCount;
			}
		}

		public float DeltaTime
		{
			get
			{
				return this._deltaTime;
			}
		}

		public float AbsoluteTime
		{
			get
			{
				return this._timeSinceStartup;
			}
		}

		public void Capture()
		{
			this._frameCount = Time.frameCount;
			this._deltaTime = Time.deltaTime;
			this._timeSinceStartup = Time.time;
		}

		private int _frameCount;

		private float _deltaTime;

		private float _timeSinceStartup;
	}
	/// <summary>
	/// Shared by every visualiser through one static instance. While FrameOffsetEnabled is set,
	/// only casts from the current frame plus FrameOffset are drawn, so offset -2 at frame 100
	/// shows frame 98.
	/// </summary>
	public class GlobalSettings
	{
		public int FrameOffset
		{
			get
			{
				return this._frameOffset;
			}
			set
			{
				this._frameOffset = value;
			}
		}

		public bool FrameOffsetEnabled
		{
			get
			{
				return this._frameOffsetEnabled;
			}
			set
			{
				this._frameOffsetEnabled = value;
			}
		}

		/// <summary>
		/// The retention window never drops below 5 seconds; GetMaxCacheSeconds applies the same
		/// floor as a literal.
		/// </summary>
		public const float MinimumHistorySeconds = 5f;

		private int _frameOffset;

		private bool _frameOffsetEnabled;
	}
	public class PhysicsCastVisualiser : MonoBehaviour
	{
		public static GlobalSettings GlobalSettings
		{
			get
			{
				return PhysicsCastVisualiser._globalSettings;
			}
		}

		/// <summary>
		/// Checked both before and after each physics call, so it decides whether a record is
		/// created and whether its results are filled.
		/// </summary>
		public bool IsCastCachingEnabled
		{
			get
			{
				return Application.isEditor && base.enabled;
			}
		}

		/// <summary>
		/// Disabling outside the editor turns off recording and drawing for this component.
		/// </summary>
		private void Start()
		{
			if (!Application.isEditor)
			{
				base.enabled = false;
				Debug.Log(jf.axu(375666926));
			}
		}

		internal void SetAllShowGizmo(bool showGizmo)
		{
			for (int i = 0; i < this.Settings.Length; i++)
			{
				this.Settings[i].ShowGizmo = showGizmo;
			}
		}

		/// <summary>
		/// Matches casts by exact creation frame, so only records not yet culled can be returned.
		/// </summary>
		public List<CastData> GetCastDataForFrame(int frame)
		{
			return this._cachedCasts.Where((CastData castData) => castData.CreationFrame == frame).ToList<CastData>();
		}

		public void OnDrawGizmos()
		{
			this.DrawGizmos(false);
		}

		public void OnDrawGizmosSelected()
		{
			this.DrawGizmos(true);
		}

		/// <summary>
		/// Casts whose label has no settings entry, or whose settings hide them, are skipped. With
		/// the global frame offset on, age is ignored and only the targeted frame is drawn.
		/// Otherwise MaximumAge 0 shows a cast only in its creation frame, a negative age never
		/// expires, and MaximumAge 2 hides a cast 2 seconds after it was made.
		/// </summary>
		private void DrawGizmos(bool selected)
		{
			if (!base.enabled)
			{
				return;
			}
			for (int i = 0; i < this._cachedCasts.Count; i++)
			{
				CastData castData = this._cachedCasts[i];
				VisualiseSettings existingSettings = this.GetExistingSettings(castData.Label);
				if (existingSettings != null)
				{
					if (!existingSettings.ShowGizmo)
					{
						continue;
					}
					if (PhysicsCastVisualiser.GlobalSettings.FrameOffsetEnabled)
					{
						if (castData.CreationFrame != Time.frameCount + PhysicsCastVisualiser.GlobalSettings.FrameOffset)
						{
							continue;
						}
					}
					else if (existingSettings.MaximumAge >= 0f && castData.AgeTime >= existingSettings.MaximumAge && Time.frameCount != castData.CreationFrame)
					{
						continue;
					}
					// Each record draws in world space, and the editor's matrix is put back
					// afterwards.
					Matrix4x4 matrix = Gizmos.matrix;
					Gizmos.matrix = Matrix4x4.identity;
					this._cachedCasts[i].DrawGizmos(existingSettings, selected);
					Gizmos.matrix = matrix;
				}
			}
		}

		/// <summary>
		/// Snapshots are queued in time order, so dropping stale entries from the front is enough
		/// before recording this frame.
		/// </summary>
		private void Update()
		{
			float maxCacheSeconds = this.GetMaxCacheSeconds();
			while (this._frameInfos.Count > 0 && this._frameInfos.Peek().AbsoluteTime < Time.time - maxCacheSeconds)
			{
				this._frameInfos.Dequeue();
			}
			FrameInfo frameInfo = new FrameInfo();
			frameInfo.Capture();
			this._frameInfos.Enqueue(frameInfo);
		}

		/// <summary>
		/// Linear scan that returns null for frames already dropped or never captured.
		/// </summary>
		public FrameInfo GetFrameInfo(int frameCount)
		{
			foreach (FrameInfo frameInfo in this._frameInfos)
			{
				if (frameInfo.FrameCount == frameCount)
				{
					return frameInfo;
				}
			}
			return null;
		}

		/// <summary>
		/// Culling runs at most once per frame, on the first cast recorded in a new frame. An
		/// unknown label only logs a warning: the cast is still stored, but DrawGizmos never draws
		/// it.
		/// </summary>
		private void AddCast(CastData cast)
		{
			if (Time.frameCount != this._cachedForFrame)
			{
				this.CleanupOldData();
				this._cachedForFrame = Time.frameCount;
			}
			VisualiseSettings existingSettings = this.GetExistingSettings(cast.Label);
			if (existingSettings == null)
			{
				Debug.LogWarning(string.Format(jf.axu(375666851), cast.Label), base.gameObject);
			}
			this._cachedCasts.Add(cast);
		}

		private void CleanupOldData()
		{
			float maxCacheSeconds = this.GetMaxCacheSeconds();
			// Iterates backwards so RemoveAt does not shift entries not yet visited.
			int i = this._cachedCasts.Count;
			while (--i >= 0)
			{
				VisualiseSettings existingSettings = this.GetExistingSettings(this._cachedCasts[i].Label);
				// Casts whose label has an infinite age (-1) are kept; all others are culled past the retention window.
				if ((existingSettings == null || existingSettings.MaximumAge >= 0f) && this._cachedCasts[i].AgeTime > maxCacheSeconds)
				{
					this._cachedCasts.RemoveAt(i);
				}
			}
		}

		/// <summary>
		/// Returns the first entry whose Label equals the given one exactly, or null when none
		/// does.
		/// </summary>
		private VisualiseSettings GetExistingSettings(string label)
		{
			for (int i = 0; i < this.Settings.Length; i++)
			{
				if (this.Settings[i].Label == label)
				{
					return this.Settings[i];
				}
			}
			return null;
		}

		[SerializeField]
		private VisualiseSettings[] Settings;

		private int _cachedForFrame;

		/// <summary>
		/// The window is the largest MaximumAge among the settings, but at least 5 seconds. Ages 2,
		/// 8 and -1 give 8, and an empty settings array gives 5.
		/// </summary>
		private float GetMaxCacheSeconds()
		{
			VisualiseSettings visualiseSettingsWithLongestMaxAge = this.GetVisualiseSettingsWithLongestMaxAge();
			if (visualiseSettingsWithLongestMaxAge != null)
			{
				return Mathf.Max(5f, visualiseSettingsWithLongestMaxAge.MaximumAge);
			}
			return 5f;
		}

		/// <summary>
		/// On a tie the earliest entry is kept, and null is returned only when Settings is empty.
		/// </summary>
		private VisualiseSettings GetVisualiseSettingsWithLongestMaxAge()
		{
			int num = -1;
			for (int i = 0; i < this.Settings.Length; i++)
			{
				if (num == -1 || this.Settings[i].MaximumAge > this.Settings[num].MaximumAge)
				{
					num = i;
				}
			}
			if (num != -1)
			{
				return this.Settings[num];
			}
			return null;
		}

		/// <summary>
		/// Uses no layer mask, unlike the other wrappers. Direction is stored normalized so that
		/// Direction × MaxDistance in the gizmo is the true sweep length.
		/// </summary>
		public RaycastHit[] BoxCastAll(string label, Vector3 center, Vector3 halfExtents, Vector3 direction, Quaternion orientation, float maxDistance)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new BoxCastData
				{
					Label = label,
					Center = center,
					HalfExtents = halfExtents,
					Direction = direction.normalized,
					Orientation = orientation,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			RaycastHit[] array = Physics.BoxCastAll(center, halfExtents, direction, orientation, maxDistance);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = array;
			}
			return array;
		}

		public RaycastHit[] RaycastAll(string label, Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new RayCastData
				{
					Label = label,
					Origin = origin,
					Direction = direction.normalized,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			RaycastHit[] array = Physics.RaycastAll(origin, direction, maxDistance, layerMask);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = array;
			}
			return array;
		}

		/// <summary>
		/// Tests a single collider. The direction is stored as the Ray holds it, and a Ray keeps
		/// its direction normalized.
		/// </summary>
		public bool Raycast(string label, Collider collider, Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new RayCastData
				{
					Label = label,
					Origin = ray.origin,
					Direction = ray.direction,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			bool result = collider.Raycast(ray, out hitInfo, maxDistance);
			if (this.IsCastCachingEnabled)
			{
				// Single-hit wrappers store hitInfo whether or not the cast found anything.
				castData.Results = new RaycastHit[]
				{
					hitInfo
				};
			}
			return result;
		}

		public bool Raycast(string label, Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new RayCastData
				{
					Label = label,
					Origin = origin,
					Direction = direction.normalized,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			bool result = Physics.Raycast(origin, direction, out hitInfo, maxDistance, layerMask);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = new RaycastHit[]
				{
					hitInfo
				};
			}
			return result;
		}

		public RaycastHit[] SphereCastAll(string label, Vector3 origin, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new SphereCastData
				{
					Label = label,
					Origin = origin,
					Radius = radius,
					Direction = direction.normalized,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			RaycastHit[] array = Physics.SphereCastAll(origin, radius, direction, maxDistance, layerMask);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = array;
			}
			return array;
		}

		public bool SphereCast(string label, Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new SphereCastData
				{
					Label = label,
					Origin = origin,
					Radius = radius,
					Direction = direction.normalized,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			bool result = Physics.SphereCast(origin, radius, direction, out hitInfo, maxDistance, layerMask);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = new RaycastHit[]
				{
					hitInfo
				};
			}
			return result;
		}

		/// <summary>
		/// The only wrapper that forwards a QueryTriggerInteraction to the physics call.
		/// </summary>
		public bool CapsuleCast(string label, Vector3 point1, Vector3 point2, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new CapsuleCastData
				{
					Label = label,
					Point1 = point1,
					Point2 = point2,
					Radius = radius,
					Direction = direction.normalized,
					MaxDistance = maxDistance
				};
				this.AddCast(castData);
			}
			bool result = Physics.CapsuleCast(point1, point2, radius, direction, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = new RaycastHit[]
				{
					hitInfo
				};
			}
			return result;
		}

		/// <summary>
		/// Unlike the other wrappers, the record is added only after its results have been set.
		/// </summary>
		public RaycastHit[] CapsuleCastAll(string label, Vector3 point1, Vector3 point2, float radius, Vector3 direction, float maxDistance, int layerMask)
		{
			CastData castData = null;
			if (this.IsCastCachingEnabled)
			{
				castData = new CapsuleCastData
				{
					Label = label,
					Point1 = point1,
					Point2 = point2,
					Radius = radius,
					Direction = direction.normalized,
					MaxDistance = maxDistance
				};
			}
			RaycastHit[] array = Physics.CapsuleCastAll(point1, point2, radius, direction, maxDistance, layerMask);
			if (this.IsCastCachingEnabled)
			{
				castData.Results = array;
				this.AddCast(castData);
			}
			return array;
		}

		/// <summary>
		/// Static, so every visualiser reads and writes the same frame-offset settings.
		/// </summary>
		private static GlobalSettings _globalSettings = new GlobalSettings();

		private readonly List<CastData> _cachedCasts = new List<CastData>();

		/// <summary>
		/// Holds one snapshot per Update, oldest at the front.
		/// </summary>
		private readonly Queue<FrameInfo> _frameInfos = new Queue<FrameInfo>();
	}
	/// <summary>
	/// Draws the ray and a sphere at its origin sized to a tenth of its length, for example radius
	/// 0.5 for a 5-unit ray.
	/// </summary>
	public class RayCastData : CastData
	{
		protected override void DrawGizmosInternal(VisualiseSettings settings, bool selected)
		{
			Gizmos.DrawRay(this.Origin, this.Direction * this.MaxDistance);
			SphereCastData.DrawSphere(this.Origin, this.MaxDistance * 0.1f, settings.WireMode);
			if (settings.ShowLabel)
			{
				this.DrawLabel(this.Origin + this.Direction * this.MaxDistance * 0.5f);
			}
			base.DrawGizmosInternal(settings, selected);
		}

		public Vector3 Origin;

		public Vector3 Direction;

		public float MaxDistance;
	}
	/// <summary>
	/// Draws spheres at the start and end of the sweep, joined by a line between their centres.
	/// </summary>
	public class SphereCastData : CastData
	{
		protected override void DrawGizmosInternal(VisualiseSettings settings, bool selected)
		{
			Gizmos.DrawLine(this.Origin, this.Origin + this.Direction * this.MaxDistance);
			SphereCastData.DrawSphere(this.Origin, this.Radius, settings.WireMode);
			SphereCastData.DrawSphere(this.Origin + this.Direction * this.MaxDistance, this.Radius, settings.WireMode);
			if (settings.ShowLabel)
			{
				this.DrawLabel(this.Origin + this.Direction * this.MaxDistance * 0.5f);
			}
			base.DrawGizmosInternal(settings, selected);
		}

		/// <summary>
		/// Shared with RayCastData to switch between wire and solid spheres.
		/// </summary>
		public static void DrawSphere(Vector3 position, float radius, bool wireMode)
		{
			if (wireMode)
			{
				Gizmos.DrawWireSphere(position, radius);
			}
			else
			{
				Gizmos.DrawSphere(position, radius);
			}
		}

		public Vector3 Origin;

		public float Radius;

		public Vector3 Direction;

		public float MaxDistance;
	}
	/// <summary>
	/// Per-label drawing options, matched against cast labels by exact string. It is serializable,
	/// so the visualiser's array is edited in the inspector.
	/// </summary>
	[Serializable]
	public class VisualiseSettings
	{
		public string Label;

		public bool ShowGizmo = true;

		public bool ShowLabel = true;

		public bool WireMode = true;

		/// <summary>
		/// Color defaults to all zero components, which is transparent black, so gizmos stay
		/// invisible until these colours are set.
		/// </summary>
		public Color ColorSelected;

		public Color ColorUnselected;

		[Tooltip("Age in seconds before this will get culled. 0=1 frame, -1=infinity")]
		public float MaximumAge;
	}
}
