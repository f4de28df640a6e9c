/// <summary>
/// Serializable pair of physic materials, a surface marker and the material mapped to it, exposed
/// read-only.
/// </summary>
[global::System.Serializable]
public class SurfaceMapping
{
	[global::UnityEngine.SerializeField]
	private global::UnityEngine.PhysicMaterial m_SurfaceMarker;
	[global::UnityEngine.SerializeField]
	private global::UnityEngine.PhysicMaterial m_Material;

	public global::UnityEngine.PhysicMaterial Surface
	{
		get
		{
			return this.m_SurfaceMarker;
		}
	}

	public global::UnityEngine.PhysicMaterial Material
	{
		get
		{
			return this.m_Material;
		}
	}
}
