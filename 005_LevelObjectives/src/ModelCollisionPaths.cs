/// <summary>
/// Serializable pair of strings holding a model path and its matching collision path.
/// </summary>
[System.Serializable]
public class ModelCollisionPaths
{
	public string model;
	public string collision;
}
